/*
 * Controls a networked human pawn with two coroutines started in Start. A state loop chooses a
 * state from the equipped weapon and the current target, plans a NavMesh path, and then waits on a
 * walking coroutine that writes move and look input. An engagement loop operates slot 0 against
 * the target while an attack state is active. Update applies that input on a throttled tick. The
 * loops and the overridden callbacks share state, target, equip, targetContainer and isMoveToOn.
 * Clearing isMoveToOn from anywhere ends the current walk so the state loop plans again.
 */
using CurvedUI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Callbacks from Ai feed target and state changes into the coroutine loops below.
/// </summary>
public class PawnHumanAi : Ai
{
    private PawnHuman human;
    private Transform tr;

    [SerializeField] private bool isDebugMode;
    [SerializeField] Actor target;
    public Detector detector;

    Vector3 wanderCenter;
    float wanderRadius;


    Ai.State lastState;
    Container targetContainer = null;

    /// <summary>
    /// moveInput and lookInput are written by IEnum_moveTo and consumed by Update.
    /// </summary>
    Vector2 moveInput, lookInput;
    /// <summary>
    /// moveSpeed is the target speed factor set by OnGameStateChanged; moveSpeedL eases toward it
    /// on each Update tick.
    /// </summary>
    float moveSpeed, moveSpeedL;
    float t;
    /// <summary>
    /// Set true when a walk starts; any other code can clear it to make IEnum_moveTo stop at its
    /// next check.
    /// </summary>
    bool isMoveToOn = false;
    bool isLookAtTarget = false;
    /// <summary>
    /// Built once from every Container in the scene; shrinks as containers are looted or found
    /// outside the safety zone.
    /// </summary>
    List<Container> containersToBeSearched;
    /// <summary>
    /// Assigned by the state loop before any attack state is chosen; IEnum_engage reads its type.
    /// </summary>
    WeaponHuman equip;
    /// <summary>
    /// Position captured when the game enters Waiting or Finish; idle strolls are centred on it.
    /// </summary>
    Vector3 waitingPos;

    private void Awake()
    {
        tr = transform;
        human = GetComponent<PawnHuman>();
    }

    private void Start()
    {
        human.headScreen.gameObject.SetActive(false);
        StartCoroutine("IEnum_fsm");
        StartCoroutine("IEnum_engage");
    }

    private void Update()
    {
        // Input is applied at most about every 0.07 s, and that same step is passed to ApplyInput.
        // Speed eases 14% of the remaining gap per tick: from 0 toward 1 it goes 0.14, then
        // 0.2604.
        t += Time.deltaTime;
        if (t < 0.07f)
        {
            return;
        }
        t = 0f;
        moveSpeedL = Mathf.Lerp(moveSpeedL, moveSpeed, 0.14f);
        human.ApplyInput(moveInput * moveSpeedL, lookInput, 0.07f);
    }

