/*
 * Desktop input: the movement axes are smoothed into move, and dragging with the left mouse button
 * on the right half of the screen drives look. Shift, Space, R and E are passed to the UiControl
 * as sprint, jump, reload and evade.
 */
using UnityEngine;

public class JInputKeyboardAndMouse : JInput
{
    [SerializeField]
    float lookSpeed = 2;

    bool isMouseClickedRightArea;

    public override void UpdateInput(float deltaT)
    {
        // Move eases toward the clamped axis vector at rate deltaT × 30, so it reaches the target
        // in about one frame at 30 fps.
        move = Vector2.Lerp(move, Vector2.ClampMagnitude(new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical")), 1), deltaT * 30);

        isMoveInputOn = move.magnitude > 0.1f;

        if(isLookEnable)
        {
            // Look starts only for a press on the right half of the screen. It continues while the
            // button is held, even if the cursor leaves that half.
            if (Input.GetMouseButtonDown(0))
            {
                if (Input.mousePosition.x >= Screen.width * 0.5f)
                {
                    isMouseClickedRightArea = true;
                }
            }

            if (Input.GetMouseButton(0) && isMouseClickedRightArea)
            {
                isLookInputOn = true;
                look = Vector2.Lerp(look, new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y")) * lookSpeed, deltaT * 10);
            }
            else
            {
                // Releasing the button clears the flag, and look eases toward zero at rate deltaT
                // × 10.
                isLookInputOn = false;
                isMouseClickedRightArea = false;
                look = Vector2.Lerp(look, Vector2.zero, deltaT * 10);
            }
        }
        else
        {
            look = Vector2.zero;
        }

        if (Input.GetKeyDown(KeyCode.LeftShift))
        {
            uiCtrl.Toggle_sprint(true);
        }

        if (Input.GetKeyUp(KeyCode.LeftShift))
        {
            uiCtrl.Toggle_sprint(false);
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            uiCtrl.Jump();
        }

        if(Input.GetKeyDown(KeyCode.R))
        {
            uiCtrl.Reload();
        }

        if(Input.GetKeyDown(KeyCode.E))
        {
            uiCtrl.Evade();
        }

    }
}
