/// <summary>
/// Serializable pair of float bounds, set through the constructor.
/// </summary>
[System.Serializable]
public class MinMax
{
    public float min, max;

    public MinMax(float _min, float _max)
    {
        min = _min;
        max = _max;
    }
}
