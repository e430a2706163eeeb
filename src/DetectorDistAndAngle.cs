/*
 * Picks the nearest collider within dist on lMask that lies in a forward cone. It skips its own
 * transform and same-tag colliders, except those tagged "H". On a find it raises e_detected, ends
 * the search loop and tracks the target. Once the target is farther than lostDist, it raises
 * e_detectionLost and clears the target.
 */
using UnityEngine;
#pragma warning disable 618

public class DetectorDistAndAngle : Detector
{
    [SerializeField]
    private float dist = 35;

    [SerializeField]
    private float lostDist = 30f;

    /// <summary>
    /// Dot threshold against tr.forward; 0.8 admits directions up to about 37 degrees off forward.
    /// </summary>
    [SerializeField]
    private float largestDot = .8f;

    public override void TryFindTarget()
    {
        Collider[] cols = Physics.OverlapSphere(tr.position, dist, lMask);

        Collider col = null;
        float minSqrMag = 9999999f;
        float largestDot = this.largestDot;

        for (int i = 0; i < cols.Length; i++)
        {
            Transform trHurtBox = cols[i].transform;

            if (trHurtBox == tr) continue;

            if (cols[i].tag != caller.tag || cols[i].tag == "H")
            {
                float sqrMag = (tr.position - trHurtBox.position).sqrMagnitude;

                // Distance is tested before direction, so the normalize and dot run only for
                // closer candidates.
                if (sqrMag < minSqrMag)
                {
                    float dot = Vector3.Dot(tr.forward, (trHurtBox.position - tr.position).normalized);

                    if (dot > largestDot)
                    {
                        minSqrMag = sqrMag;
                        col = cols[i];
                    }
                }
            }
        }

        if (col)
        {
            target = col.GetComponent<Actor>();

            Debug.DrawLine(tr.position, target.tr.position, Color.magenta, 5);

            e_detected.Invoke(target);

            isOnUpdateTryFindTarget = false;
            caller.StartCoroutine(IEnum_checkTargetValidity());
        }
    }

    public override void CheckTargetValidity()
    {
        float mag = (target.tr.position - tr.position).magnitude;

        if (mag > lostDist)
        {
            e_detectionLost.Invoke(target);
            target = null;
        }
    }
}
