/*
 * Turns touches into move and look vectors for a split screen. A touch on the left half acts as a
 * floating joystick anchored where it began, and can optionally move on-screen joystick graphics.
 * The right half gives look from finger movement between frames. Look is then averaged over a
 * window of recent frames whose length shrinks as the camera field of view widens. Init must run
 * first, because it creates the look buffer and caches screen scaling.
 */
using System.Collections.Generic;
using UnityEngine;

public class JInputDualTouch : JInput
{
    Vector2 touchLclickPos;
    Vector2 rawLook;
    Vector2 refLookVel;

    bool isUiClicked;

    [SerializeField]
    private bool isDigitalInputR;

    [SerializeField]
    private bool useVirtualJoysitic;

    Vector2 halfScreenRes;
    float screenRatioX;
    float screenRatioY;

    public override void Init(UiControl _uiCtrl)
    {
        base.Init(_uiCtrl);
        // Screen centre and the scale factors to a 1280×720 reference space, used to place
        // joystick graphics. On a 1920-wide screen, screenRatioX is 0.667.
        halfScreenRes = new Vector2(Screen.width, Screen.height) * 0.5f;
        screenRatioX = 1280f / Screen.width;
        screenRatioY = 720f / Screen.height;

        looks = new List<Vector2>();
    }

    List<Vector2> looks;
    Vector2 lastLook;

    Vector2 lastTouchPosR;

    public override void UpdateInput(float _delT)
    {
        Touch touchL = new Touch();
        Touch touchR = new Touch();

        bool isTouchInputL = false;
        bool isTouchInputR = false;

        // Each touch is assigned by screen half. If several touches are in one half, the last one
        // in the list wins.
        for (int i = 0; i < Input.touchCount; i++)
        {
            if (Input.touches[i].position.x < Screen.width * 0.5f)
            {
                touchL = Input.touches[i];
                isTouchInputL = true;
            }
            else
            {
                touchR = Input.touches[i];
                isTouchInputR = true;

            }

        }


        if (isTouchInputL)
        {
            isMoveInputOn = true;

            if (touchL.phase == TouchPhase.Began)
            {
                // The first contact becomes the joystick anchor. Later offsets are measured from
                // this point.
                touchLclickPos = touchL.position;

                if (useVirtualJoysitic)
                {
                    // Positions are taken relative to the screen centre and then scaled. A touch
                    // at x 1440 on a 1920-wide screen gives 480 × 0.667 = 320.
                    var adjustPos = touchL.position - halfScreenRes;
                    UiControl.ins.r.tr_JoysticOuter.localPosition = new Vector3(
                        adjustPos.x * screenRatioX,
                        adjustPos.y * screenRatioY,
                        0);
                }
            }
            else if (touchL.phase == TouchPhase.Moved || touchL.phase == TouchPhase.Stationary)
            {
                // The finger offset from the anchor times moveSensitivity. A 100 px drag right at
                // 0.5 gives (50, 0), which the clamp below reduces to (1, 0).
                var input = (touchL.position - touchLclickPos) * moveSensitivity;

                if (isDigitalInputR)
                {
                    // In this mode, horizontal offsets under 0.2 zero the whole move vector,
                    // vertical part included.
                    if (Mathf.Abs(input.x) < 0.2f)
                    {
                        move = Vector2.zero;
                    }
                    else
                    {
                        move = input;
                    }
                }
                else
                {
                    move = input;
                }

                if (useVirtualJoysitic)
                {
                    var adjustPos = touchL.position - halfScreenRes;
                    UiControl.ins.r.tr_JoysticInner.localPosition = new Vector3(
                        adjustPos.x * screenRatioX,
                        adjustPos.y * screenRatioY,
                        0);
                }
            }
        }
        else
        {
            // With no left touch, move is zero and the inner joystick graphic goes back onto the
            // outer one.
            isMoveInputOn = false;

            move = Vector2.zero;

            if (useVirtualJoysitic)
            {
                UiControl.ins.r.tr_JoysticInner.localPosition = UiControl.ins.r.tr_JoysticOuter.localPosition;
            }
               
        }

        // Length is capped at 1 so that diagonal or long drags match a full stick.
        move = Vector2.ClampMagnitude(move, 1);

        if (isTouchInputR)
        {
            switch (touchR.phase)
            {
                // A new right touch resets the reference position, so the first frame does not
                // jump.
                case TouchPhase.Began:
                    isUiClicked = false;
                    lastTouchPosR = touchR.position;

                    break;
                case TouchPhase.Moved:

                    if (isUiClicked)
                    {
                        rawLook = Vector2.zero;
                    }
                    else
                    {
                        // The frame's finger movement, scaled by 0.2 and lookSensitivity, is eased
                        // in from the previous smoothed look at a rate of _delT × 20.
                        rawLook = Vector2.Lerp(look, (touchR.position - lastTouchPosR) * 0.2f * lookSensitivity, _delT * 20);
                        lastTouchPosR = touchR.position;
                    }

                    break;
                case TouchPhase.Stationary:
                    if (isUiClicked)
                    {
                        rawLook = Vector2.zero;
                    }
                    else
                    {
                        // A finger held still lets look ease back toward zero. Ended and cancelled
                        // phases match no case, so rawLook keeps its last value for that frame.
                        rawLook = Vector2.Lerp(look, Vector2.zero, _delT * 20);
                        lastTouchPosR = touchR.position;
                    }
                    break;
            }
        }
        else if (!isTouchInputR)
        {
            isUiClicked = false;
            rawLook = Vector2.zero;
        }

        // Buffer length depends on field of view, and Lerp limits t to 1. FOV 30 gives 50 − 42 ×
        // 0.51 ≈ 29 frames, while FOV 60 or wider gives 8.
        int max = Mathf.RoundToInt(Mathf.Lerp(50, 8, uiCtrl.curCam.cam.fieldOfView * 0.017f));

        looks.Add(rawLook);

        // When the list is over max, the two oldest entries are removed. A list of max + 1 drops
        // to max − 1, and a smaller max shrinks it by one net entry per frame.
        if (looks.Count > max)
        {
            looks.RemoveAt(0);
            looks.RemoveAt(0);
        }

        var sum = Vector2.zero;
        for (int i = 0; i < looks.Count; i++)
        {
            sum += looks[i];
        }

        // The list always has at least the entry just added, so this division never divides by
        // zero.
        look = sum / looks.Count;
    }
}
