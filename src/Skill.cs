using System.Collections.Generic;
using Sirenix.OdinInspector;

//소켓에 끼우는 스킬 아이템
public class Skill : SlotItem
{
    [FoldoutGroup("SlotItem")]
    public List<Thing.Type> requiredThingTypes;
}
