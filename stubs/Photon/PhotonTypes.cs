// Stand-in for Photon PUN classic's small types (PunRPC, PhotonTargets, PhotonPlayer, PhotonMessageInfo, PhotonStream,
// RoomInfo, RoomOptions, TypedLobby, AuthenticationValues, DisconnectCause) and ExitGames.Client.Photon.Hashtable.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon
{
    /// <summary>Photon's Hashtable: a dictionary whose indexer gives null for a missing key.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get => TryGetValue(key, out var v) ? v : null;
            set => base[key] = value;
        }
    }
}

/// <summary>Marks a method that PhotonView.RPC may call.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public enum DisconnectCause
{
    DisconnectByServerUserLimit = 1042, ExceptionOnConnect = 1023, DisconnectByServerTimeout = 1041,
    DisconnectByServerLogic = 1043, Exception = 1026, InvalidAuthentication = 32767, MaxCcuReached = 32757,
    InvalidRegion = 32756, SecurityExceptionOnConnect = 1022, DisconnectByClientTimeout = 1040, InternalReceiveException = 1039,
}

public class PhotonPlayer
{
    public readonly bool isLocal;
    public int ID { get; internal set; }
    public string name { get; set; } = "";
    public Hashtable customProperties { get; } = new Hashtable();

    public PhotonPlayer(bool isLocal, int actorID, string name)
    {
        this.isLocal = isLocal;
        ID = actorID;
        this.name = name ?? "";
    }

    public static PhotonPlayer Find(int ID) => PhotonNetwork.playerList.FirstOrDefault(p => p.ID == ID);
    public override string ToString() => "#" + ID.ToString("00") + " '" + name + "'";
}

public struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public readonly PhotonView photonView;

    public PhotonMessageInfo(PhotonPlayer player, PhotonView view)
    {
        sender = player;
        photonView = view;
    }
}

/// <summary>The data of OnPhotonSerializeView: written by the owner, read by the others.</summary>
public class PhotonStream
{
    readonly bool write;
    readonly List<object> data;
    int next;

    public PhotonStream(bool write, object[] incomingData)
    {
        this.write = write;
        data = incomingData == null ? new List<object>() : new List<object>(incomingData);
    }

    void Pass<T>(ref T value)
    {
        if (write) data.Add(value);
        else if (next < data.Count) value = (T)data[next++];
    }
    /// <summary>
    /// This stub can only serialize int, float, Vector3 and Quaternion, and has no isWriting,
    /// SendNext or ReceiveNext. PUN's PhotonStream has all of those, plus Serialize overloads for
    /// other types such as bool, string and Vector2.
    /// </summary>
    public void Serialize(ref int value) => Pass(ref value);
    public void Serialize(ref float value) => Pass(ref value);
    public void Serialize(ref Vector3 value) => Pass(ref value);
    public void Serialize(ref Quaternion value) => Pass(ref value);
}

/// <summary>A room as the lobby lists it (name, players, custom properties).</summary>
public class RoomInfo
{
    internal string[] lobbyProperties = new string[0];
    internal bool open = true;

    public string name { get; internal set; } = "";
    public int playerCount { get; internal set; }
    public int maxPlayers { get; internal set; }
    public Hashtable customProperties { get; } = new Hashtable();

    // the room as the lobby shows it: only the properties listed for the lobby
    internal RoomInfo LobbyCopy()
    {
        var copy = new RoomInfo { name = name, playerCount = playerCount, maxPlayers = maxPlayers, open = open, lobbyProperties = lobbyProperties };
        foreach (var key in lobbyProperties) if (customProperties.ContainsKey(key)) copy.customProperties[key] = customProperties[key];
        return copy;
    }
    public override string ToString() => "Room: '" + name + "' " + playerCount + "/" + maxPlayers;
}

public class RoomOptions
{
    public byte maxPlayers;
    public Hashtable customRoomProperties;
    public string[] customRoomPropertiesForLobby = new string[0];
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

public class AuthenticationValues
{
    public string UserId { get; set; }
    public AuthenticationValues() { }
    public AuthenticationValues(string userId) { UserId = userId; }
}
