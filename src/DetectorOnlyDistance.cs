/*
 * Targets the nearest collider within dist, skipping the caller's own GameObject and same-tag
 * colliders, except those tagged "H". It reports to the caller through SendMessage instead of the
 * UnityEvents. After a find it stops searching and checks the target each tick. Losing the target
 * restarts the search, so the detector alternates between the two loops.
 */
using UnityEngine;
#pragma warning disable 618

public class DetectorOnlyDistance : Detector
{
    [SerializeField]
    private float dist = 10;

    [SerializeField]
    private float lostDist = 30f;

    public override void TryFindTarget()
    {
        float minSqrMag = 9999999f;
        Collider col = null;

        Collider[] cols = Physics.OverlapSphere(tr.position, dist, lMask);

        for (int i = 0; i < cols.Length; i++)
        {
            if (cols[i].gameObject != caller.gameObject)
            {
                if (cols[i].tag != caller.tag || cols[i].tag == "H")
                {
                    float sqrMag = (tr.position - cols[i].transform.position).sqrMagnitude;

                    if (sqrMag < minSqrMag)
                    {
                        minSqrMag = sqrMag;
                        col = cols[i];
                    }
                }
            }
        }

        if (col)
        {
            // The Actor may sit on a parent of the collider.
            target = col.GetComponentInParent<Actor>();

            Debug.DrawLine(tr.position + Vector3.up, target.tr.position + Vector3.up, Color.yellow, 5);

            caller.SendMessage("OnTargetDetected", target);

            isOnUpdateTryFindTarget = false;
            caller.StartCoroutine(IEnum_checkTargetValidity());
        }
    }

    public override void CheckTargetValidity()
    {
        float magnitude = (target.tr.position - tr.position).magnitude;

        if (magnitude > lostDist)
        {
            caller.SendMessage("OnTargetLost", target);
            target = null;
        }

        // A target moved to layer 0, the Default layer, is also treated as lost.
        if (target != null && target.gameObject.layer == 0)
        {
            caller.SendMessage("OnTargetLost", target);
            target = null;
        }

        if (target == null)
            ToggleUpdate(true);
    }
}
