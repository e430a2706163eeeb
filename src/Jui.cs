/*
 * Runs a single on-screen overlay that shows messages, toasts, a countdown, several popups, a
 * typed dialog, a number keypad, a progress circle and a level-up effect, with matching sounds
 * through one AudioSource. Other code reaches it through the static ins set in Awake. Most effects
 * animate with LeanTween tweens tied to a UI GameObject, and each method cancels that object's
 * tweens before starting new ones so older timers don't hide a fresh display. The dialog, keypad
 * and progress members are public IEnumerators, so callers must run them with StartCoroutine and
 * can yield on them. While a select popup is open, UiControl.ins local input is switched off, and
 * it is switched back on when a button is clicked or HideSelectPopup runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

public class Jui : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so the static Log and every caller that uses ins depend on Awake having run
	/// first.
	/// </summary>
	public static Jui ins;

	public Ui ui;
	public AClip aClip;

	public float sliderVal;
	[SerializeField] bool isConsoleAvailable;
	/// <summary>
	/// Sets the main message background alpha over the tween's 0..1 progress.
	/// </summary>
	[SerializeField] AnimationCurve curve_alpah;
	/// <summary>
	/// Sets the main message slide-in, read at twice the tween progress, so keys over 0..2 are
	/// reachable.
	/// </summary>
	[SerializeField] AnimationCurve curve_move;
	[HideInInspector] public bool isJuiActivated = false;
	[HideInInspector] public bool isShownMainMsg = false;

	[HideInInspector] public AudioSource aSource;

	/// <summary>
	/// Holds the running countdown, so a new ShowCountDown can stop it before starting another.
	/// </summary>
	Coroutine cor_cntDown;
	/// <summary>
	/// Holds the console lines, trimmed by Log so it keeps at most 11 entries.
	/// </summary>
	List<string> consoleMsgs = new List<string>();

	bool isShownToast = false;
	/// <summary>
	/// Holds the rows created in the shared select popup, so the next Show_selectPopup destroys
	/// them before building new ones.
	/// </summary>
	List<GameObject> selectLis = new List<GameObject>();
	bool isDialogClicked = false;
	bool isDialogIng = false;
	/// <summary>
	/// Holds the current single-line dialog coroutine, so Stop_dialog can stop it.
	/// </summary>
	Coroutine cor_dialog;
	/// <summary>
	/// Holds the cancel callback from ShowInputField, which HideInputField runs.
	/// </summary>
	System.Action actOnCancle;

	#region [Inistialize]
	/// <summary>
	/// Hides the panels that start off. p_selectBtn is a template that is cloned and each clone
	/// activated, so the template itself stays hidden.
	/// </summary>
	void Awake() {
		aSource = GetComponent<AudioSource> ();
		ins = this;
		ui.rt_select.gameObject.SetActive (false);
		ui.p_selectBtn.gameObject.SetActive (false);
		ui.root_mainMsg.gameObject.SetActive (false);
		ui.txt_subMsg.gameObject.SetActive (false);
		ui.txt_gameMsg.gameObject.SetActive (false);
	}
	#endregion

	/// <summary>
	/// have to call HideMainMsg(); later to hide
	/// </summary>
	#region [Main Msg]
	public void ShowMainMsg(string _msg) {
		isShownMainMsg = true;
		ui.root_mainMsg.gameObject.SetActive (true);
		ui.txt_mainMsg.text = _msg;

		aSource.PlayOneShot (aClip.notice);

		var img = ui.root_mainMsg.GetComponent<Image> ();
		Color c = img.color;

		Vector3 pos0 = ui.root_mainMsg.position;
		// Subtracting -300 moves the panel 300 units right. pos1 is that start point and pos0 is
		// where the panel already was, so it slides back in from the right.
		ui.root_mainMsg.position -= new Vector3 (-300, 0, 0);
		Vector3 pos1 = ui.root_mainMsg.position;

		LeanTween.value (gameObject, (float t) => {
			// t*2 runs the move curve over 0..2 while the alpha curve spans 0..1 during the same
			// one-second tween.
			ui.root_mainMsg.position = Vector3.Lerp (pos1, pos0, curve_move.Evaluate(t*2f));
			img.color = new Color(c.r, c.g, c.b, curve_alpah.Evaluate(t));
		}, 0, 1, 1);
	}
	public void HideMainMsg() {
		isShownMainMsg = false;
		ui.root_mainMsg.gameObject.SetActive (false);
	}
	public void UpdateMainMsg(string _msg) {
		if(ui.txt_mainMsg)
			ui.txt_mainMsg.text = _msg;
	}
	public void ShowSubMsg(string _msg) {
		ui.txt_subMsg.gameObject.SetActive (true);
		ui.txt_subMsg.text = _msg;
	}
	public void UpdateSubMsg(string _msg) {
		ui.txt_subMsg.text = _msg;
	}
	public void HideSubMsg() {
		ui.txt_subMsg.gameObject.SetActive (false);
	}
	public void ShowGameMsg(string msg, Color c) {
		GameObject go = ui.txt_gameMsg.gameObject;
		// Cancels the fade and delayed hide left by an earlier message, so they cannot hide or
		// fade the new one early.
		LeanTween.cancel (go);
		go.SetActive (true);
		ui.txt_gameMsg.color = c;
		ui.txt_gameMsg.text = msg;
		// Holds full alpha for 1.5 s, fades to 0 over 0.5 s, and the delayed call deactivates the
		// text at 2 s, just as the fade ends.
		LeanTween.value (go, (float t) => {
			ui.txt_gameMsg.color = new Color(c.r, c.g, c.b, t);
		}, 1, 0, 0.5f).setDelay (1.5f);
		LeanTween.delayedCall (go, 2, () => {
			go.SetActive(false);
		});
	}
	#endregion

	public static void Log(string msg) {
		if (!ins.isConsoleAvailable)
			return;

		// Removing the oldest line when more than 10 are stored, then adding, caps the list at 11.
		// The eleventh call leaves 11, and the twelfth removes one and adds one.
		if (ins.consoleMsgs.Count > 10)
			ins.consoleMsgs.RemoveAt (0);

		ins.consoleMsgs.Add (msg);
		string _msg = string.Empty;
		// Joins the lines with newlines and no trailing newline, so the console text always shows
		// the oldest line first.
		for (int i = 0; i < ins.consoleMsgs.Count; i++) {
			if (i == 0)
				_msg += ins.consoleMsgs [i];
			else
				_msg = _msg + "\n" + ins.consoleMsgs [i];
		}
		ins.ui.txt_console.text = _msg;
	}
		
	#region [CountDown]
	public void ShowCountDown(string _msg, float _delay, System.Action _onComplete) {
		// Stopping the earlier coroutine first means its onComplete never runs, and only the
		// latest countdown finishes.
		if (cor_cntDown != null)
			StopCoroutine (cor_cntDown);
		cor_cntDown = StartCoroutine (IEnum_showCountDown (_msg, _delay, _onComplete));
	}
	IEnumerator IEnum_showCountDown(string _msg, float _delay, System.Action _onComplete) {
		// Cancels any scale tween still running on the text from an earlier countdown.
		LeanTween.cancel (ui.txt_mainMsg.gameObject);
		ui.txt_mainMsg.text = _msg;
		ui.txt_mainMsg.gameObject.SetActive (true);
		yield return new WaitForSeconds (_delay);

		RectTransform txtTr = ui.txt_mainMsg.rectTransform;
		// Counts 3, 2, 1 and plays number[i-1], which reads number[2], [1] and [0], so
		// AClip.number needs at least three clips. The whole run takes _delay + 4 seconds.
		for(int i=3; i>0; i--) {
			ui.txt_mainMsg.text = i.ToString();
			txtTr.localScale = Vector3.one * 0.5f;
			LeanTween.scale (txtTr.gameObject, Vector3.one, 0.3f).setEase (LeanTweenType.easeOutQuint);
			aSource.PlayOneShot (aClip.number[i-1]);
			yield return new WaitForSeconds (1);
		}
		ui.txt_mainMsg.text = "Start";
		aSource.PlayOneShot (aClip.start);
		txtTr.localScale = Vector3.one * 0.5f;
		LeanTween.scale (txtTr.gameObject, Vector3.one * 1.3f, 0.3f).setEase (LeanTweenType.easeOutQuint);
		yield return new WaitForSeconds (1);
		ui.txt_mainMsg.gameObject.SetActive (false);
		if(_onComplete != null)
			_onComplete ();
	}
	#endregion

	#region [toast]
	public enum Type{ Notice, Error }
	public void ShowToast(Type _type, string _s, float _duration = 1.5f, bool _showScreen = true, bool _isOverride = true) {
		// With _isOverride false, a toast already on screen keeps its text and timer, and the new
		// call is dropped.
		if (!_isOverride && isShownToast)
			return;

		// Cancelling also drops the pending delayed hide, so _duration counts from this call and
		// not from an earlier toast.
		LeanTween.cancel (ui.cg_toast.gameObject);
		isShownToast = true;
		switch (_type) {
			case Type.Notice :
				aSource.PlayOneShot (aClip.notice);
				break;
			case Type.Error :
				aSource.PlayOneShot (aClip.error);
				break;
		}
			
		ui.img_screen.gameObject.SetActive (_showScreen);
		ui.cg_toast.gameObject.SetActive (true);
		ui.cg_toast.gameObject.GetComponentInChildren<Text> ().text = _s;
		var tr = ui.cg_toast.transform;
		// Resets position, rotation and scale each time so the elastic pop always starts from 0.6
		// scale at y -250.
		tr.localPosition = new Vector3 (0, -250, 0);
		tr.localRotation = Quaternion.identity;
		tr.localScale = Vector3.one * 0.6f;
		LeanTween.scale (ui.cg_toast.gameObject, Vector3.one, 0.5f).setEase (LeanTweenType.easeOutElastic);
		LeanTween.delayedCall (ui.cg_toast.gameObject, _duration, () => {
			ui.img_screen.gameObject.SetActive (false);
			ui.cg_toast.gameObject.SetActive (false);
			isShownToast = false;
		});
	}
	public void HideToast() {
		LeanTween.cancel (ui.cg_toast.gameObject);
		ui.img_screen.gameObject.SetActive (false);
		ui.cg_toast.gameObject.SetActive (false);
		isShownToast = false;
	}
	#endregion

	#region [prefab based Select Popup]
	/// <summary>
	/// 입력한 프리팹 만큼 팝업창 생성.
	/// </summary>
	/// <param name="prefabs">Prefabs.</param>
	/// <param name="_width">창크기</param>
	public void Show_selectPopup(List<GameObject> prefabs, float _width = 600) {
		// Input stays off after this overload. Only HideSelectPopup or the text overload's buttons
		// switch it back on.
		if(UiControl.ins)
			UiControl.ins.isUpdateLocalInput = false;

		foreach (GameObject selectGo in selectLis) {
			Destroy (selectGo);
		}
		selectLis.Clear ();

		ui.rt_select.gameObject.SetActive (true);

		// Expects children named popup, then sr/content, under rt_select. Only the width changes,
		// and the height stays as it is.
		RectTransform popup = ui.rt_select.Find ("popup").GetComponent<RectTransform> ();
		popup.sizeDelta = new UnityEngine.Vector2 (_width, popup.sizeDelta.y);
		Transform tr_content = popup.Find ("sr").Find ("content");

		for(int i=0; i<prefabs.Count; i++) {
			var _p = JMethod.AttachTo(prefabs[i], tr_content, Vector2.zero);
			selectLis.Add (_p.gameObject);
		}
	}
	#endregion

	#region [text based Select Popup]
	/// <summary>
	/// 버튼 메시지 배열의 길이 만큼 생성되며, 누르면 해당 인덱스의 액션이 실행됨
	/// 예시) List<string> msg = {yes, no, cancle};
	///	List<UnityEngine.Events.UnityAction> act = { ()=>{actYes}, ()=>{actNo}, ()=>{actCancle} };
	///		두 리스트 크기는 동일해야함
	/// </summary>
	/// <param name="_msgs">버튼 메시지 배열</param>
	/// <param name="_acts">버튼 누를 시, 해당 인덱스의 실행할 액션 리스트</param>
	/// <param name="_width">창크기</param>
	public GameObject Show_selectPopup(string _title, List<string> msgs, List<bool> isEnableds, List<UnityAction> acts, float _width = 600, bool isDuplicate = false) {
		if(UiControl.ins)
			UiControl.ins.isUpdateLocalInput = false;

		for (int i = 0; i < selectLis.Count; i++) {
			Destroy (selectLis [i].gameObject);
		}
		selectLis.Clear ();

		RectTransform popupRt = null;
		// A duplicate is a fresh clone beside rt_select, so it can stack over an open popup. Its
		// buttons are not added to selectLis and go away with the clone.
		if (isDuplicate) {
			popupRt = Instantiate (ui.rt_select);
			popupRt.SetParent (ui.rt_select.parent);
			popupRt.anchoredPosition = ui.rt_select.anchoredPosition;
		}
		else
			popupRt = ui.rt_select;

		popupRt.gameObject.SetActive (true);

		RectTransform popup = popupRt.Find ("popup").GetComponent<RectTransform> ();
		popup.Find ("txt_title").GetComponent<Text> ().text = _title;
		popup.sizeDelta = new UnityEngine.Vector2 (_width, popup.sizeDelta.y);
		Transform tr_content = popup.Find ("sr").Find ("content");

		// acts is read at the same index as msgs, so it must have at least as many entries. Each
		// row is a clone of the hidden p_selectBtn template.
		for (int i = 0; i < msgs.Count; i++) {
			GameObject _selectGo = Instantiate (ui.p_selectBtn);
			_selectGo.gameObject.SetActive (true);
			var _p = JMethod.AttachTo (_selectGo, tr_content, Vector2.zero);
			_p.Find ("txt_msg").GetComponent<Text> ().text = msgs[i];
			Button _button = _p.GetComponent<Button> ();
			// This listener is added before acts[i], so the popup closes and input returns first.
			// An action that opens a new shared popup therefore leaves it open.
			_button.onClick.AddListener (() => {
				if(isDuplicate)
					Destroy(popupRt.gameObject);
				else
					popupRt.gameObject.SetActive(false);

				if(UiControl.ins)
					UiControl.ins.isUpdateLocalInput = true;
			});
			_button.onClick.AddListener (acts [i]);
			if (!isDuplicate)
				selectLis.Add (_selectGo);
		}

		return popupRt.gameObject;
	}
	/// <summary>
	/// Only hides the shared rt_select. Clones made with isDuplicate are not affected.
	/// </summary>
	public void HideSelectPopup() {
		ui.rt_select.gameObject.SetActive (false);
		if(UiControl.ins)
			UiControl.ins.isUpdateLocalInput = true;
	}
	#endregion

	#region [Dialog]
	/// <summary>
	/// Types msg one character per step, then waits a reading period, hides the dialog, and after
	/// 0.5 s calls onComplete. A click after the first 0.3 s of either phase skips that phase.
	/// </summary>
	IEnumerator IEnum_showDialog(string msg, System.Action onComplete = null, float _typingSpeed = 10) {
		isDialogClicked = false;
		ui.cg_dialog.gameObject.SetActive (true);
		Text txt = ui.cg_dialog.transform.Find ("txt_msg").GetComponent<Text> ();
		string dialog = string.Empty;
		int i = 0;
		// Starting at 1 shows the first character on the first frame. After that, about
		// _typingSpeed characters appear per second, at most one per frame.
		float t = 1;
		float t_foDelay = 0.3f;
		// Example with 20 characters at speed 10: reading time max(2, 1.5) = 2 s, and the shown
		// countdown starts at 20/10 + 2 + 1 = 5.
		float t_toRead = Mathf.Max (msg.Length * 0.1f, 1.5f);
		float totalT = msg.Length / _typingSpeed + t_toRead + 1;

		while (i < msg.Length) {
			ui.txt_dialogLeftT.text = totalT.ToString ("0");

			t_foDelay -= Time.deltaTime;
			t += Time.deltaTime * _typingSpeed;

			totalT -= Time.deltaTime;

			if (t > 1) {
				t = 0;
				aSource.PlayOneShot (aClip.typeWriter);
				dialog += msg [i];
				txt.text = dialog;
				i++;
			}
			// t_foDelay ignores clicks for the first 0.3 s, so a click that opened or advanced the
			// dialog does not also skip it.
			if (isDialogClicked && t_foDelay < 0) {
				txt.text = msg;
				break;
			}
			yield return null;
		}
		// Clears the flag and restarts the 0.3 s guard, so skipping the typing needs a second
		// click to skip the reading time.
		isDialogClicked = false;
		t_foDelay = 0.3f;
		totalT = t_toRead;
		while(totalT > 0) {
			ui.txt_dialogLeftT.text = totalT.ToString ("0");

			totalT -= Time.deltaTime;
			t_foDelay -= Time.deltaTime;
			if (isDialogClicked && t_foDelay < 0)
				break;
			yield return null;
		}
		ui.cg_dialog.gameObject.SetActive (false);
		if (onComplete != null) {
			yield return new WaitForSeconds (0.5f);
			onComplete ();
		}
	}
	/// <summary>
	/// Plays each entry in turn. Each inner dialog's onComplete moves i forward, and the loop waits
	/// for that or for Stop_dialog. isJuiActivated stays true for the whole run.
	/// </summary>
	public IEnumerator IEnum_showDialog(List<JLang.LongData> dials, System.Action onComplete = null, float _typingSpeed = 10) {
		isJuiActivated = true;
		isDialogIng = true;

		int i = 0;
		// After Stop_dialog clears isDialogIng, the loop ends and onComplete still runs. An empty
		// list runs onComplete at once.
		while (i < dials.Count && isDialogIng) {
			JLang.LongData dial = dials [i];
			// n keeps this entry's index, so the wait ends once the callback has moved i past it.
			int n = i;
			System.Action _onComplete = () => {
				i++;
			};
			cor_dialog = StartCoroutine(ins.IEnum_showDialog (JLang.ToStr (dial), _onComplete, _typingSpeed));
			yield return new WaitUntil (() => i != n || !isDialogIng);	// Stop_dialog로 멈춘 코루틴은 끝나지 않는다
		}
		if (onComplete != null)
			onComplete ();

		isJuiActivated = false;
	}
	public void OnClick_dialog() {
		isDialogClicked = true;
	}
	/// <summary>
	/// Clearing isDialogIng lets the sequence coroutine leave its wait. Stopping cor_dialog means
	/// that entry's onComplete never runs.
	/// </summary>
	public void Stop_dialog() {
		isDialogIng = false;

		if (cor_dialog != null)
			StopCoroutine (cor_dialog);
		ui.cg_dialog.gameObject.SetActive (false);
	}
	#endregion

	#region [Keypad]
	/// <summary>
	/// Finishes when OK or cancel is pressed, so a caller can yield on it. The typed digits stay in
	/// txt_numberKeyPadNumber after OK and are cleared on cancel.
	/// </summary>
	public IEnumerator IEnum_showNumberKeyPad(UnityAction onOk, UnityAction onCancle) {
		bool isKeyInputFinished = false;
		ui.txt_numberKeyPadNumber.text = string.Empty;
		ui.cg_numberKeyPad.gameObject.SetActive (true);
		
		var btnOk = ui.cg_numberKeyPad.transform.Find ("pn_keys").Find ("btn_ok").GetComponent<Button> ();
		var btnCancle = ui.cg_numberKeyPad.transform.Find ("pn_keys").Find ("btn_cancle").GetComponent<Button> ();
		// Clears listeners from earlier calls so callbacks don't pile up on repeated use.
		btnOk.onClick.RemoveAllListeners ();
		btnCancle.onClick.RemoveAllListeners ();

		// Caller callbacks are added before the closing listeners, so they run while the panel is
		// still active and, on cancel, before the digits are cleared.
		if(onOk != null)
			btnOk.onClick.AddListener (onOk);
		if(onCancle != null)
			btnCancle.onClick.AddListener(onCancle);
		btnOk.onClick.AddListener (() => {
			isKeyInputFinished = true;
			ui.cg_numberKeyPad.gameObject.SetActive (false);
		});
		btnCancle.onClick.AddListener (() => {
			ui.txt_numberKeyPadNumber.text = string.Empty;
			isKeyInputFinished = true;
			ui.cg_numberKeyPad.gameObject.SetActive (false);
		});
		while (!isKeyInputFinished) {
			yield return null;
		}
	}
	public void OnClick_numberKeyPadNumber(string number) {
		// Appends only while fewer than 4 characters are shown.
		if (ui.txt_numberKeyPadNumber.text.Length < 4)
			ui.txt_numberKeyPadNumber.text += number;
	}
	#endregion

	#region [Progress Circle]
	/// <summary>
	/// Moves the slider from 0 to 1, or from 1 to 0 when isInverse, over time seconds, then hides
	/// the panel and calls onFinished. With time 0 neither loop runs and it finishes at once.
	/// </summary>
	public IEnumerator IEnum_showProgress(string msg, float time, bool isInverse, UnityAction onFinished) {
		ui.cg_progress.gameObject.SetActive (true);
		Text txt = ui.cg_progress.transform.Find ("Text_msg").GetComponent<Text> ();
		txt.text = msg;
		Slider slider = ui.cg_progress.GetComponentInChildren<Slider> ();
		if (isInverse) {
			float t = time;
			while (t > 0) {
				t -= Time.deltaTime;
				slider.value = (t / time);
				yield return null;
			}
		}
		else {
			float t = 0;
			while (t < time) {
				t += Time.deltaTime;
				slider.value = (t / time);
				yield return null;
			}
		}
		ui.cg_progress.gameObject.SetActive (false);
		if(onFinished != null)
			onFinished();
	}
	#endregion

	#region [Slider Popup]
	public void ShowPopupSlide(string msg, float maxVal, UnityAction _onOk, UnityAction _onCancle) {
		ui.cg_slidePopup.gameObject.SetActive (true);

		Slider slider = ui.cg_slidePopup.transform.Find ("Slider").GetComponent<Slider> ();
		slider.maxValue = maxVal;
		// Starts at the maximum. The chosen value reaches sliderVal through OnSliderValueChanged,
		// which callers can read in _onOk.
		slider.value = maxVal;

		Button ok = ui.cg_slidePopup.transform.Find ("Button_ok").GetComponent<Button> ();
		Button cancle = ui.cg_slidePopup.transform.Find ("Button_cancle").GetComponent<Button> ();
		ok.onClick.RemoveAllListeners ();
		cancle.onClick.RemoveAllListeners ();

		if (_onOk != null)
			ok.onClick.AddListener (_onOk);
		if (_onCancle != null)
			cancle.onClick.AddListener (_onCancle);

		// Added after the caller's callbacks, so those run before the popup hides.
		ok.onClick.AddListener (() => {
			ui.cg_slidePopup.gameObject.SetActive (false);
		});
		cancle.onClick.AddListener (() => {
			ui.cg_slidePopup.gameObject.SetActive (false);
		});

		Text txt = ui.cg_slidePopup.transform.Find ("Text_msg").GetComponent<Text> ();
		txt.text = msg;
	}
	public void OnSliderValueChanged(float val) {
		this.sliderVal = val;
		ui.txt_sliderPopupVal.text = val.ToString ("0");
	}
	#endregion

	#region [Yes No Popup]
	public void ShowPopupYesNo(string msg, UnityAction onYes, UnityAction onNo = null) {
		// Starts 1000 units above and slides to y 0 in 0.3 s. Estimated time keeps it moving when
		// Time.timeScale is 0.
		ui.cg_yesNoPopup.transform.localPosition = new Vector3 (0, 1000, 0);
		ui.cg_yesNoPopup.gameObject.SetActive (true);
		ui.img_screen.gameObject.SetActive (true);
		// Also cancels a pending deactivate from HidePopupYesNo, so reopening within its 1 s delay
		// does not close the new popup.
		LeanTween.cancel (ui.cg_yesNoPopup.gameObject);
		LeanTween.moveLocalY (ui.cg_yesNoPopup.gameObject, 0, 0.3f).setEase(LeanTweenType.easeOutQuint).setUseEstimatedTime(true);

		Text txt = ui.cg_yesNoPopup.transform.Find ("txt_msg").GetComponent<Text> ();
		Button yes = ui.cg_yesNoPopup.transform.Find ("btn_yes").GetComponent<Button> ();
		Button no = ui.cg_yesNoPopup.transform.Find ("btn_no").GetComponent<Button> ();
		yes.onClick.RemoveAllListeners ();
		no.onClick.RemoveAllListeners ();

		if (onYes != null)
			yes.onClick.AddListener (onYes);
		if (onNo != null)
			no.onClick.AddListener (onNo);

		// Runs after the caller's callback and hides the popup whichever button is pressed.
		yes.onClick.AddListener (() => {
			HidePopupYesNo();
		});
		no.onClick.AddListener (() => {
			HidePopupYesNo();
		});

		txt.text = msg;
	}
	public void HidePopupYesNo() {
		ui.img_screen.gameObject.SetActive (false);
		LeanTween.moveLocalY (ui.cg_yesNoPopup.gameObject, 1000, 0.3f).setEase (LeanTweenType.easeOutQuint).setUseEstimatedTime(true);
		// Deactivates after 1 s, once the 0.3 s slide-out has finished.
		LeanTween.delayedCall (ui.cg_yesNoPopup.gameObject, 1, () => {
			ui.cg_yesNoPopup.gameObject.SetActive (false);
		}).setUseEstimatedTime (true);
	}
	#endregion

	#region [Simple Popup Ok]
	public void Show_popupOk(string msg, UnityAction actOnOk = null) {
		ui.root_popupOk.gameObject.SetActive (true);
		ui.img_screen.gameObject.SetActive (true);
		LeanTween.cancel (ui.root_popupOk.gameObject);
		// Ping-pongs once from full size to 1.1 and back as a quick pulse.
		LeanTween.scale (ui.root_popupOk.gameObject, Vector3.one*1.1f, 0.07f).setEase (LeanTweenType.easeInOutCirc).setLoopPingPong(1).setUseEstimatedTime(true);

		Text txt = ui.root_popupOk.Find ("txt_msg").GetComponent<Text> ();
		Button btnOk = ui.root_popupOk.GetComponentInChildren<Button> ();
		btnOk.onClick.RemoveAllListeners ();

		// actOnOk runs before the popup and screen are hidden.
		btnOk.onClick.AddListener (() => {
			if(actOnOk != null)
				actOnOk();
			ui.root_popupOk.gameObject.SetActive (false);
			ui.img_screen.gameObject.SetActive (false);
		});

		txt.text = msg;
	}
	#endregion

	#region [Input Popup]
	public void ShowInputField(string title, InputField.ContentType _type, int _minChar, int _maxChar,
		System.Action<string> _actOnOk = null, System.Action _actOnCancle = null) {
		ui.root_popupInputField.gameObject.SetActive (true);
		LeanTween.cancel (ui.root_popupInputField.gameObject);
		LeanTween.scale (ui.root_popupInputField.gameObject, Vector3.one*1.1f, 0.07f).setEase (LeanTweenType.easeInOutCirc).setLoopPingPong(1).setUseEstimatedTime(true);

		Text txt = ui.root_popupInputField.Find ("txt_title").GetComponent<Text> ();
		InputField inputField = ui.root_popupInputField.Find ("InputField").GetComponent<InputField>();
		inputField.text = string.Empty;
		// _maxChar caps typing in the field. _minChar is checked only when OK is pressed.
		inputField.characterLimit = _maxChar;
		Button btnOk = ui.root_popupInputField.Find ("btn_ok").GetComponent<Button> ();
		txt.text = title;

		btnOk.onClick.RemoveAllListeners ();
		btnOk.onClick.AddListener (() => {
			// Too-short text shows an error toast and leaves the popup open.
			if(inputField.text.Length < _minChar)
				ins.ShowToast(Type.Error, JLang.Get(
					"Please type over "+_minChar+" characters.", 
					_minChar+"글자 이상 입력해주세요."));
			else {
				if(_actOnOk != null)
					_actOnOk(inputField.text);
				ui.root_popupInputField.gameObject.SetActive (false);
			}
		});
		// Stored because cancel goes through HideInputField rather than a listener added here.
		actOnCancle = _actOnCancle;
	}
	public void HideInputField() {
		ui.root_popupInputField.gameObject.SetActive (false);
		if (actOnCancle != null)
			actOnCancle ();
	}
	#endregion

	bool isShowingPickupPopup = false;
	public void ShowRewardPopup(Reward reward, Vector2 start, Vector2 end) {
		// Drops a call while the flag is set.
		if (isShowingPickupPopup)
			return;
		
		StartCoroutine (IEnum_showRewardPopups (reward, start, end));
	}
	/// <summary>
	/// Waits one frame, then activates cg_reward.
	/// </summary>
	public IEnumerator IEnum_showRewardPopups(Reward reward, Vector2 start, UnityEngine.Vector2 end) {
		yield return null;
		isShowingPickupPopup = true;
		ui.cg_reward.gameObject.SetActive (true);
		ui.cg_reward.gameObject.SetActive (true);
		isShowingPickupPopup = false;
	}

	/// <summary>
	/// Activates rt_levelUp, runs the JAniUi effects on it, and deactivates it in FadeOut's
	/// callback.
	/// </summary>
	public void ShowLevelUp() {
		ui.rt_levelUp.gameObject.SetActive (true);
		JAniUi.PopIn (ui.rt_levelUp, Vector2.zero, 0.3f, 2);
		JAniUi.FadeOut (ui.rt_levelUp, Vector2.zero, 1, 2, () => {
			ui.rt_levelUp.gameObject.SetActive(false);
		});
	}
	#region Inner Classes
	[System.Serializable]
	public class AClip {
		public AudioClip error;
		public AudioClip notice;
		public AudioClip typeWriter;
		public AudioClip[] number;
		public AudioClip ready;
		public AudioClip start;
	}
	[System.Serializable]
	public class Ui {
		public CanvasGroup cg_yesNoPopup;
		public CanvasGroup cg_slidePopup;
		public CanvasGroup cg_progress;
		public CanvasGroup cg_numberKeyPad;
		public CanvasGroup cg_dialog;
		public CanvasGroup cg_toast;
		public CanvasGroup cg_reward;

		public RectTransform rt_select;
		public RectTransform rt_levelUp;
		public Transform root_popupOk;
		public Transform root_popupInputField;
		public Transform root_mainMsg;

		public Text txt_sliderPopupVal;
		public Text txt_numberKeyPadNumber;
		public Text txt_mainMsg;
		public Text txt_subMsg;
		public Text txt_gameMsg;
		public Text txt_console;
		public Text txt_dialogLeftT;

		public GameObject p_selectBtn;
		public GameObject consoleGo;

		public Image img_screen;
	}
	#endregion
}
