/*
 * Pools instances per prefab transform, where an inactive instance counts as free.
 * GetObjectFromPool reuses the first inactive instance or creates a new one, and returning an
 * instance just deactivates it.
 */
using System.Collections.Generic;
using UnityEngine;

//프리팹마다의 오브젝트 풀
public class PoolManager : MonoBehaviour {
    public static PoolManager ins;
    Transform tr;
    Dictionary<Transform, List<Transform>> pools = new Dictionary<Transform, List<Transform>>();

    void Awake() {
        ins = this;
        tr = transform;
    }

    //쉬고 있는 인스턴스를 꺼내거나 새로 만든다. 켜진 채로 돌려준다.
    public Transform GetObjectFromPool(Transform _prefab, Vector3 _pos, Quaternion _rot) {
        List<Transform> pool;
        if (!pools.TryGetValue(_prefab, out pool)) {
            pool = new List<Transform>();
            pools.Add(_prefab, pool);
        }
        // Drops entries destroyed elsewhere so Find never touches a destroyed object.
        pool.RemoveAll(x => x == null);
        Transform inst = pool.Find(x => !x.gameObject.activeSelf);
        if (inst == null) {
            inst = Instantiate(_prefab, _pos, _rot);
            pool.Add(inst);
        }
        // Reparents to the pool root, since a returned instance may still hang under whatever it
        // was last attached to.
        inst.SetParent(tr);
        inst.position = _pos;
        inst.rotation = _rot;
        inst.gameObject.SetActive(true);
        return inst;
    }

    public Shot GetShot(Shot _prefab, Vector3 _pos, Quaternion _rot) {
        return GetObjectFromPool(_prefab.transform, _pos, _rot).GetComponent<Shot>();
    }

    //끄기만 하고 부모는 그대로 둔다
    public void ReturnObjToPool(Transform _inst) {
        _inst.gameObject.SetActive(false);
    }

    public void ReturnObjToPool(Shot _prefab, Shot _inst) {
        ReturnObjToPool(_inst.transform);
    }

    /// <summary>
    /// Reparents before deactivating, for instances that were attached under another object.
    /// </summary>
    public void ReturnObjToPoolAndSetParentToPoolRoot(Shot _prefab, Shot _inst) {
        _inst.transform.SetParent(tr);
        ReturnObjToPool(_inst.transform);
    }
}
