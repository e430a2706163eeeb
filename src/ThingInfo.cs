//아이템 + 레벨 + 수량 (퀘스트 보상, 컨테이너 채우기)
[System.Serializable]
public class ThingInfo {
    public Thing thing;
    public int lv = 1;
    public int quantity = 1;
    public int quantityDivide = 1;
}
