/*
 * Holds a networked list of saved items that players and AI take from. Changes reach other clients
 * only through Sync_things, which sends the whole list as JSON, and each receiver replaces its own
 * list with it. GetThingsForAI moves items into a pawn within a mass budget and then syncs.
 * ToggleInNetwork marks the box open or closed, locally and optionally for everyone else.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

//네트워크 상의 상자. SceneReseter가 채우고 AI가 비운다. 플레이어는 Interaction.Transaction(Safe)으로 연다.
public class Container : MonoBehaviour, ITransactable {
    [HideInInspector]
    public Transform tr;
    public bool isResetBySceneSetter = true;
    public List<SlotItemS> thingSs;
    [HideInInspector]
    public bool isOpen = true;
    PhotonView pView;

    void Awake() {
        tr = transform;
        pView = GetComponent<PhotonView>();
    }

    public void AddSiS(SlotItemS _siS) {
        thingSs.Add(_siS);
    }

    public List<SlotItemS> GetSiSs() {
        SlotItemStatic.LinkPrefab(thingSs, null);        //채우거나 동기화된 것은 프리팹이 없다
        return thingSs;
    }
    public string GetName() { return name; }
    public string GetGold() { return string.Empty; }
    public string GetMass() { return string.Empty; }
    public bool TryAddMass(float m) { return true; }     //상자는 무게 한도가 없다

    //다른 클라이언트에 내용물을 맞춘다
    public void Sync_things() {
        if (pView) {
            pView.RPC("Rpc_syncThings", PhotonTargets.Others, JsonConvert.SerializeObject(thingSs));
        }
    }

    [PunRPC]
    void Rpc_syncThings(string _json) {
        // Replaces the whole list, so a local change that was never sent is overwritten here.
        thingSs = JsonConvert.DeserializeObject<List<SlotItemS>>(_json);
    }

    //무게 한도 안에서 AI가 꺼내간다
    public void GetThingsForAI(PawnHuman _pawn, float _massLimit) {
        float mass = 0;
        // Walks backward so RemoveAt never shifts an index not yet visited. An item that is too
        // heavy is skipped without ending the loop, so lighter ones can still fit; e.g. limit 5
        // with masses 3, 4, 2 from the end: 3 is taken, 4 is skipped, 2 is taken.
        for (int i = thingSs.Count - 1; i >= 0; i--) {
            SlotItemS siS = thingSs[i];
            float m = ActorStatic.GetMass(siS);
            if (mass + m > _massLimit) {
                continue;
            }
            siS.p = Resources.Load<SlotItem>(siS.path);
            siS.owner = _pawn;
            if (_pawn.AddSiS(siS)) {
                mass += m;
                thingSs.RemoveAt(i);
            }
        }
        Sync_things();
    }

    //뒤지는 동안 닫아 둔다
    public void ToggleInNetwork(bool _isOn, bool _isSync) {
        isOpen = _isOn;
        if (_isSync && pView) {
            pView.RPC("Rpc_toggle", PhotonTargets.Others, _isOn);
        }
    }

    [PunRPC]
    void Rpc_toggle(bool _isOn) {
        isOpen = _isOn;
    }
}