    private IEnumerator IEnum_fsm()
    {
        NavMeshPath path = new NavMeshPath();
        // Snapshot taken once, so containers spawned later are never searched.
        containersToBeSearched = Object.FindObjectsOfType<Container>().ToList();
        while (true)
        {
            // Reset every pass; each movement case below sets it again for its own walk.
            isLookAtTarget = true;
            bool isContainerSearchActive = containersToBeSearched.Count > 0;
            if (target == null)
            {
                // With no target, the detector is switched back on so OnTargetDetected can supply
                // one.
                detector.ToggleUpdate(true);
            }

            // Waiting and RunAway persist until a callback or the walker changes them. Every other
            // state is decided again each pass from the best weapon and the target.
            switch (state)
            {
                case Ai.State.Waiting:
                case Ai.State.RunAway:
                    break;
                default:
                    equip = (WeaponHuman)TryEquipBetterItems();
                    switch (equip.type)
                    {
                        case Thing.Type.FpsFist:
                        case Thing.Type.FpsMelee:
                        case Thing.Type.FpsKnife:
                        case Thing.Type.Hand:
                        case Thing.Type.Melee:
                        case Thing.Type.Knife:
                            // A melee-armed pawn keeps looting while any container remains on the
                            // list, even if it has a target.
                            if (isContainerSearchActive || target == null)
                            {
                                state = Ai.State.Wander;
                            }
                            else
                            {
                                state = Ai.State.MeleeAttack;
                            }
                            break;
                        default:
                            if (target == null)
                            {
                                state = Ai.State.Wander;

                            }
                            else
                            {
                                state = Ai.State.RangeAttack;

                            }
                            break;
                    }
                    break;
            }

            // Each case plans one path and yields on IEnum_moveTo. The loop resumes only after
            // that walk reaches its last corner, stalls, or is cancelled through isMoveToOn.
            switch (state)
            {
                case Ai.State.Waiting:
                    {
                        isLookAtTarget = false;
                        // Picks a random point within ±10 on X and Z around waitingPos and snaps
                        // it to the NavMesh within 50 units on area mask 1.
                        Vector3 p2 = waitingPos + new Vector3(Random.Range(-10f, 10f), 0f, Random.Range(-10f, 10f));
                        NavMesh.SamplePosition(p2, out NavMeshHit hit, 50f, 1);
                        NavMesh.CalculatePath(tr.position, hit.position, 1, path);

                        // Stopping any running walk by name first keeps a single IEnum_moveTo
                        // writing the input fields.
                        StopCoroutine("IEnum_moveTo");
                        yield return StartCoroutine("IEnum_moveTo", path.corners);
                        yield return new WaitForSeconds(1f);
                        break;
                    }
                case Ai.State.RangeAttack:
                    {
                        StopCoroutine("IEnum_moveTo");

                        isLookAtTarget = true;
                        // Ranged attackers reposition to a random spot up to 10 units off the
                        // target on each axis; melee uses ±3 below to close in.
                        Vector3 p2 = target.tr.position + new Vector3(Random.Range(-10f, 10f), 0f, Random.Range(-10f, 10f));
                        NavMesh.SamplePosition(p2, out NavMeshHit hit, 50f, 1);
                        NavMesh.CalculatePath(tr.position, hit.position, 1, path);

                        yield return StartCoroutine("IEnum_moveTo", path.corners);

                        break;
                    }
                case Ai.State.MeleeAttack:
                    {
                        StopCoroutine("IEnum_moveTo");

                        isLookAtTarget = true;
                        Vector3 p2 = target.tr.position + new Vector3(Random.Range(-3f, 3f), 0f, Random.Range(-3f, 3f));
                        NavMesh.SamplePosition(p2, out NavMeshHit hit, 50f, 1);
                        NavMesh.CalculatePath(tr.position, hit.position, 1, path);

                        yield return StartCoroutine("IEnum_moveTo", path.corners);

                        break;
                    }
                case Ai.State.RunAway:
                    {
                        isLookAtTarget = false;
                        // The flee point lies inside 95% of the safety zone radius on each axis. A
                        // downward ray from 500 units above finds the ground on layer 1, and the
                        // hit point is then snapped to the NavMesh.
                        float rad = SaftyZone.ins.radius * 0.95f;
                        Vector3 p2 = SaftyZone.ins.tr.position + new Vector3(Random.Range(-rad, rad), 0f, Random.Range(-rad, rad));
                        Physics.Raycast(p2 + Vector3.up * 500f, Vector3.down, out RaycastHit info, 1000f, 1);
                        NavMesh.SamplePosition(info.point, out NavMeshHit hit, 50f, 1);
                        NavMesh.CalculatePath(tr.position, hit.position, 1, path);

                        StopCoroutine("IEnum_moveTo");
                        yield return StartCoroutine("IEnum_moveTo", path.corners);

                        break;
                    }
                default:
                    {
                        isLookAtTarget = false;
                        // There is a 20% chance each pass to abandon the current container and
                        // choose again.
                        if (Random.Range(0f, 1f) > 0.8f)
                        {
                            targetContainer = null;
                        }

                        if (targetContainer == null)
                        {
                            // Containers outside the safety zone are dropped for good; i-- keeps
                            // the index on the element that slid into the removed slot.
                            for (int i = 0; i < containersToBeSearched.Count; i++)
                            {
                                if (!SaftyZone.ins.IsInSaftyZone(containersToBeSearched[i].tr))
                                {
                                    containersToBeSearched.RemoveAt(i);
                                    i--;
                                }
                            }
                            // 70% of the time a container is chosen, and 30% of the time the pawn
                            // roams. Of the 70%, 60% goes to the nearest container and 40% to a
                            // random one, giving 42% and 28% overall.
                            if (containersToBeSearched.Count > 0 && Random.Range(0f, 1f) > 0.3f)
                            {
                                if (Random.Range(0f, 1f) > 0.4f)
                                {
                                    Container nearestContainer = null;
                                    float nearestDist = 9999999f;
                                    for (int i = 0; i < containersToBeSearched.Count; i++)
                                    {
                                        float dist = Vector3.Distance(tr.position, containersToBeSearched[i].tr.position);
                                        if (dist < nearestDist)
                                        {
                                            nearestContainer = containersToBeSearched[i];
                                            nearestDist = dist;
                                        }
                                    }
                                    targetContainer = nearestContainer;
                                }
                                else
                                {
                                    // The integer Random.Range excludes its upper bound, so any
                                    // list index can be drawn.
                                    targetContainer = containersToBeSearched[Random.Range(0, containersToBeSearched.Count)];
                                }
                            }
                        }


                        Vector3 p2 = Vector3.zero;
                        if (targetContainer != null)
                        {
                            p2 = targetContainer.tr.position;
                            // The container position goes straight to CalculatePath without
                            // NavMesh sampling.
                            NavMesh.CalculatePath(tr.position, p2, 1, path);
                        }
                        else
                        {
                            // The roam radius is |U(-0.7, 0.7)| times the zone radius, so it falls
                            // between 0 and 0.7 of it. For a zone of radius 100 and a draw of
                            // -0.5, points lie within ±50 on each axis.
                            float rad = SaftyZone.ins.radius * Mathf.Abs(Random.Range(-0.7f, 0.7f));
                            p2 = SaftyZone.ins.tr.position + new Vector3(Random.Range(-rad, rad), 0f, Random.Range(-rad, rad));
                            Physics.Raycast(p2 + Vector3.up * 500f, Vector3.down, out RaycastHit info, 1000f, 1);

                            NavMesh.SamplePosition(info.point, out NavMeshHit hit, 50f, 1);
                            NavMesh.CalculatePath(tr.position, hit.position, 1, path);
                        }

                        StopCoroutine("IEnum_moveTo");
                        yield return StartCoroutine("IEnum_moveTo", path.corners);
                        // After a loot or roam walk, the pawn idles 2 s before choosing again.
                        yield return new WaitForSeconds(2f);
                        break;
                    }
            }

            // Yielding at least once per pass keeps a pass with no movement from spinning within a
            // single frame.
            yield return null;
        }
    }
    /// <summary>
    /// Walks the path corners in order in 0.03 s steps and sets moveInput and lookInput for Update
    /// to apply. It also watches for stalls, health thresholds and container arrival, and each of
    /// these can end the walk early.
    /// </summary>
    private IEnumerator IEnum_moveTo(Vector3[] _poss)
    {
        float delT = 0.03f;
        isMoveToOn = true;
        float t = 0f;
        // The large start value keeps the first step from counting as a stall.
        float lastTargetPosDist = 99999f;
        for (int i = 0; i < _poss.Length; i++)
        {
            while (isMoveToOn)
            {
                Vector3 _pos = _poss[i];
                Vector3 diff = _pos - tr.position;
                float dist = new Vector3(diff.x, 0f, diff.z).magnitude;

                #region safty check

                // A step counts as stalled unless the flat distance shrank by at least 0.01 ×
                // moveSpeed. With moveSpeed 1, the pawn must close 0.01 units every 0.03 s. More
                // than 0.5 s of consecutive stalled steps, which is 17 steps, gives up the walk
                // and the container and falls back to Wander.
                if (dist >= (lastTargetPosDist - 0.01f * moveSpeed))
                {
                    t += delT;
                }
                else
                {
                    t = 0f;
                }
                if (t > 0.5f)
                {
                    state = Ai.State.Wander;
                    isMoveToOn = false;
                    targetContainer = null;
                    break;
                }
                lastTargetPosDist = dist;
                // Within 0.3 units on the XZ plane, the corner counts as reached and the next one
                // starts.
                if (dist < 0.3f)
                {
                    break;
                }
                // Flee below 50 hp and recover only above 80. The gap between the two values stops
                // the pawn flipping states while its health sits between them.
                if (human.hp.c < 50f && state != Ai.State.RunAway)
                {
                    state = Ai.State.RunAway;
                    human.ToggleSprint(true);
                    isMoveToOn = false;
                    break;
                }
                else if (human.hp.c > 80f && state == Ai.State.RunAway)
                {
                    state = Ai.State.Wander;
                    human.ToggleSprint(false);
                    isMoveToOn = false;
                    break;
                }
                #endregion
                #region debug
                // Each line lasts one step, so it is redrawn continuously while the walk runs.
                if (isDebugMode)
                {
                    switch (state)
                    {
                        case Ai.State.Wander:
                            if (targetContainer)
                            {
                                Debug.DrawLine(tr.position, targetContainer.tr.position, Color.yellow, delT);
                            }
                            else
                            {
                                Debug.DrawLine(tr.position, _pos, Color.white, delT);
                            }
                            break;
                        case Ai.State.RunAway:
                            Debug.DrawLine(tr.position, _pos, Color.green, delT);
                            break;
                        case Ai.State.RangeAttack:
                        case Ai.State.MeleeAttack:
                            if (target != null)
                            {
                                Debug.DrawLine(tr.position, target.tr.position, Color.red, delT);
                            }
                            break;
                    }
                }
                #endregion

                // With nothing to watch, the pawn moves straight forward at up to full input and
                // steers by the sideways part of the local direction ×5. At 0.5 units from a
                // corner, forward input is 0.5.
                if (target == null || !isLookAtTarget)
                {
                    Vector3 local = tr.InverseTransformDirection(diff.normalized);

                    moveInput = new Vector2(0f, Mathf.Min(dist, 1f));
                    lookInput = new Vector2(local.x * 5f, 0f);
                }
                else
                {
                    // While watching a target, the pawn strafes along the local direction to the
                    // corner. It aims by the target's local X offset, which is clamped with the
                    // rest of the vector to length 3.
                    Vector3 local = tr.InverseTransformDirection(diff.normalized);
                    Vector3 look = Vector3.ClampMagnitude(tr.InverseTransformPoint(target.tr.position), 3f);

                    moveInput = new Vector2(local.x, local.z);
                    lookInput = new Vector2(look.x, 0f);
                }

                // Within 1.5 units of the container, the pawn stops and loots it. The container is
                // toggled off the network for the 2 s pause and back on, then removed from the
                // list so it is never chosen again, and the walk ends.
                if (targetContainer)
                {
                    Vector3 diff1 = targetContainer.tr.position - tr.position;
                    if (diff1.magnitude < 1.5f)
                    {
                        moveInput = Vector2.zero;
                        lookInput = Vector2.zero;

                        targetContainer.GetThingsForAI(human, 100f);
                        targetContainer.ToggleInNetwork(false, true);
                        yield return new WaitForSeconds(2f);
                        targetContainer.ToggleInNetwork(true, true);

                        containersToBeSearched.Remove(targetContainer);
                        targetContainer = null;
                        isMoveToOn = false;
                    }
                }


                yield return new WaitForSeconds(delT);
            }
            // The inner loop also exits on arrival; only a cleared flag abandons the remaining
            // corners.
            if (!isMoveToOn)
            {
                break;
            }
            yield return new WaitForSeconds(delT);
        }
        // Zeroing input here makes Update stop the pawn once the walk finishes on its own.
        moveInput = Vector2.zero;
        lookInput = Vector2.zero;
    }

