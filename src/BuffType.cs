//버프 종류. 0은 없음
public enum BuffType {
    None,
    Hit,
    Stun,
    Slow
}
