/*
 * Implements a breakable scene object whose hit points are split evenly across a series of
 * damage-stage GameObjects. Each hit lowers _hp, switches to the stage that matches the remaining
 * fraction and bursts pooled debris. At zero hit points it reports the kill to QuestManager and
 * spawns the pooled destroy effect. It then removes itself over the network or locally.
 */
using System.Collections;
using UnityEngine;

public class Destroyable : Actor, IDestroyable
{
    [SerializeField]
    private GameObject[] destroyedGos;

    [SerializeField]
    private Transform p_onHit;

    [SerializeField]
    private Transform p_onDestroy;

    [SerializeField]
    private StatS _hp;

    private int destroyedGoIdx;
    private int lastDestroyedGoIdx;
    private float destroySpan;
    private float initHpR;

    private UiMarkController uiMarkCtrl;

    protected override void Awake()
    {
        base.Awake();
        uiMarkCtrl = GetComponent<UiMarkController>();
    }

    protected virtual void Start()
    {
        // The current hp set in the inspector becomes the maximum, and its reciprocal and the
        // per-stage share are cached for OnHit.
        _hp.m = _hp.c;
        initHpR = 1f / _hp.m;
        destroySpan = 1f / destroyedGos.Length;
        lastDestroyedGoIdx = destroyedGos.Length - 1;
        uiMarkCtrl.displayedName = JLang.ToStr(fullName);
        uiMarkCtrl.hp = _hp;
    }

    public void OnHit(DmgInfo _d)
    {
        // Hits after death are ignored, so the kill is reported and the object removed only once.
        if (_hp.c <= 0) return;

        if (_d.from && _d.from.isLocal)     // 함정, 지뢰의 폭발은 from이 없음
        {
            CrossHair.ins.ShowHitMark();
            uiMarkCtrl.uiMark.OnHit();
        }

        _hp.c -= _d.dmg;

        if (destroyedGos.Length > 0)
        {
            // Maps the remaining fraction to a stage. With 4 stages and max 100, hp 60 gives
            // ceil(0.6 / 0.25) - 1 = 2, and hp 0 or less gives -1 or lower, meaning no stage
            // remains.
            destroyedGoIdx = Mathf.CeilToInt(_hp.c * initHpR / destroySpan) - 1;

            // A hit that crosses several stages destroys the object at the previous index and
            // activates only the one at the new index.
            if (destroyedGoIdx < lastDestroyedGoIdx)
            {
                Destroy(destroyedGos[lastDestroyedGoIdx]);
                // The coroutine runs on PoolManager so it keeps going and returns the debris even
                // after this object is destroyed below.
                PoolManager.ins.StartCoroutine(IEnum_burstDebris());

                if (destroyedGoIdx >= 0)
                    destroyedGos[destroyedGoIdx].SetActive(true);
            }

            lastDestroyedGoIdx = destroyedGoIdx;
        }

        if (_hp.c <= 0)
        {
            QuestManager.ins.OnActorKilled(this, _d.from);

            if (p_onDestroy)
                PoolManager.ins.GetObjectFromPool(p_onDestroy, tr.position + centerOffset, tr.rotation);

            if (PhotonNetwork.inRoom && pView != null && pView.isSceneView && pView.isMine)
                PhotonNetwork.Destroy(gameObject);
            else
                Destroy(gameObject);
        }
    }

    public void OnBlock(DmgInfo _d)
    {
    }

    private IEnumerator IEnum_burstDebris()
    {
        Transform[] trs = new Transform[3];     // 버스트마다 따로: 3초 안에 다음 버스트가 와도 덮어쓰지 않게
        Rigidbody[] rgs = new Rigidbody[3];
        for (int i = 0; i < 3; i++)
        {
            trs[i] = PoolManager.ins.GetObjectFromPool(p_onHit.transform, tr.position + Vector3.up, Quaternion.identity);
            Transform debris = trs[i];
            debris.gameObject.SetActive(true);

            rgs[i] = debris.GetComponent<Rigidbody>();
            Rigidbody debrisRg = rgs[i];
            debrisRg.isKinematic = false;
            debrisRg.useGravity = true;
            debrisRg.maxAngularVelocity = 50;
            debrisRg.AddForce((Random.insideUnitSphere + Vector3.up) * 7, ForceMode.Impulse);
            debrisRg.AddTorque(Random.insideUnitSphere * 50, ForceMode.Impulse);
        }

        yield return new WaitForSeconds(3);

        for (int i = 0; i < 3; i++)
        {
            rgs[i].velocity = Vector3.zero;
            rgs[i].angularVelocity = Vector3.zero;
            PoolManager.ins.ReturnObjToPool(trs[i]);
        }
    }
}
