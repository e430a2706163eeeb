/*
 * The base for projectiles: it holds shared flight settings and a cached transform, and subclasses
 * override Init to launch.
 */
using UnityEngine;

public class Shot : MonoBehaviour {
    public Transform tr;
    public LayerMask lmask_attackable;
    public Transform p_hit;
    public float speed = 500;
    public float life = 3;
    public float delT = 0.03f;

    protected virtual void Awake() {
        tr = transform;
    }
    public virtual void Init(DmgInfo d) {

    }
}
