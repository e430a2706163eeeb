/// <summary>
/// Serializable group of fire, cold, electric and poison resistance values.
/// </summary>
[System.Serializable]
public class Resistance {
  public float fire;
  public float cold;
  public float electric;
  public float poison;
}
