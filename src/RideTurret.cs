/*
 * Aims a turret ride: move input turns the yaw and pitch roots at 100 degrees per second per unit
 * of input, and Start initializes the first button item.
 */
using UnityEngine;

public class RideTurret : Ride {
    public Transform yAxisRoot, xAxisRoot;
    float angX, angY;

    void Start() {
        btnThings[0].InitInstance(this, btnThings[0].s);
    }
    public override void ApplyInput(Vector2 _move, Vector2 _look, float _deltaT) {
        angX -= _move.y * 100 * _deltaT;
        angY += _move.x * 100 * _deltaT;
        yAxisRoot.localRotation = Quaternion.Euler(-90, angY, 0);
        xAxisRoot.localRotation = Quaternion.Euler(angX, 0, 0);
    }
}
