/*
 * Keeps a scene-wide list of MasteryInfo records and lets any Mastery value find its record
 * through an extension method.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using TMPro;

[System.Serializable]
public class MasteryInfo {
  public Mastery mastery;

  public Sprite icon;
  public JLang.Data name;
  public JLang.Data description;
  public Dictionary<StatType, float> weight;
  public List<Option> options;
}

public static class MasteryStatic {
  /// <summary>
  /// Returns the first record whose mastery matches, or null when there is none; MasteryManager's
  /// Awake must have set ins first.
  /// </summary>
  public static MasteryInfo GetInfo(this Mastery _mastery) {
    var info = MasteryManager.ins.masteries.Find(x => x.mastery == _mastery);
    return info;
  }
}

public class MasteryManager : MonoBehaviour {
  public static MasteryManager ins;
  public UiMasteryLi p_li;
  public List<MasteryInfo> masteries;

  void Awake() {
    ins = this;
  }

  public void CheckAndShowMasteryPopup(Pawn _pawn) {
  }
}
