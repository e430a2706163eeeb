//스탯 종류의 표시 정보
[System.Serializable]
public class StatRef {
    public JLang.Data title;
}
