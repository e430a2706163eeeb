/*
 * Hovers a pawn on several hover points. Each point casts down up to 10 units against layer mask
 * 1, and hits within 5 count toward an averaged ground normal and distance. When grounded, the
 * pawn turns off Unity gravity, aligns its up to the smoothed normal, holds the average distance
 * at 3, and applies thrust and yaw. With no hits it falls under gravity with weak pitch and roll
 * control. The mesh leans with steering.
 */
using UnityEngine;

public class RideHovercraftSpider : Pawn {
    [SerializeField] private Transform meshRoot;
    public Transform[] hoverPoints;
    [SerializeField] private float dragOnControl = 1f;
    [SerializeField] private float maxEnginePoawer = 70;
    [SerializeField] private float angDragOnControl = 3;

    [SerializeField] private float maxSteeringTorque = 20;
    RaycastHit hit;
    Vector3 normal;
    protected override void Awake() {
        base.Awake();
        tr = transform;
        rg = GetComponent<Rigidbody>();
    }
    private void FixedUpdate() {
        relVel = tr.InverseTransformVector(rg.velocity);
    }
    public override void OnDestroy() {

    }
    public override void ApplyInput(Vector2 move, Vector2 look, float deltaT) {
        Vector3 leveling = Vector3.zero;
        float leaningFactor = 0;
        float distFactor = 0;
        for (int i = 0; i < hoverPoints.Length; i++) {
            Transform hoverPoint = hoverPoints[i];
            if (Physics.Raycast(hoverPoint.position, -hoverPoint.up, out hit, 10, 1)) 
            {
                if (Vector3.Distance(hoverPoint.position, hit.point) < 5) {
                    leaningFactor += 1;
                    leveling += hit.normal;
                    distFactor += Vector3.Distance(hoverPoint.position, hit.point);
                }
            }
        }
        // leaningFactor counts the grounded points, so dividing by it turns the sums into
        // averages.
        if (leaningFactor > 0) {
            rg.useGravity = false;
            rg.drag = dragOnControl;
            rg.angularDrag = angDragOnControl;
            leveling /= leaningFactor;
            // normal starts as zero and eases toward the averaged surface normal at five times the
            // frame time.
            normal = Vector3.Lerp(normal, leveling, deltaT*5);
            distFactor /= leaningFactor;
            var angle = Vector3.Angle(tr.up, normal);
            // Torque scales with both the cross product and the angle in degrees, turning up
            // toward normal more strongly at larger tilts.
            rg.AddTorque(Vector3.Cross(tr.up, normal) * angle* 10);
            // The distance is held at 3. An average of 2 pushes away from the ground with force
            // 70, an average of 4 pulls toward it with 70, and exactly 3 adds nothing.
            var distanceFactor = Mathf.Abs(3 - distFactor);
            if (distFactor < 3) {
                rg.AddForce(normal * distanceFactor * 70);
            }
            if(distFactor > 3) {
                rg.AddForce(-normal * distanceFactor * 70);
            }
            rg.AddForce(tr.forward * move.y * maxEnginePoawer);
            rg.AddTorque(tr.up * move.x * maxSteeringTorque);
        } else { //not grounded, control in air
            rg.useGravity = true;
            rg.drag = 0;
            rg.angularDrag = 2;
            // In the air, thrust drops to 30 percent, sideways input rolls the craft and forward
            // input pitches it.
            rg.AddForce(tr.forward * move.y * maxEnginePoawer *0.3f);
            rg.AddTorque(tr.forward * move.x* maxSteeringTorque * - 0.1f);
            rg.AddTorque(tr.right * move.y * maxSteeringTorque * -0.2f);
        }
        meshRoot.localRotation = Quaternion.Lerp(meshRoot.localRotation, Quaternion.Euler(0, 0, move.x * -45), deltaT * 5);
    }
}
