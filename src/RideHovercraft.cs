/*
 * Hovers a pawn over the ground with raycast-driven forces applied from ApplyInput. Within
 * hoverHeight it pushes along the ground normal in proportion to how far below that height it
 * sits, adds thrust and steering, and turns to match the surface. Between one and two hover
 * heights it only pulls down. Update leans the mesh with the steering input.
 */
using UnityEngine;

public class RideHovercraft : Pawn {
    [SerializeField] private Transform meshRoot;
    [SerializeField] private float dragOnControl = 1f;
    [SerializeField] private float maxEnginePoawer = 70;
    [SerializeField] private float maxSteeringTorque = 20;
    RaycastHit hit;
    Vector2 moveInput;
    public float hoverHeight = 3.5f, maxSpeed = 150;
    public Vector3 centerOfMass;
    float hoverHeightR;
    protected override void Awake() {
        base.Awake();
        tr = transform;
        rg = GetComponent<Rigidbody>();
        rg.centerOfMass = centerOfMass;
        // The reciprocal is cached so ApplyInput can multiply instead of divide.
        hoverHeightR = 1 / hoverHeight;
    }
    private void FixedUpdate() {
        relVel = tr.InverseTransformVector(rg.velocity);
    }
    public override void OnDestroy() {

    }
    public override void ApplyInput(Vector2 move, Vector2 look, float deltaT) {
        moveInput = move;
        relVel = tr.InverseTransformVector(rg.velocity);
        if (Physics.Raycast(transform.position, -transform.up, out hit, hoverHeight)) {
            //reduce sliding
            float magnitudeFactor = relVel.magnitude / maxSpeed;
            // Drag falls from dragOnControl at rest to 0.4 at maxSpeed; half of maxSpeed gives 0.7
            // with the default of 1.
            rg.drag = Mathf.Lerp(dragOnControl, 0.4f, magnitudeFactor);

            // The factor is 0 at hoverHeight and 1 at contact. At 1.75 with a height of 3.5 it is
            // 0.5, pushing 50 along the normal.
            var distanceFactor = (hoverHeight - hit.distance) * hoverHeightR;
            rg.AddForce(hit.normal * distanceFactor * 100);

            if (relVel.z < maxSpeed) {
                rg.AddRelativeForce(0, 0, move.y * maxEnginePoawer);
            }
            rg.AddRelativeTorque(0, move.x * maxSteeringTorque, 0);
            // Torque along up×normal turns the craft's up vector toward the surface normal.
            rg.AddTorque(Vector3.Cross(tr.up, hit.normal) * 20);
        } else if (Physics.Raycast(transform.position, -transform.up, out hit, hoverHeight * 2)) {
            //fall if distance from ground is far
            rg.drag = 0;
            // The downward pull grows by 10 per unit beyond hoverHeight, capped at 40. Beyond
            // twice hoverHeight no force is applied here.
            var distanceFactor = Mathf.Min((hit.distance - hoverHeight) * 10, 40);
            rg.AddForce(Vector3.down * distanceFactor);
        }
    }
    void Update() {
        meshRoot.localRotation = Quaternion.Lerp(meshRoot.localRotation, Quaternion.Euler(0, 0, moveInput.x * -45), Time.deltaTime * 5);
    }

    private Vector3 GetNormal(Vector3 a, Vector3 b, Vector3 c) {
        Vector3 side1 = b - a;
        Vector3 side2 = c - a;
        return Vector3.Cross(side1, side2);
    }
}
