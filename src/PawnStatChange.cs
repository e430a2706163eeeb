/*
 * Applies a multiplier to matching stats; descriptions only log.
 */
using System.Collections.Generic;
using UnityEngine;

public class PawnStatChange : Option { 
  public Dictionary<StatType, float> weights;

  public override void Apply(List<StatS> _stats) {
    foreach (var weight in weights) {
      var statS = _stats.Find(x => x.t == weight.Key);
      if(statS != null) {
        // The increase is truncated to an int. For example, m = 10 with weight 0.15 adds 1, giving
        // 11; stats absent from the list are skipped.
        statS.m += (int)(statS.m * weight.Value);
      }
    }
  }

  public override void UpdateDescription(Pawn _pawn) {
    base.UpdateDescription(_pawn);
    Debug.Log("??");
  }
}
