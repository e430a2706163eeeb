/*
 * Holds scene-set data about slot types and thing types. Awake indexes slot types into a static
 * dictionary for lookup by type. Thing types are searched by list scan.
 */
using System.Collections.Generic;
using UnityEngine;

//슬롯 종류와 아이템 종류의 정보
public class SlotItemManager : MonoBehaviour {

    [System.Serializable]
    public class SlotTypeInfo {
        public Slot.Type type;
        public bool isShortcutAvailable;
    }

    [System.Serializable]
    public class ThingTypeInfo {
        public Thing.Type type;
        public Sprite icon;
    }

    public static SlotItemManager ins;
    public static Dictionary<Slot.Type, SlotTypeInfo> slotTypes;

    [SerializeField] List<SlotTypeInfo> slotTypeInfos;
    public List<ThingTypeInfo> thingTypes;

    void Awake() {
        ins = this;
        slotTypes = new Dictionary<Slot.Type, SlotTypeInfo>();
        // If two entries share a type, the later one overwrites the earlier one.
        for (int i = 0; i < slotTypeInfos.Count; i++) {
            slotTypes[slotTypeInfos[i].type] = slotTypeInfos[i];
        }
    }

    public ThingTypeInfo GetThingTypeInfo(Thing.Type t) {
        // Returns the first entry with that type, or null when none exists.
        return thingTypes.Find(x => x.type == t);
    }
}
