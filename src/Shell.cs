/*
 * Ejects a pooled shell casing with a physics impulse and returns it to the pool after life
 * seconds.
 */
using System.Collections;
using UnityEngine;

//탄피. WeaponHuman이 SendMessage("Init", 힘)으로 튕겨내고, 잠시 후 풀로 돌아간다.
public class Shell : MonoBehaviour {
    [SerializeField] float life = 2f;
    Rigidbody rg;

    void Awake() {
        rg = GetComponent<Rigidbody>();
    }

    /// <summary>
    /// Reached through SendMessage. Velocity is zeroed first so a reused shell does not keep its
    /// speed from the previous ejection.
    /// </summary>
    void Init(Vector3 _impulse) {
        rg.isKinematic = false;
        rg.velocity = Vector3.zero;
        rg.AddForce(_impulse, ForceMode.Impulse);
        StartCoroutine(IEnum_return());
    }

    IEnumerator IEnum_return() {
        yield return new WaitForSeconds(life);
        PoolManager.ins.ReturnObjToPool(transform);
    }
}
