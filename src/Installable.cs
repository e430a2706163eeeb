using UnityEngine;

//설치할 수 있는 아이템. 놓을 때까지(Fire, PawnHuman.ToggleBtnSlotItem) 폰 앞에 들고 있고, 놓으면 가방에서 빠진다.
public class Installable : SlotItem
{
    public bool isHeld;

    public void Hold()
    {
        isHeld = true;
        tr.SetParent(s.owner.tr);
    }

    public override SlotItem Use(Controllable _ctrl, bool _isOn, Actor _to = null, int _idx = 0)
    {
        if (isHeld && _isOn)
        {
            isHeld = false;
            tr.SetParent(null);
            _ctrl.TryRemoveSiFromSlotByUiPlayer(s);
            if (_ctrl.GetSiSs().Remove(s))
                _ctrl.TryAddMass(-s.GetMass());
        }
        return this;
    }
}
