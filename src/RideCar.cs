/*
 * Drives a car-type ride by setting velocity directly. ApplyInput stores the move input and
 * smooths the detached body toward the rigidbody, and FixedUpdate turns that input into forward
 * speed and yaw. GetIn starts engine audio and detaches the body; GetOut silences the audio.
 */
using UnityEngine;
public class RideCar : Ride {
    [SerializeField] private Transform meshRoot;
    RaycastHit hit;
    Vector2 moveInput;
    public WheelCollider[] wheelFs, wheelRs;
    public float maxSpeed = 150;
    public Vector3 centerOfMass;
    float hoverHeightR;
    [SerializeField]AudioClip ac_engineStart;
    [SerializeField] AudioClip ac_engineOn;

    protected override void Awake() {
        base.Awake();
        // Replaces the rigidbody's computed center of mass with the inspector value.
        rg.centerOfMass = centerOfMass;
    }

    void Start() {
        isLocal = IsLocal();
        hp = StatStatic.Get(s.stats, StatType.Hp);
        if (isLocal) {
            UiControl.ins.Init(this, null, null);
        }
        // Instances this client does not own stay kinematic, so local physics does not move them.
        if (!pView.isMine) {
            rg.isKinematic = true;
        }
    }
    float speed;
    Vector3 vel;
    private void FixedUpdate() {
        relVel = tr.InverseTransformVector(rg.velocity);
        // Speed accumulates moveInput.y every physics step and is clamped to ±maxSpeed. Holding
        // y=1 from rest reaches 150 after 150 steps. The vertical velocity is kept, so gravity
        // still acts.
        speed = Mathf.Clamp(speed + moveInput.y, -maxSpeed, maxSpeed);
        vel = rg.rotation * new Vector3(0, 0, speed);
        rg.velocity = new Vector3(vel.x, rg.velocity.y, vel.z);
        // The yaw rate is set, not added: x=1 gives 2 rad/s, and x=0 stops turning at once.
        rg.angularVelocity = new Vector3(0, moveInput.x * 2, 0);
    }
    public override void GetIn(Pawn _rider) {
        base.GetIn(_rider);
        aSource.enabled = true;
        aSource.PlayOneShot(ac_engineStart);
        // After one second the engine-on clip becomes the source clip and starts playing.
        LeanTween.delayedCall(1, () => {
            aSource.clip = ac_engineOn;
            aSource.Play();
            });
        // The body is detached so ApplyInput can smooth it toward the rigidbody on its own.
        body.tr.SetParent(null);
    }
    public override void GetOut() {
        base.GetOut();
        aSource.enabled = false;
    }

    Vector3 bodyPosSmoothDamp;
    Quaternion lerpedBodyRot;
    public override void ApplyInput(Vector2 move, Vector2 look,float _delT) {
        moveInput = move;
        body.tr.position = Vector3.SmoothDamp(body.tr.position, rg.position, ref bodyPosSmoothDamp, Time.fixedDeltaTime);
        lerpedBodyRot = Quaternion.Lerp(lerpedBodyRot, rg.rotation, _delT*5);
        body.tr.rotation = lerpedBodyRot;
        
    }
}
