//먹을 수 있는 아이템 표시
public class Eatable : SlotItem
{
}
