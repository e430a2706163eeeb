/*
 * Moves a 2D rigidbody from the shared network clock so every client computes the same pose: along
 * a spline when a SplineUser sits on the object, otherwise back and forth between its start and an
 * offset point.
 */
using Dreamteck.Splines;
using UnityEngine;

public class Platform2D : MonoBehaviour {
	[SerializeField]
	private float interval = 3f;
	[SerializeField]
	private AnimationCurve curve;
	[SerializeField]
	private Vector3 endOffset;
	[SerializeField]
	private bool isInverse;
	
	private Transform tr;
	private Rigidbody2D rg2d;
	private Vector3 startPos, endPos;
	private float t;
	private float intervalR;

	private SplineUser slUser;
	void Awake() {
		tr = transform;
		rg2d = GetComponent<Rigidbody2D>();
		slUser = GetComponent<SplineUser>();
		startPos = tr.position;
		endPos = startPos + endOffset;
		intervalR = 1f / interval;
	}
	
	void FixedUpdate() {
		if (slUser) {
			if (isInverse) {
				// Inverse runs the spline backward: with interval 3 and photonT 7 the forward t is
				// 0.333, and this gives 0.667.
				t = 1f - (GameManager.ins.photonT * intervalR) % 1f;
			}
			else {
				t = (GameManager.ins.photonT * intervalR) % 1f;
			}
			
			rg2d.MovePosition(slUser.EvaluatePosition(t));
		}
		else {
			t = Mathf.PingPong(GameManager.ins.photonT, interval) * intervalR;
			rg2d.MovePosition(Vector3.Lerp(startPos, endPos, curve.Evaluate(t)));	
		}
	}
}
