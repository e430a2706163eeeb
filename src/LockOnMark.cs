/*
 * Drives a lock-on reticle. Ten times a second it picks the enemy mark with the smallest
 * line-of-sight angle under 15 and starts tracking it. Progress then rises 3% per scan while that
 * angle stays under 15, and the target is dropped as soon as it doesn't. LateUpdate beeps faster
 * as progress grows, blinks the triangle, and at 100% switches to LockedOn. The reticle is drawn
 * on the camera-to-target line.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class LockOnMark : MonoBehaviour
{
	//정적 운용
	public static List<UiMark> uiMark_enemies = new List<UiMark>();

	//동적 운용
	[SerializeField] AudioClip ac_progress;
	[SerializeField] AudioClip ac_lockedOn;
	[SerializeField] Transform root_lockOnMark;
	[SerializeField] Text txt_lockOnInfo;

	public enum State
	{
		Deactivated,
		Activated,
		LockedOn,
	}	public State state = State.Deactivated;

	UiMark trackingUiMark = null;

	/// <summary>
	/// Static; assigned only when the 0.4 s lock-on delay completes.
	/// </summary>
	public static Actor lockedOnActor = null; 

	float _progress = 0f; public float progress {get{return _progress;} set{_progress = value;}}

	AudioSource aSource;
	float t = 0f;
	float t2 = 0f;

	JLine_circle line_circle;
	JLine_triangle line_lockOn;

	public Canvas canvas;
	public Transform ctrl;
	public Transform camTr;
	public JLine jline;
	
	void Awake()
	{
		aSource = GetComponent<AudioSource>();
	}
	
	// Use this for initialization
	void Start () 
	{
		line_circle = new JLine_circle(0.1f, new Color(0f,1f,0f,0.3f), root_lockOnMark, 24, 1f);
		line_lockOn = new JLine_triangle(0.15f, Color.red, root_lockOnMark, 1f);
	}

	public void Activate(UiMark _uiMark)
	{
		state = State.Activated;

		trackingUiMark = _uiMark;
		progress = 0f;
		t = 0f;

		line_circle.SetWidth(0.1f);
		line_lockOn.SetWidth(0.15f);
		line_circle.SetColor(new Color(1f,0f,0f,1f));

		// Stays hidden until the next LateUpdate calls DrawLockOnMark.
		root_lockOnMark.gameObject.SetActive(false);
	}

	public void Deactivate()
	{
		LeanTween.cancel(gameObject);

		state = State.Deactivated;

		line_circle.SetWidth(0.1f);
		line_lockOn.SetWidth(0.15f);
		line_circle.SetColor(new Color(0f,1f,0f,0.3f));

		root_lockOnMark.gameObject.SetActive(false);
	}

	public void LockedOn()
	{
		state = State.LockedOn;
		// If Deactivate runs within the 0.4 s, its LeanTween.cancel drops this call.
		LeanTween.delayedCall(gameObject,0.4f,()=>
			{
				txt_lockOnInfo.text = "Locked On";
				line_circle.SetWidth(0.15f);
				line_lockOn.SetWidth(0.35f);
				aSource.PlayOneShot(ac_lockedOn);
				lockedOnActor = trackingUiMark.uiMarkCtrl.actor;
			});
	}

	// Update is called once per frame
	void LateUpdate () 
	{
		t2 += Time.deltaTime;
		// Target search runs about ten times a second rather than every frame.
		if(t2 > 0.1f)
		{
			t2 = 0f;
			UpdateFindTarget(0.1f);
		}

		switch(state)
		{
		case State.Deactivated:
			break;
		case State.Activated:
			if(trackingUiMark.targetTr == null)
			{
				Deactivate();
				return;
			}
			// Beep rate scales with progress: t gains 1 per second at 0%, 4 at 50% and 7 at 100%.
			t += Mathf.Lerp(1f,7f,progress) * Time.deltaTime;
			if(t > 1f)
			{
				t = 0f;
				// Clears the previous blink's pending calls so blinks don't overlap.
				LeanTween.cancel(gameObject);
				aSource.PlayOneShot(ac_progress);
				// Lerp clamps, so the off delay is 0.105 s at 0% and 0 from 70% up; the triangle
				// reappears 0.1 s after it turns off.
				LeanTween.delayedCall(gameObject, Mathf.Lerp(0.15f,0.0f,progress + 0.3f),
													()=>{line_lockOn.lr.enabled = false;});
				LeanTween.delayedCall(gameObject, Mathf.Lerp(0.15f,0.0f,progress + 0.3f) + 0.1f,
													()=>{line_lockOn.lr.enabled = true;});
				if(progress >= 1f)
				{
					LockedOn();
				}
			}
			DrawLockOnMark();
			break;
		case State.LockedOn:
			if(trackingUiMark.targetTr == null)
			{
				Deactivate();
				return;
			}
			DrawLockOnMark();
			break;
		}
	}

	void UpdateFindTarget(float deltaT)
	{
		if(state == State.Deactivated)
		{
			UiMark uiMark_losMin = null;
			for(int i = 0; i < uiMark_enemies.Count; i++)
			{
				// Strict comparison keeps the earlier mark on ties.
				if(uiMark_enemies[i].losAng < 15f && (uiMark_losMin == null || uiMark_enemies[i].losAng < uiMark_losMin.losAng))
				{
					uiMark_losMin = uiMark_enemies[i];
				}
			}
			if(uiMark_losMin)
			{
				Activate(uiMark_losMin);
			}
		}
		else
		{
			// In LockedOn, leaving the 15 cone still deactivates, but progress only rises while
			// Activated.
			if(trackingUiMark.losAng < 15f)
			{
				if(state == State.Activated)
				{
					// At 3% per scan, reaching 100% takes 34 scans, about 3.4 s.
					progress += 3.0f/100f;
					progress = Mathf.Min(progress, 1f);
					txt_lockOnInfo.text = (progress * 100f).ToString("0") + "%";
				}
			}
			else
			{
				Deactivate();
			}
		}
	}
	
	private void DrawLockOnMark()
	{
		root_lockOnMark.gameObject.SetActive(true);
		root_lockOnMark.position = GetCanvasPos(trackingUiMark.targetTr.position);
	}
	Vector3 GetCanvasPos(Vector3 pos)
	{
		// Fixed 35 units from the camera, whatever the target's distance.
		return camTr.position + (pos-camTr.position).normalized * 35f;
	}
}
