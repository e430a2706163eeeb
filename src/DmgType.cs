//피해 종류
public enum DmgType {
    Normal,
    SaftyZone
}