    /// <summary>
    /// Every 0.1 s, while not fleeing and the target is alive, operates slot 0 on the target
    /// according to the equipped weapon type. It acts only when a line between the two centre
    /// points on layer 1 is unobstructed.
    /// </summary>
    private IEnumerator IEnum_engage()
    {
        while (true)
        {
            if (target != null && state != Ai.State.RunAway)
            {
                // Requires the target to be a Controllable; any other Actor here makes the cast
                // throw.
                Controllable targetCtrl = (Controllable)target;
                if (targetCtrl.hp.c > 0f)
                {
                    switch (state)
                    {
                        case Ai.State.RangeAttack:
                        case Ai.State.MeleeAttack:
                            {
                                switch (equip.type)
                                {
                                    case Thing.Type.Pistol:
                                    case Thing.Type.ManualRifle:
                                        {
                                            if (equip.HasAmmo())
                                            {
                                                if (!Physics.Linecast(tr.position + human.centerOffset, targetCtrl.tr.position + targetCtrl.centerOffset, 1))
                                                {
                                                    // Single-shot types get one call with false per
                                                    // cycle, then wait 0.3–0.6 s whether or not the shot
                                                    // was clear.
                                                    human.ToggleBtnSlotItem(0, false, target);
                                                }
                                            }
                                            else
                                            {
                                                // Cancelling the walk makes the state loop run
                                                // again, and GetBestWeapon there skips weapons with
                                                // no matching ammo item.
                                                isMoveToOn = false;
                                            }
                                            yield return new WaitForSeconds(Random.Range(0.3f, 0.6f));
                                            break;
                                        }
                                    case Thing.Type.AutomaticRifle:
                                        {
                                            if (equip.HasAmmo())
                                            {
                                                if (!Physics.Linecast(tr.position + human.centerOffset, targetCtrl.tr.position + targetCtrl.centerOffset, 1))
                                                {
                                                    // Automatic and melee types call with true, hold
                                                    // 1.5–2.5 s (melee 0.8–1.6 s), call with false, then
                                                    // wait the same range again.
                                                    human.ToggleBtnSlotItem(0, true, target);
                                                    yield return new WaitForSeconds(Random.Range(1.5f, 2.5f));
                                                    human.ToggleBtnSlotItem(0, false, target);
                                                    yield return new WaitForSeconds(Random.Range(1.5f, 2.5f));
                                                }
                                                else
                                                {
                                                    yield return new WaitForSeconds(1f);
                                                }
                                            }
                                            else
                                            {
                                                isMoveToOn = false;
                                            }
                                            break;
                                        }
                                    case Thing.Type.FpsFist:
                                    case Thing.Type.FpsMelee:
                                    case Thing.Type.FpsKnife:
                                    case Thing.Type.Hand:
                                    case Thing.Type.Melee:
                                    case Thing.Type.Knife:
                                        {
                                            if (!Physics.Linecast(tr.position + human.centerOffset, targetCtrl.tr.position + targetCtrl.centerOffset, 1))
                                            {
                                                human.ToggleBtnSlotItem(0, true, target);
                                                yield return new WaitForSeconds(Random.Range(0.8f, 1.6f));
                                                human.ToggleBtnSlotItem(0, false, target);
                                                yield return new WaitForSeconds(Random.Range(0.8f, 1.6f));
                                            }
                                            else
                                            {
                                                yield return new WaitForSeconds(1f);
                                            }
                                            break;
                                        }
                                }
                            
                                break;
                            }
                    }
                }
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Compares the current slot 0 item's path with the best weapon's path. Only on a mismatch, or
    /// an empty slot, is an equip RPC sent to all clients, which avoids re-equipping the same
    /// weapon every pass. The detector is also re-enabled after a swap.
    /// </summary>
    private Thing TryEquipBetterItems()
    {
        SlotItemS s = GetBestWeapon();

        if (human.btnThings[0] != null)
        {
            if (human.btnThings[0].s.path != s.path)
            {
                human.pView.RPC("Rpc_unequip", PhotonTargets.All);
                human.pView.RPC("Rpc_equip", PhotonTargets.All, s.path, -1);
                detector.ToggleUpdate(true);
            }
        }
        else
        {
            human.pView.RPC("Rpc_equip", PhotonTargets.All, s.path, -1);
            detector.ToggleUpdate(true);
        }
        // Returns whatever occupies slot 0 when this runs; the state loop casts it to WeaponHuman.
        return human.btnThings[0];
    }

    public override void OnGameStateChanged(GameManager.State _state)
    {
        switch (_state)
        {
            // Waiting and Finish switch to a slower stroll at a random 0.4–0.8 speed around the
            // current position. Any other game state runs at full speed in Wander.
            case GameManager.State.Waiting:
            case GameManager.State.Finish:
                waitingPos = tr.position;
                moveSpeed = Random.Range(0.4f, 0.8f);
                isMoveToOn = false;
                state = Ai.State.Waiting;
                break;
            default:
                moveSpeed = 1f;
                isMoveToOn = false;
                state = Ai.State.Wander;
                break;
        }
    }
    public override SlotItemS GetWeakerWeapon(WeaponBase _weapon)
    {
        // Returns the first draggable weapon with lower priority than _weapon, in list order
        // rather than strongest first; it returns null when none qualifies.
        return human.s.thingSs.Find(x => x.p is WeaponBase && x.p.canDragUSI && x.p.priority < _weapon.priority);
    }
    public override SlotItemS GetBestWeapon()
    {
        List<SlotItemS> liSs = human.s.thingSs.FindAll(x => x.p is WeaponHuman);
        // A WeaponHuman is kept if it has no MagCapa stat, or if that stat's c is above zero and
        // an item matching its ammo is held. Indexing [0] below requires at least one weapon to
        // pass this filter.
        liSs = liSs.FindAll(x => StatStatic.Get(x.stats, StatType.MagCapa) == null || ((StatStatic.Get(x.stats, StatType.MagCapa).c > 0f) && human.s.thingSs.Exists(y => y.p == ((WeaponHuman)x.p).ammo)));
        return liSs.OrderByDescending(x => x.p.priority).ToList()[0];
    }

    /// <summary>
    /// Retaliates against whoever hit the pawn; once hp is 0 or less, both loops and any walk stop
    /// for good.
    /// </summary>
    public override void OnAttacked(Actor _from)
    {
        if (human.hp.c > 0f)
        {
            target = _from;
        }
        else
        {
            StopAllCoroutines();
        }
    }
    public override void OnTargetDetected(Actor _target)
    {
        target = _target;
    }

    /// <summary>
    /// While fleeing, only the target is cleared so the escape continues; otherwise the walk is
    /// cancelled and the pawn returns to wandering.
    /// </summary>
    public override void OnTargetLost(Actor _target)
    {
        switch (state)
        {
            case Ai.State.RunAway:
                target = null;
                break;
            default:
                target = null;
                state = Ai.State.Wander;
                isMoveToOn = false;
                break;
        }
    }
    protected virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        // When the new master client owns this scene object, Start runs again through SendMessage
        // to restart both loops, and the rigidbody is made non-kinematic.
        if (human.pView.owner == newMasterClient)
        {
            if (human.pView.isSceneView)
            {
                gameObject.SendMessage("Start");
                human.rg.isKinematic = false;
            }
        }
    }
}
