/*
 * Drives a platform's rigidbody from the shared network clock so clients agree: it spins about
 * local Z at angSpeed degrees per second and ping-pongs between its start and an end offset, and
 * it does nothing outside a network room.
 */
using UnityEngine;

public class PlatformMoving : MonoBehaviour {
	[SerializeField]
	private float angSpeed = 10f;
	[SerializeField]
	private float moveInterval = 5f;
	[SerializeField]
	private Vector3 relEndPos;
	[SerializeField]
	private AnimationCurve curve;
	[SerializeField]
	private Transform tr;
	[SerializeField]
	private Rigidbody rg;
	[HideInInspector]
	public float angY;
	
	private Vector3 startPos, endPos;
	private float t;
	private float moveIntervalR;
	
	void Start() {
		startPos = tr.position;
		// relEndPos is in the platform's starting frame, so it turns with the initial rotation.
		endPos = tr.position + tr.rotation * relEndPos;
		moveIntervalR = 1f / moveInterval;
	}
	
	void Update() {
		if (!PhotonNetwork.inRoom) return;

		if (angSpeed > 0f) {
			angY = GameManager.ins.photonT * angSpeed;
			rg.MoveRotation(Quaternion.Euler(-90, 0, angY));
			tr.rotation = Quaternion.Euler(-90, 0, angY);
		}
		
		if (moveInterval > 0f) {
			t = Mathf.PingPong(GameManager.ins.photonT, moveInterval) * moveIntervalR;
			rg.MovePosition(Vector3.Lerp(startPos, endPos, curve.Evaluate(t)));
		}
	}
}
