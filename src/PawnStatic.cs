/*
 * Inventory check on a pawn that returns true for any pickup list.
 */
using System.Collections.Generic;

public static class PawnStatic
{
    public static bool IsInvenCapableOf(this Pawn pawn, List<SlotItemS> pickupSs)
    {
        return true;
    }
}
