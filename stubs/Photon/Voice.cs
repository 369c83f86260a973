// Stand-in for Photon Voice (PUN classic era): PhotonVoiceNetwork, PhotonVoiceRecorder, PhotonVoiceSpeaker. No audio is
// captured or played: with one client no voice arrives, and nothing is heard from the (absent) microphone.
using UnityEngine;
using ExitGames.Client.Photon.LoadBalancing;

namespace ExitGames.Client.Photon.LoadBalancing
{
    public enum ClientState
    {
        Uninitialized, PeerCreated, Queued, Authenticated, JoinedLobby, DisconnectingFromMasterserver, ConnectingToGameserver,
        ConnectedToGameserver, Joining, Joined, Leaving, DisconnectingFromGameserver, ConnectingToMasterserver,
        QueuedComingFromGameserver, Disconnecting, Disconnected, ConnectedToMaster, ConnectingToNameServer,
        ConnectedToNameServer, DisconnectingFromNameServer, Authenticating,
    }
}

/// <summary>The voice client: connects over the next frame and joins the voice room while PUN is in an online room.</summary>
public static class PhotonVoiceNetwork
{
    static ClientState state = ClientState.PeerCreated;

    static PhotonVoiceNetwork()
    {
        Engine.FrameSystems += Update;
        Engine.Resetting += () => state = ClientState.PeerCreated;
    }

    public static ClientState ClientState => state;

    public static bool Connect()
    {
        if (state != ClientState.PeerCreated && state != ClientState.Disconnected) return false;
        state = ClientState.ConnectingToMasterserver;
        return true;
    }

    public static void Disconnect() => state = ClientState.Disconnected;

    static void Update()
    {
        bool roomOnline = PhotonNetwork.inRoom && !PhotonNetwork.offlineMode;
        if (state == ClientState.ConnectingToMasterserver) state = ClientState.ConnectedToMaster;
        else if (state == ClientState.ConnectedToMaster && roomOnline) state = ClientState.Joined;
        else if (state == ClientState.Joined && !roomOnline) state = ClientState.ConnectedToMaster;
    }
}

/// <summary>The local player's microphone sender. With voice detection on, nothing is detected (no microphone here).</summary>
public class PhotonVoiceRecorder : MonoBehaviour
{
    public bool Detect { get; set; }
    public bool Transmit { get; set; }
    public bool IsTransmitting => isActiveAndEnabled && Transmit && !Detect && PhotonVoiceNetwork.ClientState == ClientState.Joined;
}

/// <summary>Plays a remote player's voice: with one client none arrives.</summary>
public class PhotonVoiceSpeaker : MonoBehaviour
{
    public bool IsPlaying => false;
}
