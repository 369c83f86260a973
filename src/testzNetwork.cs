/*
 * Keeps a zombie's state and pose in step across Photon clients. activate or reactivate puts it in
 * "normal". In multiplayer, the master client then sends its position and rotation on a random
 * interval, and the other clients snap to them. setState broadcasts state changes, and "dead"
 * starts a timer that later moves the master to "reactivating".
 */
using UnityEngine;

public class testzNetwork : Photon.MonoBehaviour {

	public int health =1000;
	private float deadTimeCount;
	public float deadTime=5.0f;
	public GameObject damagedModel;
	public GameObject healthyModel; 
	private string usegun=string.Empty;
	private Quaternion lookRot;
	public bool predictMovement=true;
	
	private Vector3 realPosition = Vector3.zero;
	private Quaternion realRotation = Quaternion.identity;
	
	private bool gotFirstUpdate = false;
	public float poslerptime=3.0f;
	public float rotlerptime=3.0f;
	Vector3 syncPosition = Vector3.zero;
	Vector3 syncVelocity = Vector3.zero;
	public Transform center;
	
	
	Vector3 syncStartPosition = Vector3.zero;
	Vector3 syncEndPosition = Vector3.zero;
	Quaternion syncRotation = Quaternion.identity;
	float syncDelay = 0;
	float syncTime = 0;
	float lastSyncTime;
	PhotonView PV;
	public string state="init";
	private string laststate="init";
	public float speed=0.1f;
	public float sendingTime = 3.0f;
	public float timechange;
	private float timechangeCount;
	private Transform tr;
	private float sendingTimeCount;
	private bool firstTime = true;
	/// <summary>
	/// Makes the first update in the normal state send at once instead of waiting a full interval.
	/// </summary>
	private bool forceFirstSync = true;
	
	private Vector3 pos;
	private bool haveUpdate;
	private string ctarget = string.Empty;
	private int cwaypoint;
	private int cplayerid;
	private AudioSource[] sounds;
		public void activate(){
		if( PhotonNetwork.isMasterClient ) {
			timechangeCount = Time.time + timechange;
			// Each activation draws a new interval between 5.5 and 10.5 s; with 7.2 s, the next
			// send falls due at Time.time + 7.2.
			sendingTime = Random.Range( 5.5f , 10.5f );
			sendingTimeCount = Time.time + sendingTime;
		}
		forceFirstSync = true;
		
		state = "normal";
		gameObject.active = true;
		print("just activated zombie...");
	}
	
	public void reactivate(){
		sendingTime = Random.Range( 5.5f , 10.5f );
		sendingTimeCount = Time.time + sendingTime;
		forceFirstSync = true;
		
		// Restores full health and goes through setState, so the return to normal reaches every
		// client.
		health = 1000;
		gameObject.active = true;
		setState("normal");
		print("RECACTIVEATE ZOMBIE, ROT="+transform.rotation+", local rot="+transform.localRotation);
	}
	
	void Awake(){
		sounds = GetComponents <AudioSource>();
	}

	
	
	// Use this for initialization
	void Start () {
		tr = transform; //cache 
		syncRotation=Quaternion.identity;

	}
	
	
	
	
	void Update () {

		if(state=="init"){return;}

		switch(state){
		case "init":
			return;

		case "normal":
			moveObjectNormal();

			if(photonVars.instance.gameMode=="MultiPlayer"){
				if( PhotonNetwork.isMasterClient ) {
					// Non-master clients never send here; they only receive rpc_syncState.
					if(  Time.time > sendingTimeCount  ||  forceFirstSync    ) {
						forceFirstSync=false;
						sendingTimeCount = Time.time + sendingTime;
						print( "zombie.update master send ship pos...");
						ctarget = "p";
						cwaypoint = 1;
						cplayerid = 1;
						// ctarget, cwaypoint and cplayerid are fixed at "p", 1 and 1, and
						// receivers only log them while applying the position and rotation.
						photonView.RPC("rpc_syncState" , PhotonTargets.Others , transform.position , transform.rotation , ctarget , cwaypoint , cplayerid );
					}
				}
			}
			break;
		case "dead":
			if(PhotonNetwork.isMasterClient){
				// With deadTime 5 and a death at Time.time 20, the master sinks the body until 25
				// and then switches to reactivating, while other clients keep sinking.
				if(Time.time > deadTimeCount){
					state="reactivating";
				}
				else{
					moveObjectSinking();
				}
			}
			else{moveObjectSinking();}
			break;
		}

	}
	
	[PunRPC]
	void rpc_syncState(Vector3 pos , Quaternion rot , string ctarget , int cwaypoint , int cplayerid  ){
		print("RPC:zombie.rpc_syncState: target="+ctarget+" wp="+cwaypoint+" chase player id="+cplayerid );
		transform.position = pos;
		transform.rotation = rot;
	}

	void moveObjectNormal(){

	}
	void moveObjectSinking(){
		
	}
	
	public void setState(string thestate){
		state = thestate;
		// Targets All, so the sender also runs rpc_setState and sets its state and dead timer
		// again from the same value.
		photonView.RPC("rpc_setState" , PhotonTargets.All , state );
		if(state=="dead"){
			deadTimeCount = Time.time + deadTime;}
	}
	
	[PunRPC]
	void rpc_setState(string thestate){
		state = thestate;
		print("RPC zombie.rpc_setstate state ="+state);
		if(state=="dead"){
			deadTimeCount = Time.time + deadTime;}
	}
	
}
