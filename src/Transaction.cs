/*
 * Moves a quantity of one item between two ITransactable holders and reports the outcome in a
 * TransactionInfo. The receiver must accept the added mass first. Then the quantity either stacks
 * onto a matching entry, or the whole entry moves, or a duplicate carrying the requested quantity
 * is split off. Each local Controllable involved is notified through QuestManager.
 */
using System.Collections.Generic;

public class TransactionInfo
{
    public SlotItemS siSToBeRemained;
    public SlotItemS siSToBeMoved;
    public SlotItemS siSToBeStacked;

    public bool isExceedMassCapa;
    public bool isTransactAll;
}

public static class Transaction
{
    public static TransactionInfo Transact(ITransactable _from, ITransactable _to,
        SlotItemS _siSOfFrom, int _qunatity)
    {
        TransactionInfo info = new TransactionInfo();

        // When source and target are the same, nothing happens and an empty info is returned.
        if (_to == _from)
        {
            info.isExceedMassCapa = false;
            return info;
        }

        // Mass is the per-unit current value times the quantity, for example 2 × 5 = 10. If the
        // receiver refuses it, nothing moves and isExceedMassCapa is set.
        float itemMass = StatStatic.Get(_siSOfFrom.stats, StatType.Mass).c * _qunatity;

        if (_to.TryAddMass(itemMass))
        {
            info.isExceedMassCapa = false;
            _from.TryAddMass(-itemMass);
        }
        else
        {
            info.isExceedMassCapa = true;
            return info;
        }

        List<SlotItemS> sisSOfFrom = _from.GetSiSs();
        SlotItemS siSOfFrom = _siSOfFrom;

        // A stack of 5 with a request of 3 is a partial move; a request of 5 or more moves the
        // whole entry.
        if (siSOfFrom.GetQuantity() > _qunatity)
            info.isTransactAll = false;
        else
            info.isTransactAll = true;

        if (((Thing)_siSOfFrom.p).canStack)
        {
            // A matching entry has the same path and level as the source.
            info.siSToBeStacked = _to.GetSiSs().Find(x => x.path == _siSOfFrom.path && x.lv == _siSOfFrom.lv);
        }

        if (info.siSToBeStacked != null)
        {
            if (info.isTransactAll)
            {
                sisSOfFrom.Remove(siSOfFrom);
            }
            else
            {
                siSOfFrom.AddQuantity(-_qunatity);
                info.siSToBeRemained = siSOfFrom;
            }

            info.siSToBeStacked.AddQuantity(_qunatity);

            if (_from is Controllable && ((Controllable)_from).isLocal)
                QuestManager.ins.OnThingGathered(info.siSToBeStacked, _qunatity, (Controllable)_from);

            if (_to is Controllable && ((Controllable)_to).isLocal)
                QuestManager.ins.OnThingGathered(info.siSToBeStacked, _qunatity, (Controllable)_to);
        }
        else
        {
            if (info.isTransactAll)
            {
                sisSOfFrom.Remove(siSOfFrom);

                _to.GetSiSs().Add(siSOfFrom);

                info.siSToBeMoved = siSOfFrom;
            }
            else
            {
                SlotItemS siS = siSOfFrom.Duplicate();
                // The split copy gets p reloaded from its path and takes the requested quantity,
                // while the rest stays with the source as siSToBeRemained.
                siS.p = UnityEngine.Resources.Load<SlotItem>(siS.path);

                siS.SetQuantity(_qunatity);
                siSOfFrom.AddQuantity(-_qunatity);

                _to.GetSiSs().Add(siS);

                info.siSToBeMoved = siS;
                info.siSToBeRemained = siSOfFrom;
            }

            // The moved entry's owner becomes null when the receiver is not an Actor.
            info.siSToBeMoved.owner = _to as Actor;

            if (_from is Controllable && ((Controllable)_from).isLocal)
                QuestManager.ins.OnThingGathered(info.siSToBeMoved, _qunatity, (Controllable)_from);

            if (_to is Controllable && ((Controllable)_to).isLocal)
                QuestManager.ins.OnThingGathered(info.siSToBeMoved, _qunatity, (Controllable)_to);
        }

        siSOfFrom = null;

        return info;
    }
}
