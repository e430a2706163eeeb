//진영. ToString()이 태그로 쓰이므로 A, R, H 태그가 있어야 한다. 0(A)은 "모두 아군".
public enum Faction {
    A,
    R,
    H,
    None
}
