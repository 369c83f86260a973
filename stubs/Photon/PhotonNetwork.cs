// Stand-in for Photon PUN classic's PhotonNetwork, for one client: offline mode, and online an in-process server
// whose rooms the host fills (PhotonServer). Callbacks go to every script, as PUN sends them (online ones next frame).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class PhotonNetwork
{
    public const int MAX_VIEW_IDS = 1000;

    enum State { Disconnected, Connecting, Authenticating, ConnectedToMaster, JoinedLobby, Joined, Leaving }

    static State state;
    static bool isOffline;
    static RoomInfo currentRoom;
    static readonly List<PhotonPlayer> others = new List<PhotonPlayer>();
    static int masterId;
    static List<Action> pending = new List<Action>();
    static int generation;
    internal static readonly List<RoomInfo> serverRooms = new List<RoomInfo>();
    internal static readonly List<(string method, object target, object[] args)> sent = new List<(string, object, object[])>();
    static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
    static readonly Dictionary<int, int> lastSubId = new Dictionary<int, int>();
    static readonly Dictionary<(Type, string), MethodInfo[]> rpcMethods = new Dictionary<(Type, string), MethodInfo[]>();

    static PhotonNetwork()
    {
        Engine.FrameSystems += RunFrame;
        Engine.Resetting += Reset;
        Reset();
    }

    static void Reset()
    {
        state = State.Disconnected;
        isOffline = false;
        currentRoom = null;
        others.Clear();
        masterId = 0;
        pending = new List<Action>();
        generation++;
        serverRooms.Clear();
        sent.Clear();
        lastActor = 0;
        views.Clear();
        lastSubId.Clear();
        player = new PhotonPlayer(true, -1, "");
        AuthValues = null;
        sendRate = 20;
        autoCleanUpPlayerObjects = true;
    }

    // ---- the frame loop: answers arrive on the next frame ----
    static void Later(Action step)
    {
        int g = generation;
        pending.Add(() => { if (g == generation) step(); });
    }

    static void RunFrame()
    {
        var now = pending;
        pending = new List<Action>();
        foreach (var step in now) step();
    }

    static void Send(string message) => Engine.SendToAll(message);
    static void Send(string message, object arg) => Engine.SendToAll(message, arg);

    // ---- state ----
    public static PhotonPlayer player { get; private set; }
    public static string playerName { get => player.name; set => player.name = value; }
    public static AuthenticationValues AuthValues { get; set; }
    public static int sendRate { get; set; }
    public static bool autoCleanUpPlayerObjects { get; set; }

    public static bool offlineMode
    {
        get => isOffline;
        set
        {
            if (value == isOffline) return;
            if (value && connected) { Debug.LogError("Can't start OFFLINE mode while connected!"); return; }
            if (state != State.Disconnected) { generation++; state = State.Disconnected; }
            isOffline = value;
            currentRoom = null;
            others.Clear();
            player.ID = -1;
            if (value) Send("OnConnectedToMaster");
        }
    }

    public static bool connected => isOffline || (state != State.Disconnected && state != State.Connecting);
    public static bool connectedAndReady => isOffline || state == State.ConnectedToMaster || state == State.JoinedLobby || state == State.Joined;
    public static bool insideLobby => !isOffline && state == State.JoinedLobby;
    public static bool inRoom => currentRoom != null && (isOffline || state == State.Joined);
    public static bool isMasterClient => isOffline || (inRoom && masterId == player.ID);
    public static PhotonPlayer masterClient => isOffline ? player : inRoom ? playerList.FirstOrDefault(p => p.ID == masterId) : null;
    public static PhotonPlayer[] playerList => new[] { player }.Concat(others).ToArray();
    /// <summary>The network clock in seconds: the frame loop's real time.</summary>
    public static double time => Time.realtimeSinceStartup;
    public static int maxConnections => currentRoom?.maxPlayers ?? 0;
    public static int countOfRooms => isOffline || !connected ? 0 : serverRooms.Count;
    public static RoomInfo[] GetRoomList() => insideLobby ? serverRooms.Select(r => r.LobbyCopy()).ToArray() : new RoomInfo[0];

    // ---- connection ----
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (state != State.Disconnected)
        {
            Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + state);
            return false;
        }
        if (isOffline)
        {
            offlineMode = false;
            Debug.LogWarning("ConnectUsingSettings() disabled the offline mode. No longer offline.");
        }
        state = State.Connecting;
        Later(() =>
        {
            state = State.Authenticating;
            Send("OnConnectedToPhoton");
            Later(ToMaster);
        });
        return true;
    }

    // on the master server: OnConnectedToMaster, then the lobby is joined (autoJoinLobby) a frame later
    static void ToMaster()
    {
        state = State.ConnectedToMaster;
        Send("OnConnectedToMaster");
        Later(() =>
        {
            if (state != State.ConnectedToMaster) return;
            state = State.JoinedLobby;
            Send("OnJoinedLobby");
        });
    }

    public static void Disconnect()
    {
        if (isOffline)
        {
            isOffline = false;
            currentRoom = null;
            others.Clear();
            player.ID = -1;
            Send("OnDisconnectedFromPhoton");
            return;
        }
        if (state == State.Disconnected) return;
        generation++;
        LeaveServerRoom();
        state = State.Disconnected;
        Later(() => Send("OnDisconnectedFromPhoton"));
    }

    // ---- rooms ----
    static bool OnMaster(string operation)
    {
        if (state == State.ConnectedToMaster || state == State.JoinedLobby) return true;
        Debug.LogError(operation + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
        return false;
    }

    static bool OfflineRoom(string operation, string roomName, RoomOptions options)
    {
        if (currentRoom != null) { Debug.LogError(operation + " failed. In offline mode you still have to leave a room to enter another."); return false; }
        currentRoom = NewRoom(roomName, options);
        currentRoom.playerCount = 1;
        player.ID = 1;
        masterId = 1;
        others.Clear();
        Send("OnCreatedRoom");
        Send("OnJoinedRoom");
        return true;
    }

    static RoomInfo NewRoom(string roomName, RoomOptions options)
    {
        var room = new RoomInfo { name = roomName ?? "", maxPlayers = options?.maxPlayers ?? 0 };
        if (options?.customRoomProperties != null) foreach (var p in options.customRoomProperties) room.customProperties[p.Key] = p.Value;
        if (options?.customRoomPropertiesForLobby != null) room.lobbyProperties = options.customRoomPropertiesForLobby.ToArray();
        return room;
    }

    static RoomInfo FindRoom(string roomName) => serverRooms.FirstOrDefault(r => r.name == roomName);
    static bool HasSpace(RoomInfo r) => r.maxPlayers <= 0 || r.playerCount < r.maxPlayers;

    // joins a server room: a new one makes this client player 1 and master; in an existing one the others are there first
    static void Enter(RoomInfo room, bool created)
    {
        others.Clear();
        for (int id = 1; id <= room.playerCount; id++) others.Add(new PhotonPlayer(false, id, ""));
        if (created) serverRooms.Add(room);
        player.ID = room.playerCount + 1;
        masterId = created ? player.ID : 1;
        room.playerCount++;
        currentRoom = room;
        state = State.Joined;
        if (created) Send("OnCreatedRoom");
        Send("OnJoinedRoom");
    }

    static void LeaveServerRoom()
    {
        if (currentRoom != null && !isOffline)
        {
            currentRoom.playerCount--;
            if (currentRoom.playerCount <= 0) serverRooms.Remove(currentRoom);
        }
        currentRoom = null;
        others.Clear();
        player.ID = -1;
    }

    static object[] Failure(short code, string message) => new object[] { code, message };

    public static bool CreateRoom(string roomName)
    {
        if (isOffline) return OfflineRoom("CreateRoom", roomName, null);
        if (!OnMaster("CreateRoom")) return false;
        var name = string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName;
        Later(() =>
        {
            if (FindRoom(name) != null) Send("OnPhotonCreateRoomFailed", Failure(32766, "A game with the specified id already exist."));
            else Enter(NewRoom(name, null), true);
        });
        return true;
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (isOffline) return OfflineRoom("JoinOrCreateRoom", roomName, roomOptions);
        if (!OnMaster("JoinOrCreateRoom")) return false;
        if (string.IsNullOrEmpty(roomName)) { Debug.LogError("JoinOrCreateRoom failed. A roomname is required. If you don't know one, how will you join?"); return false; }
        Later(() =>
        {
            var room = FindRoom(roomName);
            if (room == null) Enter(NewRoom(roomName, roomOptions), true);
            else if (!room.open) Send("OnPhotonJoinRoomFailed", Failure(32764, "Game closed"));
            else if (!HasSpace(room)) Send("OnPhotonJoinRoomFailed", Failure(32765, "Game full"));
            else Enter(room, false);
        });
        return true;
    }

    public static bool JoinRandomRoom()
    {
        if (isOffline) return OfflineRoom("JoinRandomRoom", "offline room", null);
        if (!OnMaster("JoinRandomRoom")) return false;
        Later(() =>
        {
            var room = serverRooms.FirstOrDefault(r => r.open && HasSpace(r));
            if (room == null) Send("OnPhotonRandomJoinFailed", Failure(32760, "No match found"));
            else Enter(room, false);
        });
        return true;
    }

    public static bool LeaveRoom()
    {
        if (isOffline)
        {
            currentRoom = null;
            Send("OnLeftRoom");
            return true;
        }
        if (state != State.Joined)
        {
            Debug.LogWarning("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one. State: " + state);
            return false;
        }
        state = State.Leaving;
        Later(() =>
        {
            LeaveServerRoom();
            state = State.Authenticating;
            Send("OnLeftRoom");
            Later(ToMaster);
        });
        return true;
    }

    public static void SetPlayerCustomProperties(Hashtable customProperties)
    {
        if (customProperties == null)
        {
            customProperties = new Hashtable();
            foreach (var key in player.customProperties.Keys) customProperties[key] = null;
        }
        foreach (var p in customProperties)
        {
            if (!(p.Key is string)) continue;
            if (p.Value == null) player.customProperties.Remove(p.Key);
            else player.customProperties[p.Key] = p.Value;
        }
        if (inRoom) Send("OnPhotonPlayerPropertiesChanged", new object[] { player, customProperties });
    }

    // ---- instantiation and view ids ----
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group) =>
        Instantiate(prefabName, position, rotation, group, null);

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (!connected || !inRoom)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + state);
            return null;
        }
        return DoInstantiate(prefabName, position, rotation, group, data, player.ID);
    }

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (!connected || !inRoom)
        {
            Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + state);
            return null;
        }
        if (!isMasterClient)
        {
            Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not MasterClient.");
            return null;
        }
        return DoInstantiate(prefabName, position, rotation, group, data, 0);
    }

    static GameObject DoInstantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data, int owner)
    {
        var prefab = Resources.Load(prefabName, typeof(GameObject)) as GameObject;
        if (prefab == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
            return null;
        }
        int count = prefab.GetComponentsInChildren<PhotonView>(true).Length;
        if (count == 0)
        {
            Debug.LogError("Failed to Instantiate prefab:" + prefabName + ". Prefab must have a PhotonView component.");
            return null;
        }
        var ids = new List<int>();
        for (int i = 0; i < count; i++) ids.Add(AllocateViewId(owner, ids));
        var info = new PhotonMessageInfo(player, null);
        var go = Engine.Instantiate(prefab, position, rotation, clone =>
        {
            var pvs = clone.GetComponentsInChildren<PhotonView>(true);
            for (int i = 0; i < pvs.Length; i++)
            {
                SetViewId(pvs[i], ids[i]);
                pvs[i].group = group;
                pvs[i].instantiationData = data;
                pvs[i].instantiationId = ids[0];
            }
        });
        go.SendMessage("OnPhotonInstantiate", info, SendMessageOptions.DontRequireReceiver);
        return go;
    }

    static bool IdInUse(int id) => views.TryGetValue(id, out var v) && v;

    static int AllocateViewId(int owner, List<int> taken)
    {
        lastSubId.TryGetValue(owner, out var sub);
        for (int tries = 0; tries < MAX_VIEW_IDS - 1; tries++)
        {
            sub = sub % (MAX_VIEW_IDS - 1) + 1;
            int id = owner * MAX_VIEW_IDS + sub;
            if (IdInUse(id) || taken.Contains(id)) continue;
            lastSubId[owner] = sub;
            return id;
        }
        throw new Exception("AllocateViewID() failed. User " + owner + " is out of subIds, as all viewIDs are used.");
    }

    internal static void AssignSceneViewId(PhotonView view) => SetViewId(view, AllocateViewId(0, new List<int>()));

    internal static void SetViewId(PhotonView view, int id)
    {
        Unregister(view);
        view.rawViewId = id;
        view.ownerId = id / MAX_VIEW_IDS;
        if (id == 0 || view.gameObject == null || view.gameObject.isAsset) return;
        if (views.TryGetValue(id, out var listed) && listed && !ReferenceEquals(listed, view))
            Debug.LogError("PhotonView ID duplicate found: " + id + ". New: " + view + " old: " + listed + ". Maybe one wasn't destroyed on scene load?!");
        views[id] = view;
    }

    internal static void Unregister(PhotonView view)
    {
        if (views.TryGetValue(view.rawViewId, out var listed) && ReferenceEquals(listed, view)) views.Remove(view.rawViewId);
    }

    internal static PhotonView FindView(int viewID) => views.TryGetValue(viewID, out var v) && v ? v : null;

    public static void Destroy(PhotonView targetView)
    {
        if (targetView == null) { Debug.LogError("Destroy(targetPhotonView) failed, cause targetPhotonView is null."); return; }
        Destroy(targetView.gameObject);
    }

    public static void Destroy(GameObject targetGo)
    {
        if (targetGo == null) { Debug.LogError("Failed to 'network-remove' GameObject because it is null."); return; }
        var pvs = targetGo.GetComponentsInChildren<PhotonView>(true);
        if (pvs.Length == 0) { Debug.LogError("Failed to 'network-remove' GameObject because has no PhotonView components: " + targetGo.name); return; }
        var view = pvs[0];
        if (view.instantiationId < 1)
        {
            Debug.LogError("Failed to 'network-remove' GameObject because it is missing a valid InstantiationId on view: " + view + ". Not Destroying GameObject or PhotonViews!");
            return;
        }
        if (inRoom && !view.isMine)
        {
            Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor masterClient taking over for owner who left: " + view);
            return;
        }
        foreach (var pv in pvs) Unregister(pv);
        UnityEngine.Object.Destroy(targetGo);
    }

    // ---- host side: other players entering and leaving this client's room (a leaving master hands on to the lowest ID) ----
    static int lastActor;

    internal static PhotonPlayer OtherEnters()
    {
        lastActor = Math.Max(lastActor, playerList.Max(p => p.ID)) + 1;   // actor numbers aren't reused in a room
        var other = new PhotonPlayer(false, lastActor, "");
        others.Add(other);
        currentRoom.playerCount++;
        Send("OnPhotonPlayerConnected", other);
        return other;
    }

    internal static void OtherLeaves(int id)
    {
        var other = others.First(p => p.ID == id);
        others.Remove(other);
        currentRoom.playerCount--;
        if (id == masterId)
        {
            masterId = playerList.Min(p => p.ID);
            Send("OnMasterClientSwitched", masterClient);
        }
        Send("OnPhotonPlayerDisconnected", other);
    }

    // ---- RPCs: with one client only the local player receives anything ----
    static bool CanSend(string methodName)
    {
        if (!connected) { Debug.LogError("Cannot send messages when not connected. Either connect to Photon OR use offline mode!"); return false; }
        if (!inRoom) { Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all."); return false; }
        return true;
    }

    internal static void RPC(PhotonView view, string methodName, PhotonTargets target, object[] args)
    {
        if (!CanSend(methodName)) return;
        if (view.viewID < 1) { Debug.LogError("Illegal view ID:" + view.viewID + " method: " + methodName + " GO:" + view.gameObject.name); return; }
        sent.Add((methodName, target, args ?? new object[0]));
        // Every "All" target runs the method here at once, inside this call. In PUN, AllViaServer
        // and AllBufferedViaServer run it on this client only when the server echoes the call
        // back, so a caller that relies on that delay acts differently here.
        bool local = target == PhotonTargets.All || target == PhotonTargets.AllBuffered || target == PhotonTargets.AllViaServer
            || target == PhotonTargets.AllBufferedViaServer || (target == PhotonTargets.MasterClient && isMasterClient);
        if (local) ExecuteRpc(view, methodName, args ?? new object[0]);
    }

    internal static void RPC(PhotonView view, string methodName, PhotonPlayer target, object[] args)
    {
        if (!CanSend(methodName)) return;
        if (target == null) { Debug.LogError("RPC failed. Parameter player must not be null. Call was: " + methodName); return; }
        if (view.viewID < 1) { Debug.LogError("Illegal view ID:" + view.viewID + " method: " + methodName + " GO:" + view.gameObject.name); return; }
        sent.Add((methodName, target, args ?? new object[0]));
        if (target.ID == player.ID) ExecuteRpc(view, methodName, args ?? new object[0]);
    }

    static MethodInfo[] RpcMethods(Type type, string name)
    {
        if (!rpcMethods.TryGetValue((type, name), out var found))
            rpcMethods[(type, name)] = found = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(m => m.Name == name && m.IsDefined(typeof(PunRPC), true)).ToArray();
        return found;
    }

    static bool Fits(ParameterInfo[] ps, object[] args)
    {
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == null) continue;
            var p = ps[i].ParameterType;
            var a = args[i].GetType();
            if (!p.IsAssignableFrom(a) && !(p.IsEnum && Enum.GetUnderlyingType(p) == a)) return false;
        }
        return true;
    }

    static object[] Arguments(MethodInfo m, object[] args, PhotonMessageInfo info)
    {
        var ps = m.GetParameters();
        object[] call = null;
        if (ps.Length == args.Length && Fits(ps, args)) call = (object[])args.Clone();
        else if (ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo) && Fits(ps, args)) call = args.Append(info).ToArray();
        else if (ps.Length == 1 && ps[0].ParameterType == typeof(object[])) return new object[] { args };
        if (call != null)
            for (int i = 0; i < call.Length; i++)
                if (call[i] != null && ps[i].ParameterType.IsEnum && !ps[i].ParameterType.IsInstanceOfType(call[i])) call[i] = Enum.ToObject(ps[i].ParameterType, call[i]);
        return call;
    }

    static void ExecuteRpc(PhotonView view, string methodName, object[] args)
    {
        var info = new PhotonMessageInfo(player, view);
        bool named = false;
        int called = 0;
        foreach (var mb in view.GetComponents<MonoBehaviour>())
        {
            foreach (var m in RpcMethods(mb.GetType(), methodName))
            {
                named = true;
                var call = Arguments(m, args, info);
                if (call == null) continue;
                called++;
                object result;
                try { result = m.Invoke(mb, call); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
                if (result is IEnumerator routine) mb.StartCoroutine(routine);
            }
        }
        if (called > 0) return;
        var types = args.Length == 0 ? "" : string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name));
        if (!named)
            Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + methodName + "\" marked with the [PunRPC](C#) or @PunRPC(JS) property! Args: " + types);
        else
            Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + methodName + "\" that takes " + args.Length + " argument(s): " + types);
    }
}

