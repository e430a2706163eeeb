/*
 * Chase camera for a Ride. It blends camRoot between a spot driven by the ride's negated angular
 * velocity and an orbit around offset. It then aims 100 units ahead along the ride's forward with
 * the ride's up and adds roll, look angles and shake.
 */
using UnityEngine;

public class CamFlightTps : Cam {
    Ride ride;
    JInput input;
    public Vector3 offset;
    float angX;
    float angY;
    float t_look;

    public override void Init(Controllable _ctrl, JInput _input) {
        Debug.Log("??" + _ctrl.gameObject.name);
        base.Init(_ctrl, _input);
        // Throws InvalidCastException if the controllable is not a Ride.
        ride = (Ride)_ctrl;
        input = _input;
        camRoot.gameObject.SetActive(true);
    }
    public override void UpdateCam(bool _isOnOrbit, Vector2 _moveInput, Vector2 _lookInput, float _delT) {
        Vector3 _rideAngVel = ride.relAngVel;

        if (input.isLookEnable && input.isLookInputOn) {
            // Easing toward 1.1 or -0.1 lets t_look pass the 0..1 range that Vector3.Lerp clamps
            // to, so the blend fully reaches orbit or chase.
            t_look = Mathf.Lerp(t_look, 1.1f, _delT * 3);
            angX -= _lookInput.y * _delT * 300f;
            angY += _lookInput.x * _delT * 300f;
            angX = Mathf.Clamp(angX, -80, 30);
        }
        else {
            t_look = Mathf.Lerp(t_look, -0.1f, _delT * 3);
            angX = Mathf.Lerp(angX, 0, _delT * 3);
            angY = Mathf.Lerp(angY, 0, _delT * 3);
        }
        _rideAngVel *= -1;
        // For example, a relAngVel.y of 0.5 gives the chase spot x = -4.
        camRoot.localPosition = Vector3.Lerp(new Vector3(_rideAngVel.y * 8f, offset.y + (_rideAngVel.x * -3), offset.z), camRoot.localRotation * offset, t_look);
        camRoot.rotation = Quaternion.LookRotation(ride.tr.position + ride.tr.forward * 100f - camRoot.position, ride.tr.up) * Quaternion.Euler(0, 0, _rideAngVel.y * 10) * Quaternion.Euler(angX, angY, 0);
        UpdateShake(_delT);
    }
}
