/*
 * Car third-person camera whose UpdateCam is empty, so updating it changes neither camRoot nor
 * shake.
 */
using UnityEngine;

public class CamCarTps : Cam {
    public Ride ride;
    public Transform pawnTr;
    public Rigidbody pawnRg;
    public Vector3 offset;
    public JInput input;
    float angX;
    float angY;

    public override void UpdateCam(bool _isOnOrbit, Vector2 _moveInput, Vector2 _lookInput, float _deltaT) {
    }
}
