/*
 * Pitches camRoot around offset by look input, 5 degrees per unit per call regardless of deltaT
 * and clamped to ±60. It aims at the pawn's offset point using the pawn's up.
 */
using UnityEngine;

public class CamHumanTps : Cam {
    public Pawn pawn;
    public Transform pawnTr;
    public Vector3 offset;
    public float angX;

    public override void UpdateCam(bool _isOnOrbit, Vector2 _moveInput, Vector2 _lookInput, float deltaT) {
        angX -= _lookInput.y * 5f;
        angX = Mathf.Clamp(angX, -60f, 60f);
        camRoot.localPosition = Vector3.Lerp(camRoot.localPosition, Quaternion.Euler(angX, 0, 0) * offset, deltaT * 10f);
        camRoot.rotation = Quaternion.LookRotation(pawnTr.position + pawnTr.up * offset.y + pawnTr.right * offset.x - camRoot.position, pawnTr.up);
    }
}
