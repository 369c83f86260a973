/*
 * Keeps clients aware that the multiplayer host is alive. The master client sends a ping RPC to
 * everyone every pingTime seconds, and each non-master shows a not-responding image if no ping
 * arrives within maxAllowedDelayFromMaster. When a player joins, the master's hello RPC reaches
 * only that player and lets GameManager continue its start. setID starts the ping loop;
 * pauseMaster or masterPaused end it.
 */
using UnityEngine;
using System.Collections;

public class MasterManager : Photon.MonoBehaviour
{
    /// <summary>
    /// Name of the RPC sayHelloFromMaster sends to everyone with the room's maximum connection
    /// count.
    /// </summary>
    const string rtLastID = "rtLastID";

	private static MasterManager s_Instance = null;

	public GUIText guimsg;
	
	public int masterID = 0;
	
	private float lastPingFromMaster;
	
	private bool gotFirstPingFromMaster=false;

	public GameObject hudimageNotResponding;
	public GameObject hudimageMasterClient;
	public GameObject hudimageMultiPlayer;

    // if we get paused, this will represent how long we were paused.
    public float timeStalled = 0;


	/// <summary>
	/// Seconds without a ping before a client flags the master; with pingTime 3 that is more than
	/// two missed pings.
	/// </summary>
	public float maxAllowedDelayFromMaster = 7;	
	public bool isActive=true;
	
	/// <summary>
	/// True until the warning has fired, so the warning shows once per silence; the next ping sets
	/// it again.
	/// </summary>
	private bool havepings=true;
	public float pingTime=3;
	
	private string state="init";
	
	public static MasterManager instance 
	{
		get 
		{
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof (MasterManager)) as MasterManager;
			}

			if (s_Instance == null)
			{
				GameObject go = new GameObject ("MasterManager");
				s_Instance = go.AddComponent(typeof (MasterManager)) as MasterManager;
			}
			
			return s_Instance;
		}
	}

	// The ID and hello messages go through this object's own PhotonView.
	public PhotonView PView { get { return photonView; } }

    void Start()
    {
        hudimageNotResponding.active = false;
        hudimageMasterClient.active = false;
        hudimageMultiPlayer.active = false;
        lastPingFromMaster = Time.time;
    }

    public void startUp(){
		// Puts this view's messages in interest group 101 before pings start.
		PView.group = 101;
        showImage();
        lastPingFromMaster = Time.time;
        setID();
	}

    public void reqID(string clientName, int oldID)
    {
    }

    public void sayHelloFromMaster(int playerID)
    {
		if (!PhotonNetwork.isMasterClient)
			return;

		// Player ID 1 sets wasMasterClient true on this master and any other ID sets it false; the
		// targeted hello then lets only that player's GameManager finish connecting.
		if(playerID==1)
			GameManager.instance.wasMasterClient=true;
		else
			GameManager.instance.wasMasterClient=false;
	
		PView.RPC(rtLastID, PhotonTargets.All, PhotonNetwork.maxConnections);
		photonView.RPC("rpc_sayHelloFromMaster",PhotonTargets.Others, playerID);
    }

    public void sendLastID(string clientName)
    {
    }

    public void respondToID(int playerID, int maxID)
    {
    }

    public void sendRTLastID()
    {
    }

    public void respondToRTID(int playerID, int lastID)
    {
    }

    void showImage()
    {
        hudimageMasterClient.active = false;
        hudimageMultiPlayer.active = false;
		// The nested ifs have no braces, so the else belongs to the master test: in multiplayer
		// while connected, the master shows the master image and others the multiplayer image.
		if(photonVars.instance.gameMode == "MultiPlayer")
        if (PhotonNetwork.connected)
            if (PhotonNetwork.isMasterClient)
                hudimageMasterClient.active=true;
            else
                hudimageMultiPlayer.active=true;
    }
    public void setID(){
		// Only the master in multiplayer records its ID and starts pinging; the images refresh
		// either way.
		if(photonVars.instance.gameMode == "MultiPlayer")
		if (PhotonNetwork.isMasterClient)
		{
			masterID=PhotonNetwork.player.ID;
			state="active";
			StartCoroutine("sendping");
		}
		
		showImage();
	}
	
	IEnumerator sendping()
	{
		// The loop continues only while connected, in a room, master and in state active;
		// pauseMaster's paused state ends it at the next pass.
		if (PhotonNetwork.connected && PhotonNetwork.inRoom && PhotonNetwork.isMasterClient && state=="active")
		{	
			photonView.RPC("rpc_sendping",PhotonTargets.All,1);
			yield return new WaitForSeconds(pingTime);
			StartCoroutine("sendping");
		}
	}
		
	[PunRPC]
	void rpc_sendping(int val)
	{
		
		
		// Each ping resets the silence timer and hides the not-responding image.
		lastPingFromMaster=Time.time;
		guimsg.text="got ping from master at "+Time.time;
		havepings=true;
        hudimageNotResponding.active=false;
	}
	
	void Update()
	{
		// Only non-master clients in multiplayer check, and only while isActive.
		if(photonVars.instance.gameMode == "MultiPlayer")
		if (isActive && PhotonNetwork.isMasterClient==false && Time.time>lastPingFromMaster+maxAllowedDelayFromMaster && havepings)
        {
            havepings=false;
            print ("WARNING: PlayerID"+PhotonNetwork.player.ID+" got no ping from master!!!");
            guimsg.text ="WARNING: PlayerID"+PhotonNetwork.player.ID+" got no ping from master!!!";
            hudimageNotResponding.active=true;
        }
		
	}
	
	public void masterPaused(){
        StopCoroutine("sendping");
    }
    public void exit()
    {
    }
	
	public void setMessage(string themsg){
	}
	void dd (string msg){
		print (msg);
	}

		[PunRPC]
		void rpc_sayHelloFromMaster(int pid)
		{
			// Sent to all others, but only the player whose ID matches reacts.
			if (PhotonNetwork.player.ID==pid){
				GameManager.instance.OnConnectedWithMaster();
			}
		}
		
		
		public void pauseMaster()
		{
			state="paused";
		
		}
}
