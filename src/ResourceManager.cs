/*
 * Holds inspector-filled lists reached through ins. Only the first instance to wake registers;
 * later ones stay alive but are not used through ins.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourceManager : MonoBehaviour {
    public static ResourceManager ins;
    public List<Interactable> interactables;
    public List<Thing> rawMaterials;
    public List<Stage> stages;
    public List<SlotItem> slotItems;
    public List<Quest> quests;

    void Awake() {
        if(ins == null) {
            ins = this;
        }
    }
}
