/*
 * Serializable reward bundle holding gold, experience, formula strings, item, reputation and
 * relation lists.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;

[System.Serializable]
public class Reward {
  public float gold;
  public float exp;
  public string equation_gold;
  public string equation_exp;
  public List<ThingInfo> thingInfos;
  public List<Reputation> reputations;
  public List<Relation> relations;

  public bool SendTo(Pawn _reciever) {
    return true;
  }

  public bool HasElement() {
    return true;
  }
}
