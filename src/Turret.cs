/*
 * Stationary turret built on Destroyable. When no shot prefab is set, Start equips a weapon
 * instantiated from weaponS. With a Detector it then runs a loop that aims and fires at the
 * detector's target according to the weapon type. Without a Detector it fires a pooled shot every
 * seven seconds.
 */
using System.Collections;
using System.Collections.Generic;
using Photon;
using UnityEngine;
using Sirenix.OdinInspector;


public class Turret : Destroyable
{
    public SlotItemS weaponS;

    [SerializeField]
    Controllable ctrl;

    [SerializeField]
    Detector detector;
    [SerializeField]
    Transform weaponRoot;

    [SerializeField]
    WeaponBase weapon;

    [SerializeField]
    Shot p_shot;

    [SerializeField]
    Transform fireRoot;

    protected override void Start()
    {
        base.Start();
        // A set p_shot skips weapon creation, and shots then come from the pool through
        // OnRpc_shotOneBullet.
        if (p_shot)
        {

        } else
        {
            weapon = Instantiate(Resources.Load<SlotItem>(weaponS.path)) as WeaponBase;
            weapon.InitInstance(ctrl, weaponS);
            JMethod.AttachTo(weapon.gameObject, weaponRoot, Vector3.zero, Vector3.zero, Vector3.one);

        }

        if (detector != null)
        {
            detector.ToggleUpdate(true);
            StartCoroutine("IEnum_update");
        }
        else
        {
            StartCoroutine("IEnum_test");
        }
    }

    IEnumerator IEnum_test()
    {
        while (true)
        {
            // 200 damage and a 0.1 crit rate from fireRoot, repeated every seven seconds for as
            // long as the coroutine runs.
            OnRpc_shotOneBullet(200, 0.1f, fireRoot.position, fireRoot.rotation);
            yield return new WaitForSeconds(7f);
        }
    }

    // 타겟 업데이트에 대한 코루틴 : detector가 들어가면 이 함수가 실행이 된다.
    /// <summary>
    /// Detector의 이름에 맞게 enemy가 target이 된 경우에.
    /// </summary>
    /// <returns></returns>
    IEnumerator IEnum_update()
    {
        float t = 0f;

        while (true)
        {
            // 타겟이 있으면.
            if (detector.target)
            {
                // Gun: starts firing, then re-aims every 0.1 s. t grows by 0.1 each step, so about
                // 20 steps (roughly 2 s) unless the target is lost. Firing then stops and t
                // resets. Weapon types other than Gun and Missile only wait.
                switch (weapon.type)
                {
                    case Thing.Type.Gun:
                        // target을 감지했으면, useoneshot을 해서 바로 한 방 쏘기
                        weapon.Use(ctrl, true);

                        // half roatation towards target
                        while (t < 2f && detector.target)
                        {
                            t += 0.1F;

                            weaponRoot.rotation = Quaternion.LookRotation(detector.target.tr.position - weaponRoot.position);

                            yield return new WaitForSeconds(0.1f);
                        }

                        weapon.Use(ctrl, false);

                        t = 0f;
                        break;

                    // Missile: aims once, fires at the target, then waits 5 s plus the shared 1 s
                    // before the next check.
                    case Thing.Type.Missile:
                        
                        print("miisle Fire to : " + detector.target.name);
                        weaponRoot.rotation = Quaternion.LookRotation(detector.target.tr.position - weaponRoot.position);

                        weapon.Use(ctrl, true, detector.target);

                        yield return new WaitForSeconds(5f);

                        break;
                }

                yield return new WaitForSeconds(1f);

            } else
            {
                yield return new WaitForSeconds(1f);
            }
        }
    }

    public void OnRpc_shotOneBullet(float _dmg, float _crtRate, Vector3 _pos, Quaternion _rot)
    {
        // Takes a shot from the pool at the given pose and marks its damage with p_shot as the
        // prefab and ctrl as the source.
        Shot shot = PoolManager.ins.GetShot(p_shot, _pos, _rot);
        shot.Init(new DmgInfo { dmg = _dmg, crtRate = _crtRate, p = p_shot, from = ctrl });
    }
}
