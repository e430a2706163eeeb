using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    // The rest of the match HUD's inventory (MatchHud builds UiPlayer): the player-info tabs (UiPlayerInfoManager) that the
    // "Inventory" button opens, the detail panel's Use / Dump / Upgrade buttons, the skill rows of the skill tab (UiSkillLi
    // with two sockets each) and the stat list of the character tab (UiStat).
    public static class InventoryHud
    {
        public static void AddTo(UiPlayer up, UiSlotItemDetail detail)
        {
            var r = up.r;
            var info = Add<UiPlayerInfoManager>("UiPlayerInfoManager", up.transform.parent);
            info.tab = Ui("tab", info.transform, false);
            var group = info.tab.AddComponent<ToggleGroup>();
            foreach (var (name, label, on) in new[] { ("tgl_inventory", "Inventory tab", true), ("tgl_craft", "Craft", false), ("tgl_skill", "Skill", true), ("tgl_character", "Character", true) })
            {
                var t = Ui(name, info.tab.transform).AddComponent<Toggle>();
                Text("txt_msg", t.transform, label);
                t.isOn = name == "tgl_inventory";
                t.group = group;
                t.onValueChanged.AddPersistentListener(info, "OnToggle_tabs", t);
                info.toggleAvailables.Add(new UiPlayerInfoManager.ToggleInfo { toggle = t.gameObject, isAvailable = on });
            }
            r.openBtn.GetComponent<Button>().onClick.AddPersistentListener(info, "Toggle_playerInfo", true);
            r.closeBtn.GetComponent<Button>().onClick = new Button.ButtonClickedEvent();
            r.closeBtn.GetComponent<Button>().onClick.AddPersistentListener(info, "Toggle_playerInfo", false);

            Button("btn_use", detail.transform, "Use", up, "Use");
            Button("btn_dump", detail.transform, "Dump", up, "Dump");
            Button("btn_upgrade", detail.transform, "Upgrade", up, "TryUpgrade");

            r.p_uiSkillLi = Asset(() =>
            {
                var li = Add<UiSkillLi>("p_uiSkillLi");
                li.txt_thingName = Text("txt_thingName", li.transform);
                li.txt_thingLv = Text("txt_thingLv", li.transform);
                li.txt_thingType = Text("txt_thingType", li.transform);
                Set(li, "img_icon", Add<Image>("img_icon", li.transform));
                li.slots = new List<UiSkillLiSlot>();
                for (int i = 0; i < 2; i++)
                {
                    var socket = Ui("socket" + i, li.transform);
                    Set(socket.AddComponent<UiSkillLiSlot>(), "img_icon", Ui("img_icon", socket.transform, false).AddComponent<Image>());
                    li.slots.Add(socket.GetComponent<UiSkillLiSlot>());
                }
                return li;
            });

            // Jui's progress circle, which an Interactable runs before its interaction starts, unless the scene has it already.
            var jui = Object.FindObjectOfType<Jui>();
            if (!jui.ui.cg_progress)
            {
                jui.ui.cg_progress = Group("cg_progress", jui.transform);
                Text("Text_msg", jui.ui.cg_progress.transform);
                Ui("Slider", jui.ui.cg_progress.transform).AddComponent<Slider>();
            }

            var stat = Add<UiStat>("UiStat", r.root_stat.transform);
            Set(stat, "root", Ui("content", stat.transform).transform);
            Set(stat, "p_li", Asset(() => Text("p_statLi", null)));
        }
    }
}
