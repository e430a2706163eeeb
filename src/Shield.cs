/*
 * Passes hits on this shield to the parent Controllable as blocks.
 */
using UnityEngine;

public class Shield : MonoBehaviour
{
    [SerializeField]
    Controllable ctrl;

    private void Awake()
    {
        // Overwrites any inspector value with the nearest Controllable on this object or above it.
        ctrl = GetComponentInParent<Controllable>();
    }

    private void OnHit(DmgInfo _d)
    {
        ctrl.OnBlock(_d);
    }
}
