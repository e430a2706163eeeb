//폰이나 아이템의 살아있는 스탯 하나 (현재값 / 최대값)
[System.Serializable]
public class StatS {
    public StatType t;
    public StatR r;
    public int l = 1;   //레벨
    public float m;     //최대값
    public float c;     //현재값
}
