//TitleManagerSimple이 using static으로 가져오지만 쓰는 멤버는 없다.
public static class HudActorStatus {
}
