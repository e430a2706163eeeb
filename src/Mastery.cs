//숙련 종류
public enum Mastery {
    None
}
