/*
 * Moves and turns the object from a single coroutine that steps once per physics update. Off
 * Android it loops on keyboard movement and mouse-drag look. On Android a touch loop runs instead,
 * where the left half of the screen acts as a joystick and the right half turns the view. Movement
 * writes the Rigidbody position directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GodMovement : MonoBehaviour
{
    public bool useGravity;

    public float walkSpeedPerHour = 6.0f;
    public float runSpeedPerHour = 20f;
    float walkSpeedPerSec;
    float runSpeedPerSec;

    IEnumerator Start()
    {
        Transform tr = transform;
        var rigid = GetComponent<Rigidbody>();
        rigid.useGravity = useGravity;

        Vector2 moveInput = Vector2.zero;
        Vector2 lookInput = Vector2.zero;
        float angX = 0;
        float angY = 0;

        // Multiplies by 1000 and divides by 3600, so 6 becomes about 1.67 per second and 20 about
        // 5.56.
        walkSpeedPerSec = walkSpeedPerHour * 1000 / 60 / 60;
        runSpeedPerSec = runSpeedPerHour * 1000 / 60 / 60;

        switch (Application.platform)
        {
            case RuntimePlatform.Android:

                break;

            default:

                // This loop never exits, so on these platforms the touch loop below is never
                // reached.
                while (true)
                {
                    moveInput = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));

                    if (Input.GetKey(KeyCode.LeftShift))
                        rigid.position += 
                            ((tr.forward * moveInput.y) + (tr.right * moveInput.x)) * Time.fixedDeltaTime * runSpeedPerSec;
                    else
                        rigid.position +=
                            ((tr.forward * moveInput.y) + (tr.right * moveInput.x)) * Time.fixedDeltaTime * walkSpeedPerSec;

                    if (Input.GetMouseButton(0))
                    {
                        // Eases the look input toward the raw mouse delta rather than using it
                        // directly, which damps sudden jumps; pitch is then held between -70 and
                        // 70.
                        lookInput = Vector2.Lerp(lookInput, new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y")), Time.fixedDeltaTime * 10f);
                        angX -= lookInput.y * Time.fixedDeltaTime * 300f;
                        angY += lookInput.x * Time.fixedDeltaTime * 300f;
                        angX = Mathf.Clamp(angX, -70, 70f);
                        tr.eulerAngles = new Vector3(angX, angY, 0);
                    }

                    yield return new WaitForFixedUpdate();
                }
        }

        Vector2 touchLclickPos = Vector2.zero;
        // These touches are kept across iterations, so a side with no current touch keeps its last
        // recorded touch and phase.
        Touch touchR = default, touchL = default;
        while (true)
        {
            lookInput = Vector3.zero;
            moveInput = Vector3.zero;

            for (int i = 0; i < Input.touchCount; i++)
            {
                // A touch on the left half of the screen steers movement and any other touch
                // steers looking; with several touches on one side, the last one in the array
                // wins.
                if (Input.touches[i].position.x < Screen.width * 0.5f)
                {
                    touchL = Input.touches[i];
                }
                else
                {
                    touchR = Input.touches[i];
                }
            }

            if (touchL.phase == TouchPhase.Began)
            {
                touchLclickPos = touchL.position;
            }

            // Movement is the offset from where the left touch began, scaled by 0.02 and clamped
            // to length 1, so a 50-pixel drag already gives full input.
            if (touchL.phase == TouchPhase.Moved || touchL.phase == TouchPhase.Stationary) 
                moveInput = (touchL.position - touchLclickPos) * 0.02f;

            if(touchR.phase == TouchPhase.Moved || touchR.phase == TouchPhase.Stationary)
                lookInput = touchR.deltaPosition * 0.5f;
            
            moveInput = Vector2.ClampMagnitude(moveInput, 1);
            lookInput = Vector2.ClampMagnitude(lookInput, 1);

            // Touch movement uses a fixed factor of 5 rather than the walk or run speed.
            rigid.position += ((tr.forward * moveInput.y) + (tr.right * moveInput.x)) * Time.fixedDeltaTime * 5;

            if (lookInput != Vector2.zero)
            {
                angX -= lookInput.y * Time.deltaTime * 300f;
                angY += lookInput.x * Time.deltaTime * 300f;
                angX = Mathf.Clamp(angX, -70, 70);
            }


            // Rotation eases toward the target angles instead of snapping to them as the mouse
            // branch does.
            rigid.rotation = Quaternion.Lerp(rigid.rotation, Quaternion.Euler(angX, angY, 0), Time.fixedDeltaTime * 15f);

            yield return new WaitForFixedUpdate();
        }
    }
}
