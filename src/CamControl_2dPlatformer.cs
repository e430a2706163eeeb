/*
 * In FixedUpdate, follows the local controllable's Rigidbody2D. It clamps the body's position to
 * limitX and limitY, adds offset plus a velocity-scaled lead, and SmoothDamps there. The
 * orthographic size eases toward a speed-based size plus a smoothed camSizeAdd.
 */
using UnityEngine;

public class CamControl_2dPlatformer : CamControl {
    [HideInInspector] public float camSizeAdd;
    [SerializeField] float smoothTime = 0.2f;
    [SerializeField] Vector3 offset;
    [SerializeField] Vector2 velOffsetFactor;
    [SerializeField] MinMax limitX, limitY;
    [SerializeField] MinMax camSize;
    [SerializeField] float camSizeFactorByVel = 0.01f;

    Transform tr;
    Camera cam;
    Vector3 posSmoothDamp;
    Rigidbody2D targetRg2;
    float camSizeInit;
    float camSizeAdd_L;

    protected override void Awake() {
        base.Awake();
        tr = transform;
        cam = GetComponentInChildren<Camera>();
        camSizeInit = cam.orthographicSize;
    }
    private void OnEnable() {
        // Hands this transform to every ParallaxObj in the scene each time the camera is enabled.
        ParallaxObj[] p = FindObjectsOfType<ParallaxObj>();
        for (int i = 0; i < p.Length; i++) {
            p[i].ToggleOn(tr);
        }
    }
    void FixedUpdate () {
        if(!GameManager.ins.localCtrl) { return; }
        // The body is fetched once and fetched again only when missing or destroyed.
        if(!targetRg2)
            targetRg2 = GameManager.ins.localCtrl.GetComponent<Rigidbody2D>();

        Vector2 lerpPos = new Vector2(Mathf.Clamp(targetRg2.position.x, limitX.min, limitX.max), Mathf.Clamp(targetRg2.position.y, limitY.min, limitY.max));
        // The lead is added after clamping, so it can push the camera past the limits.
        Vector3 velOffset = new Vector3(targetRg2.velocity.x * velOffsetFactor.x, targetRg2.velocity.y * velOffsetFactor.y, 0);
        tr.position = Vector3.SmoothDamp(tr.position, new Vector3(lerpPos.x, lerpPos.y, tr.position.z) + offset + velOffset, ref posSmoothDamp, smoothTime);

        camSizeAdd_L = Mathf.Lerp(camSizeAdd_L, camSizeAdd, Time.fixedDeltaTime * 5);
        // Mathf.Lerp clamps its t, so with factor 0.01 a speed of 50 gives the midpoint of
        // camSize, and 100 or more gives camSize.max.
        cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, Mathf.Lerp(camSize.min, camSize.max, targetRg2.velocity.magnitude * camSizeFactorByVel) + camSizeAdd_L, Time.fixedDeltaTime * 2);
    }

    /// <summary>
    /// Restores only the starting size; camSizeAdd and position stay.
    /// </summary>
    public override void Reset() {
        cam.orthographicSize = camSizeInit;
    }
}
