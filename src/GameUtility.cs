/*
 * Adds inspector buttons that rewrite save-related state. One merges item templates into the
 * pawn's item states, one copies the pawn into the user's first pawn slot, and one clears
 * PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

public class GameUtility : SerializedMonoBehaviour
{
    [SerializeField] private User user;
    [SerializeField] private Pawn pawn;

    [SerializeField] private List<List<SlotItem>> thingss;
    [SerializeField] private List<List<SlotItem>> skillss;

    [Button(ButtonSizes.Small)]
    private void UpdateThings()
    {
        UpdateSiSs(thingss[0], pawn.s.thingSs);
    }

    [Button(ButtonSizes.Small)]
    public void ReplacePawnS0OfUser()
    {
        user.s.pawnSs[0] = pawn.s.Duplicate();
    }

    [Button(ButtonSizes.Small)]
    public void DeleteAllSaves()
    {
        PlayerPrefs.DeleteAll();
    }

    /// <summary>
    /// Matches entries by path. On a match, the entry becomes a fresh copy of the template that
    /// keeps the old level, UI slot index and button-index value. A template with no match is
    /// appended as a clone.
    /// </summary>
    void UpdateSiSs(List<SlotItem> _sis, List<SlotItemS> _toSiSs)
    {
        for (int i = 0; i < _sis.Count; i++)
        {
            var si = _sis[i];
            var toSiS = _toSiSs.Find(x => x.path == si.s.path);
            
            if (toSiS != null)
            {
                print(toSiS.path);
                SlotItemS siSclone = si.s.Duplicate();

                siSclone.lv = toSiS.lv;
                siSclone.uiSlotIdx = toSiS.uiSlotIdx;

                // The button index is copied only when both sides carry that data entry.
                if(siSclone.datas.Get( ActorData.Type.BtnIdx ) != null && toSiS.datas.Get( ActorData.Type.BtnIdx ) != null)
                    siSclone.datas.Get(ActorData.Type.BtnIdx).val = toSiS.datas.Get(ActorData.Type.BtnIdx).val;
                // Writes the copy back at the old position, so list order is kept.
                _toSiSs[_toSiSs.IndexOf(toSiS)] = siSclone;
            }
            else
            {
                _toSiSs.Add((SlotItemS)si.s.Clone());
            }
            
        }

    }
}
