// Stand-in for PUN classic's PhotonPlayer, RoomInfo, Room, RoomOptions, TypedLobby, ServerSettings and CloudRegionCode (Photon PUN cannot be had here).
using ExitGames.Client.Photon;

public class PhotonPlayer
{
    internal PhotonPlayer(bool isLocal) { IsLocal = isLocal; }
    public int ID { get; internal set; } = -1;
    public bool IsLocal { get; }
    public string NickName { get; set; } = "";
    public Hashtable CustomProperties { get; } = new Hashtable();

    // As PUN: merged at once (checked against expectedValues if given), then OnPhotonPlayerPropertiesChanged(object[] { player, props }).
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        if (propertiesToSet == null) return;
        // webForward is ignored in this stub, unlike PUN, where it forwards the property change to
        // the app's webhooks.
        if (ID > 0 && !PhotonNetwork.offlineMode) PhotonNetwork.Wire(propertiesToSet);
        if (expectedValues != null) foreach (var kv in expectedValues) if (!Equals(CustomProperties[kv.Key], kv.Value)) return;
        var applied = CustomProperties.Merge(propertiesToSet);
        PhotonNetwork.Send("OnPhotonPlayerPropertiesChanged", new object[] { this, applied });
    }
}

public class RoomInfo
{
    internal string[] lobbyProps = new string[0];
    internal string appKey;
    internal int masterId, lastActor;
    public string Name { get; internal set; }
    public int PlayerCount { get; internal set; }
    public byte MaxPlayers { get; internal set; }
    public bool IsOpen { get; internal set; }
    public bool IsVisible { get; internal set; }
    public Hashtable CustomProperties { get; internal set; } = new Hashtable();
}

public class Room : RoomInfo
{
    /// <summary>
    /// Setting IsOpen here only changes the local value and sends nothing, unlike PUN, which sends
    /// the new value to the server for the room.
    /// </summary>
    public new bool IsOpen { get => base.IsOpen; set => base.IsOpen = value; }

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null) return;
        if (!PhotonNetwork.offlineMode) PhotonNetwork.Wire(propertiesToSet);
        PhotonNetwork.Send("OnPhotonCustomRoomPropertiesChanged", CustomProperties.Merge(propertiesToSet));
    }
}

public class RoomOptions
{
    public byte MaxPlayers;
    public bool IsVisible = true, IsOpen = true;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby;
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

public class ServerSettings
{
    public string AppID = "";
}

public enum CloudRegionCode { eu = 0, us = 1, asia = 2, jp = 3, none = 4, au = 5, usw = 6, sa = 7, cae = 8, kr = 9, @in = 10, ru = 11, rue = 12 }
