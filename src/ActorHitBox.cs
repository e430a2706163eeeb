/*
 * Scales an incoming hit by dmgFactor and passes it to the IDestroyable on this object or a
 * parent; a factor of zero or less turns the hit into OnBlock instead.
 */
using UnityEngine;

public class ActorHitBox : MonoBehaviour
{
    [HideInInspector]
    public IDestroyable actor;

    public float dmgFactor = 1;

    void Awake() { actor = GetComponentInParent<IDestroyable>(); }

    void OnHit(DmgInfo d)
    {
        if (dmgFactor <= 0)
        {
            print(name);

            if (actor != null)
            {
                actor.OnBlock(d);
            }
        }
        else
        {
            d.dmg *= dmgFactor;

            if (actor != null)
            {
                actor.OnHit(d);
            }
        }
    }
}
