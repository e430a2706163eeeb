/*
 * Runs a shrinking safe zone through a singleton. ToggleOn activates it with a start and an end
 * time. Update shrinks the radius once per second from the shared network clock and periodically
 * damages locally owned controllables outside it. ToggleOff restores the full-size, hidden state
 * by rerunning Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class SaftyZone : MonoBehaviour {
	public static SaftyZone ins;

	[SerializeField]
	private UiCompass uiCompass;
	[SerializeField]
	private float minRadius = 10f;
	[SerializeField]
	private float maxRadius = 100f;
	[HideInInspector]
	public float radius;
	[SerializeField]
	private float dmgInterval = 5f;
	[SerializeField]
	private float dmg = 15f;
	private DmgInfo d = new DmgInfo();
	[HideInInspector]
	public Transform tr;
	[HideInInspector]
	public bool isOn;
	List<Controllable> exposedCtrls;

	float radius_;
	float t, t0;
	float startTime;
	float changeDurationR;
	float scaleZ;
	void Awake() {
		ins = this;
		
		tr = transform;
		radius = maxRadius;
		radius_ = radius;
		scaleZ = tr.localScale.z;
		tr.localScale = new Vector3(radius * 2.05f, radius * 2.05f, scaleZ);
		
		d.dmg = dmg;
		d.offensePoint = 9999999f;
		d.dmgType = DmgType.SaftyZone;

		
		gameObject.SetActive(false);
		enabled = false;
	}
	
	public void ToggleOn(float _startTime, float _endTime) {
		gameObject.SetActive(true);
		
		uiCompass.Toggle(true);
		isOn = true;
		
		enabled = true;
		
		startTime = _startTime;
		changeDurationR = 1f / (_endTime - startTime);
		
		exposedCtrls = GameManager.ins.GetExposedCtrls();
	}
	
	public void ToggleOff() {
		uiCompass.Toggle(false);
		isOn = false;
		Awake();
	}
	
	void Update() {
		t0 += Time.deltaTime;
		if (t0 > 1f) {
			t0 = 0f;
			
			// Mathf.Lerp clamps, so the radius holds at maxRadius before startTime and at
			// minRadius after the end time; with 100 to 10 over 0 to 100 seconds, photonT 50 gives
			// 55.
			radius_ = Mathf.Lerp(maxRadius, minRadius, (GameManager.ins.photonT - startTime) * changeDurationR);
			radius = Mathf.Round(radius_);
			tr.localScale = new Vector3(radius * 2.05f, radius * 2.05f, scaleZ);
		}
		
		t += Time.deltaTime;
		if (t > dmgInterval) {
			t = 0f;
			
			for (int i = 0; i < exposedCtrls.Count; i++) {
				Controllable ctrl = exposedCtrls[i];
				
				Vector3 targetP = new Vector3(tr.position.x, ctrl.tr.position.y, tr.position.z);
				Vector3 rel = targetP - ctrl.tr.position;
				float mag = rel.magnitude;
				// Only controllables whose view is owned here are hit, so each client damages just
				// its own; the distance ignores height.
				if (mag > radius && ctrl.pView.isMine) {
					ctrl.OnHit(d);
				}
			}
		}
	}
	
	public bool IsInSaftyZone(Transform _tr) {
		Vector3 rel = _tr.position - tr.position;
		rel = new Vector3(rel.x, 0f, rel.z);
		float mag = rel.magnitude;
		// The 10-unit slack counts a point slightly outside the radius as inside: with radius 50,
		// a horizontal distance of 58 gives 48, so the result is true.
		if (mag - 10f <= radius) {
			return true;
		}
		return false;
	}
}