/// <summary>Host side: the stand-in's server. Rooms added here are held by other players, as the lobby lists them.</summary>
public static class PhotonServer
{
    /// <summary>Adds a room that <paramref name="players"/> other players are in (0 maxPlayers: no limit); only the
    /// custom properties named in <paramref name="lobbyProperties"/> show in the lobby's list, as in PUN.</summary>
    public static RoomInfo AddRoom(string name, int players, int maxPlayers, Hashtable customProperties = null, string[] lobbyProperties = null)
    {
        var room = new RoomInfo { name = name ?? "", playerCount = players, maxPlayers = maxPlayers, lobbyProperties = lobbyProperties ?? new string[0] };
        if (customProperties != null) foreach (var p in customProperties) room.customProperties[p.Key] = p.Value;
        PhotonNetwork.serverRooms.Add(room);
        return room;
    }

    /// <summary>The server's rooms with all their custom properties (also the ones this client created).</summary>
    public static RoomInfo[] Rooms => PhotonNetwork.serverRooms.ToArray();

    /// <summary>Every RPC this client sent in a room, in order: method name, target (PhotonTargets or PhotonPlayer), arguments.</summary>
    public static IReadOnlyList<(string method, object target, object[] args)> Sent => PhotonNetwork.sent;

    /// <summary>Another player enters this client's room (OnPhotonPlayerConnected).</summary>
    public static PhotonPlayer PlayerEnters() => PhotonNetwork.OtherEnters();

    /// <summary>Another player leaves this client's room: if it was the master, the lowest ID left takes over
    /// (OnMasterClientSwitched); then OnPhotonPlayerDisconnected.</summary>
    public static void PlayerLeaves(int id) => PhotonNetwork.OtherLeaves(id);
}
