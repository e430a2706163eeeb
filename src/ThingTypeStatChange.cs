/// <summary>
/// Option whose Apply(Pawn) only calls the empty base version.
/// </summary>
public class ThingTypeStatChange : Option {
  public override void Apply(Pawn _pawn) {
    base.Apply(_pawn);
  }
}
