// Stand-in for PUN classic's PhotonView, [PunRPC], PhotonTargets, PhotonStream and PhotonMessageInfo (Photon PUN cannot be had here): views, ownership and RPCs as one client sees them.
using System;
using System.Collections.Generic;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public enum PhotonTargets { All = 0, Others = 1, MasterClient = 2 }

public struct PhotonMessageInfo { }

public class PhotonStream
{
    readonly List<object> values = new List<object>();
    int read;
    internal PhotonStream(bool write) { isWriting = write; }
    public bool isWriting { get; }

    public void Serialize(ref bool value) => Pass(ref value);
    public void Serialize(ref int value) => Pass(ref value);
    public void Serialize(ref float value) => Pass(ref value);
    public void Serialize(ref Vector3 value) => Pass(ref value);
    public void Serialize(ref Quaternion value) => Pass(ref value);
    void Pass<T>(ref T value) { if (isWriting) values.Add(value); else if (read < values.Count) value = (T)values[read++]; }
}

// A plain component here (PUN's derives from Photon.MonoBehaviour but gets no messages of its own that src relies on).
// Its ids are plain fields so that Instantiate copies them from the prefab, as PUN sets them on the prefab before instantiating.
public class PhotonView : Component
{
    internal int id, ownerId, instantiationId;
    [NonSerialized] object[] data;
    [NonSerialized] bool hasData;

    public int viewID => PhotonNetwork.Register(this);
    public bool isSceneView => viewID / 1000 == 0;
    public PhotonPlayer owner => PhotonNetwork.FindPlayer(ownerId);
    public bool isMine => ownerId == PhotonNetwork.player.ID || owner == null && PhotonNetwork.isMasterClient;

    public object[] instantiationData
    {
        get
        {
            if (!hasData && PhotonNetwork.instData.TryGetValue(instantiationId, out var d)) SetData(d);
            return data;
        }
    }
    internal void SetData(object[] d) { data = d; hasData = true; }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters) => PhotonNetwork.Rpc(this, methodName, target, null, parameters);
    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters) => PhotonNetwork.Rpc(this, methodName, null, targetPlayer, parameters);

    public override string ToString() => "View (0)" + viewID + " on " + (gameObject ? gameObject.name : "GO==null") + (isSceneView ? " (scene)" : "");
}
