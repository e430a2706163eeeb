/*
 * Pooled blast: Init sends OnHit to every attackable collider within radius, then returns itself
 * to the pool after life seconds.
 */
using System.Collections;
using UnityEngine;

//풀에서 꺼낸 폭발. 범위 안의 콜라이더에 OnHit을 보내고 풀로 돌아간다.
public class Explosion : MonoBehaviour {
    [SerializeField] float radius = 5f;
    [SerializeField] float force = 10f;
    [SerializeField] LayerMask lmask_attackable = -1;
    [SerializeField] float life = 2f;
    Transform tr;

    void Awake() {
        tr = transform;
    }

    public void Init(DmgInfo d) {
        Collider[] cols = Physics.OverlapSphere(tr.position, radius, lmask_attackable);
        for (int i = 0; i < cols.Length; i++) {
            // The struct is copied for each target, so each gets its own force pointing from the
            // center toward that collider.
            DmgInfo _d = d;
            _d.force = (cols[i].transform.position - tr.position).normalized * force;
            cols[i].SendMessage("OnHit", _d, SendMessageOptions.DontRequireReceiver);
        }
        StartCoroutine(IEnum_return());
    }

    IEnumerator IEnum_return() {
        yield return new WaitForSeconds(life);
        PoolManager.ins.ReturnObjToPool(tr);
    }
}
