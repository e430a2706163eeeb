/*
 * Leans camRoot with steering: input.x of 1 aims at 3 degrees yaw and 30 roll and slides 0.03
 * sideways. No shake is applied.
 */
using UnityEngine;

public class CamHoverCraftFps : Cam {

    public override void UpdateCam(bool _isOnOrbit, Vector2 _moveInput, Vector2 _lookInput, float deltaT) {
        camRoot.localRotation = Quaternion.Lerp(camRoot.localRotation, Quaternion.Euler(0, _moveInput.x * 3f, _moveInput.x * 30), deltaT * 7f);
        camRoot.localPosition = Vector3.Lerp(camRoot.localPosition, new Vector3(_moveInput.x * 0.03f, 0, 0), deltaT * 1);
    }
}
