/*
 * Shared state for input sources: move and look vectors, activity flags and enable switches.
 * Subclasses fill these in from UpdateInput after Init has stored the UiControl.
 */
using UnityEngine;

public abstract class JInput
{
    [HideInInspector]
    public Vector2 move;
    [HideInInspector]
    public Vector2 look;

    [HideInInspector]
    public bool isMoveInputOn;

    [HideInInspector]
    public bool isLookInputOn;

    [HideInInspector]
    protected UiControl uiCtrl;

    public bool isMoveEnable = true;
    public bool isLookEnable = true;

    public float moveSensitivity = 0.5f;
    public float lookSensitivity = 0.5f; 

    public virtual void Init(UiControl _uiCtrl)
    {
        uiCtrl = _uiCtrl;
    }

    public virtual void UpdateInput(float deltaT)
    {

    }
}
