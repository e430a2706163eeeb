// Stand-in for PUN classic's PhotonNetwork (Photon PUN cannot be had here). No game server is rebuilt: PUN's own offline mode
// (rooms and RPCs stay on this machine), and for the online path an in-process lobby holding the rooms this client made.
// Callbacks reach every MonoBehaviour by name, as PUN's SendMonoMessage does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class PhotonNetwork
{
    // Named as PUN's ClientState values, which its messages print.
    enum ClientState { PeerCreated, ConnectingToMasterserver, ConnectedToMaster, JoinedLobby, Joining, Joined, Disconnecting }

    static ClientState state;
    static bool offline;
    static Room offlineRoom, current;
    static string appKey;
    static CloudRegionCode region;
    static List<Room> server;                                   // the in-process lobby's rooms
    static List<(int frame, System.Action act)> later;          // operation results, answered on the next frame
    static Dictionary<int, PhotonView> views;
    static Dictionary<int, int> lastSub;
    internal static Dictionary<int, object[]> instData;
    static List<GameObject> instantiated;
    static float nextSerialize;
    static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();

    public static bool autoJoinLobby = true;
    public static ServerSettings PhotonServerSettings { get; private set; }
    public static PhotonPlayer player { get; private set; }

    static PhotonNetwork() { Host.OnLateStep(Tick); Host.OnReset(Init); Init(); }

    static void Init()
    {
        state = ClientState.PeerCreated; offline = false; offlineRoom = current = null; appKey = ""; region = CloudRegionCode.none;
        autoJoinLobby = true; PhotonServerSettings = new ServerSettings(); player = new PhotonPlayer(true);
        server = new List<Room>(); later = new List<(int, System.Action)>(); views = new Dictionary<int, PhotonView>();
        lastSub = new Dictionary<int, int>(); instData = new Dictionary<int, object[]>(); instantiated = new List<GameObject>(); nextSerialize = 0;
    }

    // ---- state ----
    public static bool offlineMode
    {
        get => offline;
        set
        {
            if (value == offline) return;
            if (value && connected) { Debug.LogError("Can't start OFFLINE mode while connected!"); return; }
            later.Clear(); DropServerRoom(); state = ClientState.PeerCreated;     // PUN services no pending answer while offline
            offline = value; player.ID = -1;
            if (value) Send("OnConnectedToMaster"); else offlineRoom = null;
        }
    }
    public static bool connected => offline || state >= ClientState.ConnectedToMaster && state <= ClientState.Joined;
    public static bool insideLobby => !offline && state == ClientState.JoinedLobby;
    public static bool inRoom => room != null;
    public static Room room => offline ? offlineRoom : state == ClientState.Joined ? current : null;
    public static bool isMasterClient => offline || room != null && room.masterId == player.ID;
    public static PhotonPlayer masterClient => offline || isMasterClient ? player : null;
    /// <summary>
    /// Counts only this client: 1 while connected online and 0 otherwise, unlike PUN, where this is
    /// the player count the master server reports for the whole app.
    /// </summary>
    public static int countOfPlayers => !offline && connected ? 1 : 0;
    public static CloudRegionCode CloudRegion => connected ? region : CloudRegionCode.none;
    static string Detailed => (offline ? offlineRoom != null ? ClientState.Joined : ClientState.ConnectedToMaster : state).ToString();
    /// <summary>
    /// Only this client can be found, unlike PUN, which finds any player in the current room by its
    /// ID.
    /// </summary>
    internal static PhotonPlayer FindPlayer(int id) => id != 0 && id == player.ID ? player : null;

    // ---- connection and matchmaking ----
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (state != ClientState.PeerCreated) { Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + state); return false; }
        if (offline) { Debug.LogWarning("ConnectUsingSettings() disabled the offline mode. No longer offline."); offlineMode = false; }
        appKey = PhotonServerSettings.AppID + "/" + gameVersion;
        state = ClientState.ConnectingToMasterserver;
        Later(() =>
        {
            // The best region PUN stored in PlayerPrefs (the title scene rewrites it), else the default one.
            region = Enum.TryParse(PlayerPrefs.GetString("PUNCloudBestRegion"), out CloudRegionCode r) && r != CloudRegionCode.none ? r : CloudRegionCode.eu;
            Send("OnConnectedToPhoton");
            if (autoJoinLobby) { state = ClientState.JoinedLobby; Send("OnJoinedLobby"); Send("OnReceivedRoomListUpdate"); }
            else { state = ClientState.ConnectedToMaster; Send("OnConnectedToMaster"); }
        });
        return true;
    }

    public static void Disconnect()
    {
        if (offline)
        {
            offlineMode = false;
            Send("OnDisconnectedFromPhoton");
            return;
        }
        if (state == ClientState.PeerCreated || state == ClientState.Disconnecting) return;
        later.Clear();
        bool wasInRoom = current != null;
        DropServerRoom();
        state = ClientState.Disconnecting;
        Later(() =>
        {
            if (wasInRoom)                                      // PUN's LeftRoomCleanup: what PhotonNetwork instantiated goes
            {
                foreach (var go in instantiated) if (go) UnityEngine.Object.Destroy(go);
                instantiated.Clear();
            }
            player.ID = -1; state = ClientState.PeerCreated;
            Send("OnDisconnectedFromPhoton");
        });
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (offline)
        {
            if (offlineRoom != null) { Debug.LogError("CreateRoom failed. In offline mode you still have to leave a room to enter another."); return false; }
            EnterOffline(roomName ?? "offline room", roomOptions);
            return true;
        }
        if (!OnMaster("CreateRoom")) return false;
        var o = roomOptions ?? new RoomOptions();
        if (o.CustomRoomProperties != null) Wire(o.CustomRoomProperties);
        var r = NewRoom(roomName ?? Guid.NewGuid().ToString(), o);
        var back = state; state = ClientState.Joining;
        Later(() =>
        {
            if (server.Any(x => x.Name == r.Name && x.appKey == appKey))
            {
                state = back;
                Send("OnPhotonCreateRoomFailed", new object[] { (short)32766, "A game with the specified id already exist." });
                return;
            }
            server.Add(r); Enter(r);
            Send("OnCreatedRoom"); Send("OnJoinedRoom");
        });
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (offline)
        {
            if (offlineRoom != null) { Debug.LogError("JoinRoom failed. In offline mode you still have to leave a room to enter another."); return false; }
            EnterOffline(roomName, null);
            return true;
        }
        if (!OnMaster("JoinRoom")) return false;
        if (string.IsNullOrEmpty(roomName)) { Debug.LogError("JoinRoom failed. A roomname is required. If you don't know one, how will you join?"); return false; }
        var back = state; state = ClientState.Joining;
        Later(() =>
        {
            var r = server.Find(x => x.Name == roomName && x.appKey == appKey);
            string error = r == null ? "Game does not exist" : !r.IsOpen ? "Game closed" : r.MaxPlayers > 0 && r.PlayerCount >= r.MaxPlayers ? "Game full" : null;
            if (error != null)
            {
                state = back;
                Send("OnPhotonJoinRoomFailed", new object[] { (short)(r == null ? 32758 : !r.IsOpen ? 32764 : 32765), error });
                return;
            }
            Enter(r);
            Send("OnJoinedRoom");
        });
        return true;
    }

    static void DropServerRoom()
    {
        if (current == null) return;
        if (--current.PlayerCount <= 0) server.Remove(current);         // the server drops a room once it is empty
        current = null;
    }

    static bool OnMaster(string op)
    {
        if (state == ClientState.ConnectedToMaster || state == ClientState.JoinedLobby) return true;
        Debug.LogError(op + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
        return false;
    }

    static Room NewRoom(string name, RoomOptions o)
    {
        var r = new Room { Name = name, MaxPlayers = o.MaxPlayers, IsOpen = o.IsOpen, IsVisible = o.IsVisible, appKey = appKey, lobbyProps = o.CustomRoomPropertiesForLobby ?? new string[0] };
        if (o.CustomRoomProperties != null) r.CustomProperties.Merge(o.CustomRoomProperties);
        return r;
    }

    static void Enter(Room r)
    {
        player.ID = ++r.lastActor;
        if (r.PlayerCount++ == 0) r.masterId = player.ID;
        current = r; state = ClientState.Joined;
    }

    // PUN's offline room: entered at once, OnCreatedRoom and OnJoinedRoom sent inside the call.
    static void EnterOffline(string name, RoomOptions o)
    {
        offlineRoom = NewRoom(name, o ?? new RoomOptions());
        offlineRoom.PlayerCount = 1; offlineRoom.masterId = player.ID = 1;
        Send("OnCreatedRoom"); Send("OnJoinedRoom");
    }

    // The lobby's list: visible, open rooms of this app and game version, with the properties listed for the lobby.
    public static RoomInfo[] GetRoomList()
    {
        if (offline || !connected) return new RoomInfo[0];
        return server.Where(r => r.appKey == appKey && r.IsVisible && r.IsOpen).Select(r =>
        {
            var info = new RoomInfo { Name = r.Name, PlayerCount = r.PlayerCount, MaxPlayers = r.MaxPlayers, IsOpen = r.IsOpen, IsVisible = r.IsVisible };
            foreach (var k in r.lobbyProps) if (r.CustomProperties.ContainsKey(k)) info.CustomProperties[k] = r.CustomProperties[k];
            return info;
        }).ToArray();
    }

    // With one client the master can only be handed to itself; another player would get OnMasterClientSwitched.
    public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
    {
        if (!inRoom || offline) return false;
        if (masterClientPlayer != null && FindPlayer(masterClientPlayer.ID) != null && room.masterId != masterClientPlayer.ID)
        {
            room.masterId = masterClientPlayer.ID;
            Later(() => Send("OnMasterClientSwitched", masterClientPlayer));
        }
        return true;
    }

    // ---- instantiation ----
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
        => Spawn("Instantiate", prefabName, position, rotation, data, false);
    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
        => Spawn("InstantiateSceneObject", prefabName, position, rotation, data, true);

    /// <summary>
    /// Both Instantiate calls ignore their group argument here, while PUN puts the new views into
    /// that interest group.
    /// </summary>
    static GameObject Spawn(string op, string path, Vector3 pos, Quaternion rot, object[] data, bool scene)
    {
        if (!inRoom) { Debug.LogError("Failed to " + op + " prefab: " + path + ". Client should be in a room. Current connectionStateDetailed: " + Detailed); return null; }
        if (scene && !isMasterClient) { Debug.LogError("Failed to InstantiateSceneObject prefab: " + path + ". Client is not the MasterClient in this room."); return null; }
        var res = Resources.Load(path);
        var prefab = res as GameObject ?? (res as Component)?.gameObject;
        if (prefab == null) { Debug.LogError("Failed to Instantiate prefab: " + path + ". Verify the Prefab is in a Resources folder (and not in a subfolder)"); return null; }
        if (prefab.GetComponent<PhotonView>() == null) { Debug.LogError("Failed to Instantiate prefab:" + path + ". Prefab must have a PhotonView component."); return null; }
        if (!offline && data != null) Wire(data);

        // As PUN: the ids go onto the prefab's views, Instantiate copies them, the prefab gets its own back.
        var pvs = prefab.GetComponentsInChildren<PhotonView>(true);
        var saved = pvs.Select(v => (v.id, v.ownerId, v.instantiationId)).ToArray();
        int owner = scene ? 0 : player.ID, inst = 0;
        foreach (var v in pvs)
        {
            int id = Allocate(owner);
            views[id] = v;                                      // held for the clone's view
            if (inst == 0) inst = id;
            v.id = id; v.ownerId = owner; v.instantiationId = inst;
        }
        instData[inst] = data;
        GameObject go;
        try { go = UnityEngine.Object.Instantiate(prefab, pos, rot); }
        finally
        {
            for (int i = 0; i < pvs.Length; i++) (pvs[i].id, pvs[i].ownerId, pvs[i].instantiationId) = saved[i];
        }
        foreach (var v in go.GetComponentsInChildren<PhotonView>(true)) { v.SetData(data); Register(v); }
        instData.Remove(inst);
        instantiated.Add(go);
        Messages.Send(go, "OnPhotonInstantiate", new PhotonMessageInfo());
        return go;
    }

    public static void Destroy(PhotonView targetView)
    {
        if (targetView != null) Remove(targetView.gameObject, !inRoom);
        else Debug.LogError("Destroy(targetPhotonView) failed, cause targetPhotonView is null.");
    }
    public static void Destroy(GameObject targetGo) => Remove(targetGo, !inRoom);

    static void Remove(GameObject go, bool localOnly)
    {
        if (go == null) { Debug.LogError("Failed to 'network-remove' GameObject because it's null."); return; }
        var pvs = go.GetComponentsInChildren<PhotonView>(true);
        if (pvs.Length == 0) { Debug.LogError("Failed to 'network-remove' GameObject because has no PhotonView components: " + go); return; }
        var v0 = pvs[0];
        if (!localOnly)
        {
            if (!v0.isMine) { Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor masterClient taking over for owner who left: " + v0); return; }
            if (v0.instantiationId < 1) { Debug.LogError("Failed to 'network-remove' GameObject because it is missing a valid InstantiationId on view: " + v0 + ". Not Destroying GameObject or PhotonViews!"); return; }
        }
        foreach (var v in pvs) if (v.id != 0 && views.TryGetValue(v.id, out var held) && ReferenceEquals(held, v)) views.Remove(v.id);
        instantiated.Remove(go);
        UnityEngine.Object.Destroy(go);
    }

    // ---- view ids: scene views 1..999, a player's views player*1000+1..999, as PUN numbers them ----
    internal static int Register(PhotonView v)
    {
        if (!v.gameObject || v.gameObject.isAsset) return v.id;
        if (v.id != 0)
        {
            if (!views.TryGetValue(v.id, out var held) || held == null || ReferenceEquals(held, v) || held.gameObject.isAsset) { views[v.id] = v; return v.id; }
        }
        v.id = Allocate(v.ownerId);
        views[v.id] = v;
        return v.id;
    }

    static int Allocate(int owner)
    {
        lastSub.TryGetValue(owner, out int last);
        for (int i = 1; i < 1000; i++)
        {
            int sub = (last + i - 1) % 999 + 1, id = owner * 1000 + sub;
            if (!views.TryGetValue(id, out var held) || held == null) { lastSub[owner] = sub; return id; }
        }
        throw new Exception("AllocateViewID() failed. User " + owner + " is out of viewIDs. It seems all available are in use.");
    }

    // ---- RPCs ----
    internal static void Rpc(PhotonView view, string methodName, PhotonTargets? target, PhotonPlayer to, object[] args)
    {
        if (!connected) { Debug.LogError("Cannot send messages when not connected. Either connect to Photon OR use offline mode!"); return; }
        if (room == null) { Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all."); return; }
        if (target == null && to == null) { Debug.LogError("RPC can't be sent to target PhotonPlayer being null! Did not send \"" + methodName + "\" call."); return; }
        args = args ?? new object[0];
        if (!offline) Wire(args);
        // Only All, MasterClient when this client is master, or a target player that is this
        // client runs the method locally. The buffered and via-server forms of All run nothing in
        // this stub, unlike PUN, where they also execute on the sender. No target reaches any
        // other client.
        bool here = to != null ? to == player : target == PhotonTargets.All || target == PhotonTargets.MasterClient && isMasterClient;
        if (here) Execute(view, methodName, args);
    }

    // PUN's ExecuteRpc: the [PunRPC] method of that name on each MonoBehaviour of the view's object (as PUN finds them:
    // the type's own methods of any access, inherited public/protected ones), arguments matched, else converted.
    static void Execute(PhotonView view, string name, object[] args)
    {
        int found = 0, receivers = 0;
        foreach (var c in view.gameObject.components.ToArray())
        {
            if (!(c is MonoBehaviour mb) || !mb) continue;
            var ms = Methods(c.GetType(), name).Where(m => m.IsDefined(typeof(PunRPC), false)).ToArray();
            found += ms.Length;
            object[] call = null;
            var pick = ms.FirstOrDefault(m => (call = Fit(m, args, false)) != null) ?? ms.FirstOrDefault(m => (call = Fit(m, args, true)) != null);
            if (pick == null) continue;
            receivers++;
            object result;
            try { result = pick.Invoke(mb, call); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); continue; }
            if (result is IEnumerator routine && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
        }
        if (receivers == 1) return;
        string types = string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name));
        if (receivers > 1) Debug.LogError("PhotonView with ID " + view.viewID + " has " + receivers + " methods \"" + name + "\" that takes " + args.Length + " argument(s): " + types + ". Should be just one?");
        else if (found == 0) Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + name + "\" marked with the [PunRPC](C#) or @PunRPC(JS) property! Args: " + types);
        else Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + name + "\" that takes " + args.Length + " argument(s): " + types);
    }

    static object[] Fit(MethodInfo m, object[] args, bool convert)
    {
        var ps = m.GetParameters();
        if (ps.Length != args.Length) return null;
        var call = new object[args.Length];
        for (int i = 0; i < args.Length; i++)
        {
            Type t = ps[i].ParameterType, u = t.IsEnum ? Enum.GetUnderlyingType(t) : t;
            var a = args[i];
            if (a == null || t.IsInstanceOfType(a)) call[i] = a;
            else if (t.IsEnum && a.GetType() == u) call[i] = Enum.ToObject(t, a);
            else if (convert && u.IsPrimitive && (a.GetType().IsPrimitive || a is Enum))
            {
                try { var v = Convert.ChangeType(a, u, CultureInfo.InvariantCulture); call[i] = t.IsEnum ? Enum.ToObject(t, v) : v; }
                catch (Exception) { return null; }
            }
            else return null;
        }
        return call;
    }

    static MethodInfo[] Methods(Type type, string name)
    {
        if (!methods.TryGetValue((type, name), out var ms))
            methods[(type, name)] = ms = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Where(m => m.Name == name).ToArray();
        return ms;
    }

    // What Photon's wire protocol can carry; anything else throws when sent to the server, as Photon's serializer does.
    internal static void Wire(object o)
    {
        switch (o)
        {
            case null: case bool _: case byte _: case short _: case int _: case long _: case float _: case double _: case string _:
            case Vector2 _: case Vector3 _: case Quaternion _: case PhotonPlayer _:
                return;
            case IDictionary d: foreach (DictionaryEntry e in d) { Wire(e.Key); Wire(e.Value); } return;
            case Array a: foreach (var e in a) Wire(e); return;
        }
        throw new Exception("cannot serialize(): " + o.GetType());
    }

    // ---- callbacks and the frame loop ----
    internal static void Send(string method, object arg = null)
    {
        foreach (var go in Host.LiveObjects()) Messages.Send(go, method, arg);
    }

    static void Later(System.Action act) => later.Add((Time.frameCount, act));

    static void Tick()
    {
        var due = later.Where(l => l.frame < Time.frameCount).ToArray();
        foreach (var l in due)
        {
            int i = later.FindIndex(x => ReferenceEquals(x.act, l.act));
            if (i < 0) continue;                                // dropped by a Disconnect meanwhile
            later.RemoveAt(i); l.act();
        }
        if (inRoom && Time.time >= nextSerialize)
        {
            nextSerialize = Time.time + 0.1f;                  // PUN's sendRateOnSerialize: 10 a second
            foreach (var go in Host.LiveObjects()) if (go.activeInHierarchy) Serialize(go);
        }
    }

    // OnPhotonSerializeView(PhotonStream, PhotonMessageInfo) on the components of a view that is mine, with a writing stream.
    static void Serialize(GameObject go)
    {
        var view = go.GetComponent<PhotonView>();
        if (view == null) return;
        Register(view);
        if (!view.isMine) return;
        var call = new object[] { new PhotonStream(true), new PhotonMessageInfo() };
        // Only the object's first PhotonView is checked. Every matching OnPhotonSerializeView on
        // any of the object's MonoBehaviours is called, unlike PUN, which calls only the view's
        // observed components and sends what they write to other clients. Here the written stream
        // is dropped.
        foreach (var c in go.components.ToArray())
        {
            if (!(c is MonoBehaviour mb) || !mb) continue;
            foreach (var m in Methods(c.GetType(), "OnPhotonSerializeView"))
            {
                var ps = m.GetParameters();
                if (ps.Length != 2 || ps[0].ParameterType != typeof(PhotonStream) || ps[1].ParameterType != typeof(PhotonMessageInfo)) continue;
                try { m.Invoke(mb, call); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }
    }
}
