/*
 * Defines a rideable controllable and its saved state. RideS holds level, capacity, stats, slot
 * items, buffs and a spawn transform, and Ride reaches it through s. GetIn parents the rider pawn
 * under the ride and hides it; for a local rider it also enables the ride, turns its camera on,
 * hands control over and makes the rigidbody dynamic. GetOut undoes these steps at root_getOut and
 * must run while rider is still set. UpdateThings merges the prefab's slot items into s.thingSs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
/// <summary>
/// p is NonSerialized and hidden, so only the data fields below are saved.
/// </summary>
[Serializable] public class RideS {
    [NonSerialized][HideInInspector] public Ride p;
    public string path;
    public int lv;
    public float capacity;
    public List<StatS> stats;
    public List<SlotItemS> thingSs;
    public List<BuffS> buffSs;
    public string data;
    [HideInInspector] public Faction faction;
    [HideInInspector] public Vector3 pos;
    [HideInInspector] public Quaternion rot;

}
public class Ride : Controllable {
    [SerializeField] private bool showRideInfo;
    [SerializeField] private Transform root_getOut;
    [SerializeField] private GameObject rootGo_staticCols;
    [SerializeField] private GameObject rootGo_movingCols;
    public RideS s;
    public UiRideHud hud;
    [SerializeField] private List<SlotItem> slotItems;
    [HideInInspector] public Pawn rider;
    [HideInInspector] public Vector3 relAngVel;
    public virtual void GetIn(Pawn _rider) {
        rider = _rider;
        rider.tr.SetParent(tr);
        rider.tr.localPosition = Vector3.zero;
        rider.tr.localRotation = Quaternion.identity;
        rider.gameObject.SetActive(false); //will rotate with this obj. need to disable.
        if (_rider.isLocal) {
            enabled = true;
            print("fix");
            GetComponentInChildren<UiControl>().curCam.camRoot.gameObject.SetActive(true);     // GetOut이 끈 카메라
            _rider.control.HandOver(GetComponentInChildren<UiControl>(), this);
            // Only a local rider makes the rigidbody dynamic; GetOut sets it back to kinematic.
            rg.isKinematic = false;
        }
    }
    public virtual void GetOut() {
        // Unparenting first lets the next two lines place the rider in world space at the exit
        // point.
        rider.tr.SetParent(null);
        rider.tr.position = root_getOut.position;
        rider.tr.rotation = root_getOut.rotation;
        rider.gameObject.SetActive(true);
        if (rider.isLocal) {
            enabled = false; //ride ctrl
            control.enabled = false; //this ride's ctrl
            control.curCam.camRoot.gameObject.SetActive(false);
            rg.isKinematic = true;
            print("fix");
            control.HandOver(rider.control, rider);
        }
        // Cleared last, since every step above reads rider; GetOut needs a preceding GetIn to have
        // set it.
        rider = null;
    }
    public override List<SlotItemS> GetSiSs() {
        SlotItemStatic.LinkPrefab(s.thingSs, this);
        return s.thingSs;
    }
    void UpdateThings() {
        for (int a = 0; a < slotItems.Count; a++) {
            SlotItem si = slotItems[a];
            // Saved entries are matched to prefab slot items by comparing path with the child
            // object's name. A match keeps the saved level, UI slot and button index on a fresh
            // clone of the prefab data. No match appends a clone with prefab defaults.
            var findSSData = s.thingSs.Find(x => x.path == si.name);
            if (findSSData != null) {
                print(findSSData.path);
                SlotItemS addThingS = (SlotItemS)si.s.Clone();
                addThingS.lv = findSSData.lv;
                addThingS.uiSlotIdx = findSSData.uiSlotIdx;
                // The button index is copied only when the prefab clone has one, and the saved
                // entry is then read without a check, so it must carry BtnIdx as well.
                if (ActorStatic.Get(addThingS.datas, ActorData.Type.BtnIdx) != null) {
                    ActorStatic.Get(addThingS.datas, ActorData.Type.BtnIdx).val
                     = ActorStatic.Get(findSSData.datas, ActorData.Type.BtnIdx).val;
                }
                // The saved entry is replaced in place, so its position in the list is kept.
                s.thingSs[s.thingSs.IndexOf(findSSData)] = addThingS;
            } else {
                s.thingSs.Add((SlotItemS)si.s.Clone());
            }
        }
    }
    void ClearThings() {
        s.thingSs.Clear();
    }
}
