/*
 * Flight first-person camera. While the left mouse button is held, look input turns angX and angY
 * at 300 degrees per second per unit, with pitch clamped to -80..30; on release both ease back to
 * 0.
 */
using UnityEngine;

public class CamFlightFps : Cam {
    Ride ride;
    float angX;
    float angY;
    Quaternion baseRot;

    public override void UpdateCam(bool _isOnOrbit, Vector2 _moveInput, Vector2 _lookInput, float _deltaT) {
        if (Input.GetMouseButton(0)) {
            angX -= _lookInput.y * _deltaT * 300f;
            angY += _lookInput.x * _deltaT * 300f;
            angX = Mathf.Clamp(angX, -80, 30);
        }
        else {
            angX = Mathf.Lerp(angX, 0, _deltaT * 5);
            angY = Mathf.Lerp(angY, 0, _deltaT * 5);
        }
        // Full right input (x = 1) eases toward 10 degrees yaw and -7 roll, and this tilt is
        // combined with the look angles.
        baseRot = Quaternion.Lerp(baseRot, Quaternion.Euler(-_moveInput.y * 10f, _moveInput.x * 10f, -_moveInput.x * 7f), _deltaT * 5f);
        camRoot.localRotation = baseRot * Quaternion.Euler(angX, angY, 0);
        UpdateShake(_deltaT);
    }
}
