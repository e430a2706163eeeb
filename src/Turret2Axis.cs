/*
 * Two-axis sentry controllable. A yaw root and a pitch root turn toward the current target, or
 * sweep from side to side when there is none. Detector callbacks set or clear the target, switch
 * the spotlight colour and sound, and start or stop IEnum_shot, which fires for three seconds and
 * then pauses for three. Activate and Deactivate gate firing through enabled, which also stops
 * Update from aiming. Damage is taken from the Hp stat read in Start, and the turret is destroyed
 * at zero.
 */
using System.Collections;
using System.Collections.Generic;
using Photon;
using UnityEngine;
using Sirenix.OdinInspector;

public class Turret2Axis : Controllable
{
    public S s;
    public Detector detector;
    public Transform target;

    public Transform yAxisRoot;
    public Transform xAxisRoot;

    public WeaponBase weapon;

    [SerializeField]
    Light spotLight;
    [SerializeField]
    Color color_activated, color_deactivated;

    // 사운드
    [SerializeField]
    AudioClip ac_onActivate, ac_onDeactivate, ac_operation, ac_targetDetected;

    [SerializeField]
    float rotSpeedFactor = 30f;

    [SerializeField]
    float angYSpawn = 180f;

    [SerializeField]
    float angXOffset = -60f;
    float t;

    float angYSpawnHalf;

    void Start()
    {
        uiMarkCtrl = GetComponent<UiMarkController>();
        aSource = GetComponent<AudioSource>();

        hp = StatStatic.Get(s.stats, StatType.Hp);

        weapon.InitInstance(this, weapon.s);

        detector.ToggleUpdate(true);

        // Half the sweep range, used to centre the PingPong sweep on zero.
        angYSpawnHalf = angYSpawn * 0.5f;

        // Starts in the idle state: no target, firing stopped, deactivated colour and the
        // operation sound.
        OnTargetDetectionLost(null);
    }

    void Update()
    {
        // With a lerp factor of five times deltaTime, each frame closes that fraction of the
        // remaining angle, about 8% at 60 fps.
        float dt = Time.deltaTime * 5f;

        // 타겟이 있으면 타겟이 향해서 
        if (target)
        {
            // 중앙을 바라보기...
            Vector3 pos = target.position + Vector3.up;

            // Aims one unit above the target. The yaw root looks at the target flattened to its
            // own height, so it turns only horizontally, while the pitch root looks at the full
            // position.
            yAxisRoot.rotation = Quaternion.Lerp(yAxisRoot.rotation, Quaternion.LookRotation(
   new Vector3(pos.x, yAxisRoot.position.y, pos.z) - yAxisRoot.position, Vector3.down) * Quaternion.Euler(-90f, 0f, 0f), dt);

            xAxisRoot.rotation = Quaternion.Lerp(xAxisRoot.rotation, Quaternion.LookRotation(pos - xAxisRoot.position) * Quaternion.Euler(-90f, 0f, 0f), dt);
        }
        else
        {
            // 텔레비젼 좌 우로 돌아가는 것 처럼
            t += Time.deltaTime * rotSpeedFactor;

            if (angYSpawn > 0)
            {
                // PingPong moves angY between -angYSpawnHalf and +angYSpawnHalf. With the
                // defaults, t grows by 30 per second, so the sweep crosses -90..90 every 6
                // seconds. An angYSpawn of 0 or less skips the sweep.
                float angY = Mathf.PingPong(t, angYSpawn) - angYSpawnHalf;
                yAxisRoot.localRotation = Quaternion.Lerp(yAxisRoot.localRotation, Quaternion.Euler(0, 0, angY), dt);
            }

            xAxisRoot.localRotation = Quaternion.Lerp(xAxisRoot.localRotation, Quaternion.Euler(angXOffset, 0, 0), dt);
        }
    }

    IEnumerator IEnum_shot()
    {
        while (true)
        {
            weapon.Use(this, true);

            yield return new WaitForSeconds(3f);

            weapon.Use(this, false);

            yield return new WaitForSeconds(3f);
        }
    }

    public void OnTargetDetected(Actor _actor)
    {
        target = _actor.tr;
        // Stopped first so a repeated detection never leaves two IEnum_shot loops running. Firing
        // restarts only while the turret is enabled.
        StopCoroutine("IEnum_shot");
        if (enabled)
            StartCoroutine("IEnum_shot");

        spotLight.color = color_activated;

        aSource.clip = ac_targetDetected;
        aSource.Play();
    }


    /// <summary>
    /// Alias that routes a lost-target callback into the same idle reset.
    /// </summary>
    public void OnTargetLost(Actor a) { OnTargetDetectionLost(a); }

    public void OnTargetDetectionLost(Actor _actor)
    {
        target = null;
        StopCoroutine("IEnum_shot");
        weapon.Use(this, false);

        spotLight.color = color_deactivated;

        aSource.clip = ac_operation;
        aSource.Play();
    }


    public override void OnHit(DmgInfo d)
    {
        base.OnHit(d);

        // The hit mark and crosshair feedback appear only when the local player caused the hit.
        if (d.from && d.from.isLocal)
        {
            uiMarkCtrl.uiMark.OnHit();
            CrossHair.ins.ShowHitMark();
        }


        // hp.c is the current Hp value; reaching zero or below destroys the turret.
        hp.c -= d.dmg;
        if (hp.c <= 0f)
        {
            print("boom!");
            Destroy(gameObject);
        }
    }

    public void Activate()
    {
        print("on!");
        enabled = true;
        // Firing resumes immediately only if a target was already being tracked.
        if (target)
        {
            StopCoroutine("IEnum_shot");
            StartCoroutine("IEnum_shot");
        }
    }

    public void Deactivate()
    {
        print("offfffff!");
        // Disabling also stops Update, so the turret holds its current pose until it is activated
        // again.
        enabled = false;
        StopCoroutine("IEnum_shot");
        weapon.Use(this, false);
    }

    [System.Serializable]
    public class S
    {
        #region Info
        public int lv;
        #endregion

        public List<StatS> stats;
    }
}
