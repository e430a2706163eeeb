//스탯 레시피
[System.Serializable]
public class StatR {
    public StatType t;
    public float i;     //기본값
    public float f;     //레벨당 계수
}
