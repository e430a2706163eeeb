/*
 * Shows every PawnSimple2D from Resources as a five-column grid under pawnsRoot and lets the
 * player inspect, select or buy one. Toggle(true) builds the grid, with owned state stored per
 * instance in pawnInss, and preselects the user's first pawn. Toggle(false) destroys the grid.
 * Update turns drags on the left part of the screen into vertical scrolling and turns short taps
 * into a physics hit test that fills the detail panel. Selecting moves the chosen pawn to the
 * front of the user's list and spawns it. Buying asks for confirmation, then deducts gold, stores
 * a copy of the pawn data and saves.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Photon;
using Sirenix.OdinInspector;
using System.Linq;

public class PawnSelector_2d : MonoBehaviour {
  [SerializeField]
  private bool canSelectAllPawns;
  [System.Serializable]
  public class R {
    public Text txt_name;
    public Text txt_descritpon;
    public Text txt_info0;
    public Text txt_info1;
    public Text txt_price;
    public ScrollRect sc_info1;
    public Transform tr_selectMark;
    public Transform pawnsRoot;
    public Button btn_select;
    public Button btn_buy;
    public GameObject go_comingSoon;
  }
  [SerializeField]
  private R r;
  /// <summary>
  /// Maps each grid instance to whether the user owns it; UpdatePawnDetailUi reads this to choose
  /// between the select and buy buttons.
  /// </summary>
  Dictionary<PawnSimple2D, bool> pawnInss = new Dictionary<PawnSimple2D, bool>();
  List<PawnSimple2D> pawns;
  Transform camTr;
  PawnSimple2D selectedPawn;
  /// <summary>
  /// The x and y fields are the lowest and highest local y that pawnsRoot may scroll to;
  /// CreatePawnList sets them.
  /// </summary>
  private Vector2 pawnsRootPosYLimit;

  private void Awake() {
    // Only presses left of 54% of the screen width drive scrolling and tapping.
    scrollPosX = Screen.width * 0.54f;
  } 

  float clickedTime;
  Vector3 mouseClickPos;
  Vector3 pos;
  private bool isOnScroll;
  private float scrollPosX;


  void Update() {
    // Pointer input over UI elements is ignored so buttons do not also scroll or pick pawns.
    if(EventSystem.current.IsPointerOverGameObject()) {
      return;
    }

    if(Input.GetMouseButtonDown(0)) {
      clickedTime = Time.time;
      mouseClickPos = Input.mousePosition;
      pos = r.pawnsRoot.localPosition;
      isOnScroll = mouseClickPos.x < scrollPosX;
    }

    if(Input.GetMouseButton(0) && isOnScroll) {
      // Scrolling moves pawnsRoot 0.02 units per pixel of vertical drag from where the press
      // began. For example, a 100-pixel upward drag moves it up 2 units, within the y limits.
      var _yOffset = (Input.mousePosition.y - mouseClickPos.y) * 0.02f;
      r.pawnsRoot.localPosition = new Vector3(pos.x, Mathf.Clamp(pos.y + _yOffset, pawnsRootPosYLimit.x, pawnsRootPosYLimit.y), pos.z);
    }

    // A release within 0.2 seconds of the press counts as a tap. A circle of radius 0.5 is cast at
    // the tap point against layer 12 only.
    if(Input.GetMouseButtonUp(0) && Time.time - clickedTime < 0.2f && isOnScroll) {
      var hit = Physics2D.CircleCast(Camera.main.ScreenToWorldPoint(Input.mousePosition), 0.5f, Vector2.zero, 1000f, 1 << 12);
      if (hit.collider != null) {
        var pawn = hit.collider.GetComponent<PawnSimple2D>();
        UpdatePawnDetailUi(pawn);
      }
    }
  }

  public void Toggle(bool _isOn) {
    gameObject.SetActive(_isOn);
    if (_isOn) {
      ChatManager.ins.gameObject.SetActive(false);
      CreatePawnList();
      PawnSimple2D initSelectedPawn = null;
      // The user's first pawn entry marks the last choice, since OnClick_select moves the chosen
      // pawn to index 0.
      var _selectedPawnPath = User.ins.s.pawnSs[0].path;
      foreach (var item in pawnInss) {
        if(item.Key.s.path == _selectedPawnPath) {
          initSelectedPawn = item.Key;
          break;
        }
      }
      // The initial detail update runs 0.05 seconds after the grid is built rather than in the
      // same call.
      LeanTween.delayedCall(0.05f, () => {
        UpdatePawnDetailUi(initSelectedPawn);
      });
    } else {
      ChatManager.ins.gameObject.SetActive(true);
      // Every instance is destroyed and the map cleared, so the next Toggle(true) rebuilds the
      // grid from Resources.
      foreach (var item in pawnInss) {
        Destroy(item.Key.gameObject);
      }
      pawnInss.Clear();
    }
  }

  void CreatePawnList() {
    Vector2 pawnsRootUiPos = new Vector2(-8.5f, 2f);
    Vector2 offset = new Vector2(2f, 2f);
    pawns = Resources.LoadAll<PawnSimple2D>(string.Empty).ToList();
    // Pawns are placed in ascending idx order, so grid position follows idx.
    pawns = pawns.OrderBy(x => x.idx).ToList();
    for (int i = 0; i < pawns.Count; i++) {
      var _pawnIns = Instantiate(pawns[i]);

      int _groupIdx = i / 5;
      int _idx = i % 5;
      _pawnIns.transform.SetParent(r.pawnsRoot);
      // The grid starts at local (-8.5, 2) with 2-unit spacing and five pawns per row. For
      // example, i = 7 gives row 1, column 2, which is (-4.5, 0).
      _pawnIns.transform.localPosition = new Vector3(pawnsRootUiPos.x + (_idx * offset.x), pawnsRootUiPos.y - (_groupIdx * offset.y));
      _pawnIns.transform.localScale = Vector3.one * 2f;
      var isOwnedPawn = User.ins.s.pawnSs.Exists(x => x.path == _pawnIns.s.path);
      if (isOwnedPawn) {
      } else {
        // Unowned pawns are darkened: black when they have fewer than three statRs (or none), dark
        // grey otherwise.
        if(_pawnIns.statRs == null || _pawnIns.statRs.Count < 3) {
          _pawnIns.SetColor(Color.black);
        } else {
          _pawnIns.SetColor(new Color(0.2f, 0.2f, 0.2f));
        }
      }

      pawnInss.Add(_pawnIns, isOwnedPawn);
    }
    // The scroll range grows 0.75 units per full row. For example, 12 pawns give 12 / 5 = 2 and a
    // maximum of 1.5.
    pawnsRootPosYLimit = new Vector2(0f, (pawns.Count / 5) * 0.75f);
  }

  bool IsUserHasPawn(string _pawnPath) {
    return false;
  }

  void UpdatePawnDetailUi(PawnSimple2D _pawn) {
    if (_pawn == null) { return; }
    r.tr_selectMark.position = _pawn.tr.position + Vector3.up * 0.9f;
    // A pawn without stat data is shown as "???" with the coming-soon panel, and neither select
    // nor buy is offered.
    bool isMysteryPawn = _pawn == null || _pawn.s.statSs == null;
    if (isMysteryPawn) {
      r.txt_name.text = "???";
      r.go_comingSoon.SetActive(true);
      r.btn_select.gameObject.SetActive(false);
      r.btn_buy.gameObject.SetActive(false);
      return;
    }

    r.go_comingSoon.SetActive(false);
    selectedPawn = _pawn;
    r.txt_name.text = JLang.ToStr(_pawn.fullName);
    r.txt_descritpon.text = JLang.ToStr(_pawn.description);
    
    // Stat 표시
    var txt = string.Empty;
    for (int i = 0; i < _pawn.s.statSs.Count; i++) {
      var sr = _pawn.s.statSs[i];
      if(i == 0) {
        txt += StatStatic.GetStatString(sr);
      } else {
        txt += "\n" + StatStatic.GetStatString(sr);
      }
    }
    r.txt_info0.text = txt;

    // Skill 표시
    if(_pawn.skills != null) {
      txt = string.Empty;
      for (int i = 0; i < _pawn.skills.Count; i++) {
        if(i != 0) { txt += "\n"; }
        var skill = _pawn.skills[i];
        // Skills are written as rich text: a gold title, an optional lighter description, then one
        // grey line per stat. The extra newline at the end of a skill plus the leading one for the
        // next skill leave a blank line between skills.
        txt += "<size=20><color=#FFC400>" + JLang.ToStr(skill.title) + "</color></size>";
        var _description = JLang.ToStr(skill.description);
        if (_description != null && _description != string.Empty) {
          txt += "\n<size=15><color=#FFEBC3>" + _description + "</color></size>";
        }
        
        for (int j = 0; j < skill.statRs.Count; j++) {
          var sr = skill.statRs[j];
          var statRef = StatStatic.GetRef(sr.t);
          txt += "\n<size=16><color=#B8B8B8>" + " - " + JLang.ToStr(statRef.title) + " : " + sr.i.ToString() + "</color></size>";
        }
        if(i != _pawn.skills.Count -1) { txt += "\n"; }
      }
      r.txt_info1.text = txt;
    } else {
      r.txt_info1.text = string.Empty;
    }
    // Resets the skill list scroll to the top after a short delay, following the text change.
    LeanTween.delayedCall(0.05f, () => {
      r.sc_info1.verticalNormalizedPosition = 1f;
    });

    if (pawnInss[_pawn]) {
      r.btn_select.gameObject.SetActive(true);
      r.btn_buy.gameObject.SetActive(false);
    } else {
      r.btn_select.gameObject.SetActive(false);
      r.btn_buy.gameObject.SetActive(true);
      // The price label reads the Price stat's c value from statSs, while OnClick_buy charges the
      // i value from statRs.
      r.txt_price.text = JLang.Get("Buy", "구입") + " (" + StatStatic.Get(_pawn.s.statSs, StatType.Price).c + "G)";
    }
  }

  public void OnClick_select() {
    // 선택한 폰을 전체 폰 중 최상위로 가져옴
    var pawnS = User.ins.s.pawnSs.Find(x => x.path == selectedPawn.s.path);
    // Removing and reinserting at 0 makes this the preselected pawn the next time Toggle(true)
    // runs.
    User.ins.s.pawnSs.Remove(pawnS);
    User.ins.s.pawnSs.Insert(0, pawnS);

    Toggle(false);

    var mode = Stage.ins.mode;
    // Deathmatch always spawns in faction H; other modes ask GameManager for a team faction.
    if (mode == Stage.Mode.DeathMatch) {
      GameManager.ins.SpawnLocalCtrl(Faction.H);
    } else {
      Faction faction = GameManager.ins.GetTeamFactionToSpawn();
      GameManager.ins.SpawnLocalCtrl(faction);
    }
  }

  public void OnClick_buy() {
    var _price = selectedPawn.statRs.Find(x => x.t == StatType.Price).i;
    TryTransaction(_price);
  }

  /// <summary>
  /// Returns true as soon as the confirmation popup is shown, whether or not the user later
  /// confirms. Gold changes only in the Yes callback. A price equal to the current gold is allowed.
  /// </summary>
  public bool TryTransaction(float _price) {
    if (_price <= User.ins.csd.gold) {
      var enQuestion = "It will cost " + _price.ToString("N0") + "G. Do you want to buy?";
      var koQuestion = _price.ToString("N0") + "G가 소모됩니다. 계속 진행하시겠습니까?";
      Jui.ins.ShowPopupYesNo(
        JLang.Get(enQuestion, koQuestion),
        () => {
          User.ins.csd.gold -= _price;
          User.ins.s.pawnSs.Add(selectedPawn.s.Duplicate());
          User.ins.SaveAllAndSync();
          // Marks the instance as owned and restores its colour, so the panel refresh below
          // switches to the select button.
          pawnInss[selectedPawn] = true;
          selectedPawn.SetColor(Color.white);
          UpdatePawnDetailUi(selectedPawn);
          UiGold.ins.UpdateUI(User.ins.csd.gold);
        }, () => {
          print("구매취소");
        });
      return true;
    }
    Jui.ins.ShowToast(Jui.Type.Error, JLang.Get("Not enough gold.", "소지금이 부족합니다."), 1.5f);
    return false;
  }
}
