/*
 * Opens and closes the player-info panel and turns tab toggles into UiPlayer modes.
 * Toggle_playerInfo shows the tab bar and opens UiPlayer with the last chosen mode and no
 * counterparty. OnToggle_tabs records the mode of the toggle being switched on and applies it at
 * once.
 */
using System.Collections.Generic;
using UnityEngine;

public class UiPlayerInfoManager : MonoBehaviour
{
    public GameObject tab;
    public static UiPlayerInfoManager ins;
    public bool isShowPlayerInfo;

    Pawn player;

    /// <summary>
    /// Starts as the enum's first value, Invetory, until a tab is chosen.
    /// </summary>
    UiPlayer.Type uiInvenType;
    public List<ToggleInfo> toggleAvailables;

    void Awake()
    {
        ins = this;
    }

    void Start()
    {
        // The panel starts hidden, and only toggles marked available are shown.
        if (UiPlayer.ins.r.root.gameObject.activeSelf) UiPlayer.ins.r.root.gameObject.SetActive(false);
        if(tab)
        {
            for (int i = 0; i < toggleAvailables.Count; i++)
            {
                toggleAvailables[i].toggle.gameObject.SetActive(toggleAvailables[i].isAvailable);
            }
        }
        
    }

    public void Toggle_playerInfo(bool isOn)
    {
        isShowPlayerInfo = isOn;
        if(tab)
        {
            tab.gameObject.SetActive(isShowPlayerInfo);
        }
        
        if (isShowPlayerInfo)
        {
            UiPlayer.ins.ToggleOn(uiInvenType, null);
        }
        else
        {
            UiPlayer.ins.ToggleOff(true);
        }
    }

    public void OnToggle_tabs(UnityEngine.UI.Toggle toggle)
    {
        // Toggle groups also report the toggle switching off; only the one switching on changes
        // the mode.
        if (!toggle.isOn) return;

        // Matches the toggle's GameObject name; an unknown name keeps the previous mode, which is
        // applied again.
        switch (toggle.name)
        {
            case "tgl_inventory":
                uiInvenType = UiPlayer.Type.Invetory;
                break;
            case "tgl_craft":
                uiInvenType = UiPlayer.Type.Craft;
                break;
            case "tgl_skill":
                uiInvenType = UiPlayer.Type.Skill;
                break;
            case "tgl_character":
                uiInvenType = UiPlayer.Type.Character;
                break;
        }
        UiPlayer.ins.SetInvenType(uiInvenType);
    }

    [System.Serializable]
    public class ToggleInfo
    {
        public GameObject toggle;
        public bool isAvailable;
    }
}
