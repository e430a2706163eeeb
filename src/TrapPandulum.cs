/*
 * Swings the object about its local X axis between angFrom and angTo, timed by the shared network
 * clock plus tOffset.
 */
using UnityEngine;

public class TrapPandulum : MonoBehaviour {
	public float movingInterval = 3f;
	public float angFrom = -60f;
	public float angTo = 60f;
	public float tOffset;
	public AnimationCurve curve;
	
	private float t1;
	private Transform tr;
	private float movingIntervalR;

	void Awake() {
		tr = transform;
		movingIntervalR = 1f / movingInterval;
	}

	void Update() {
		// With interval 3, offset 0 and photonT 4, PingPong gives 2, so t1 is 0.667.
		t1 = Mathf.PingPong(GameManager.ins.photonT + tOffset, movingInterval) * movingIntervalR;
		
		float angX = Mathf.Lerp(angFrom, angTo, curve.Evaluate(t1));
		tr.localRotation = Quaternion.Euler(angX, 0f, 0f);
	}
}
