using System.Collections.Generic;

//아이템과 골드를 주고받을 수 있는 것 (UiPlayer, Transaction)
public interface ITransactable {
    List<SlotItemS> GetSiSs();
    string GetName();
    string GetGold();
    string GetMass();
    bool TryAddMass(float m);
}
