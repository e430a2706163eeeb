//쌓을 수 있는 탄약 (type = Thing.Type.Ammo)
public class Ammo : Thing
{
}
