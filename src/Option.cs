/*
 * Base for modifiers with empty virtual hooks; subclasses override the Apply overload they use.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class Option {
  [HideInInspector]
  public string description;

  public virtual void Apply(List<StatS> _stats) { }
  public virtual void Apply(Pawn _pawn) { }

  public virtual void UpdateDescription(Pawn _pawn) {

  }
}
