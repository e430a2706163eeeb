/*
 * Extension that fills each saved quest state's p with the loaded Quest of the same id, or null if
 * none matches.
 */
using System.Collections.Generic;
using UnityEngine;

public static class SimpleQuestStatic {

    public static void LinkPrefab(this List<QuestS> _questSs) {

        for (int i = 0; i < _questSs.Count; i++) {
            _questSs[i].p = ResourceManager.ins.quests.Find(x => x.id == _questSs[i].id);
        }
    }

}
