/*
 * Keeps searching without stopping its loop: it picks the Actor best aligned with tr.forward that
 * a ray on lMask_ray reaches, and raises e_detected only when that Actor changes. While a target
 * exists and nothing is seen, the lost timer drops by updateInterval per tick. With interval 1 and
 * t_detecionLost 3 it reads 2, 1, 0, -1, so e_detectionLost fires on the fourth empty tick.
 */
using UnityEngine;
#pragma warning disable 618

public class DetectorDistAngRay : Detector
{
    [SerializeField]
    private LayerMask lMask_ray;
    private RaycastHit hit;

    public float dist = 10;
    public float largestDot = .8f;

    public override void TryFindTarget()
    {
        Actor detectedActor = null;

        Collider[] colliders = Physics.OverlapSphere(tr.position, dist, lMask);

        if (colliders.Length > 0)
        {
            float largestDot = this.largestDot;

            for (int i = 0; i < colliders.Length; i++)
            {
                Actor a = colliders[i].GetComponent<Actor>();
                Vector3 dir = (a.tr.position + a.centerOffset - tr.position).normalized;
                float dot = Vector3.Dot(tr.forward, dir);

                // The ray aims at the actor's center offset and must hit the actor's own
                // transform. The best dot found so far raises the bar for later colliders.
                if (dot > largestDot && Physics.Raycast(tr.position, dir, out hit, dist, lMask_ray) && hit.transform == a.tr)
                {
                    largestDot = dot;
                    detectedActor = a;
                }
            }
        }

        if (detectedActor)
        {
            if (detectedActor != lastDetectedActor)
            {
                target = detectedActor;
                lastDetectedActor = detectedActor;
                e_detected.Invoke(target);
            }
        }
        else
        {
            if (target)
            {
                t0_detecionLost -= updateInterval;

                if (t0_detecionLost < 0)
                {
                    t0_detecionLost = t_detecionLost;
                    e_detectionLost.Invoke(target);
                    target = null;
                    lastDetectedActor = detectedActor;
                }
            }
        }
    }
}
