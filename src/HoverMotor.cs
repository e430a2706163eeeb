/*
 * Hover vehicle physics. Update reads the vertical and horizontal axes, and FixedUpdate turns them
 * into forward force and yaw torque. A downward ray adds upward lift that grows as the ground gets
 * closer.
 */
using UnityEngine;

public class HoverMotor : MonoBehaviour
{
    public float speed = 90.0f;
    public float turnSpeed = 5.0f;
    public float hoverForce = 65.0f;
    public float hoverHeight = 3.5f;
    private float powerInput;
    private float turnInput;
    private Rigidbody carRigidbody;
    private void Awake()
    {
        carRigidbody = GetComponent<Rigidbody>();
    }
    private void Update()
    {
        powerInput = Input.GetAxis("Vertical");
        turnInput = Input.GetAxis("Horizontal");
    }
    private void FixedUpdate()
    {
        Ray ray = new Ray(transform.position, -transform.up);
        RaycastHit hit;
        // Lift applies only when ground is within hoverHeight.
        if (Physics.Raycast(ray, out hit, hoverHeight))
        {
            print(hit.transform.name);
            // With hoverHeight 3.5 and ground 1.75 below, this gives 0.5, and the lift is 0.5 × 65
            // = 32.5 upward acceleration. Ground touching the ray's origin gives the full 65.
            float proportionalHeight = (hoverHeight - hit.distance) / hoverHeight;
            Vector3 appliedHoverForce = Vector3.up * proportionalHeight * hoverForce;
            carRigidbody.AddForce(appliedHoverForce, ForceMode.Acceleration);
        }
        // Thrust acts along local forward and torque turns around local up, both scaled by the
        // input from -1 to 1.
        carRigidbody.AddRelativeForce(0f, 0f, powerInput * speed);
        carRigidbody.AddRelativeTorque(0f, turnInput * turnSpeed, 0f);
    }
}
