/// <summary>
/// Option whose Apply(Pawn) only calls the empty base version.
/// </summary>
public class ThingStatDetailChange : Option {
  public override void Apply(Pawn _pawn) {
    base.Apply(_pawn);
  }
}
