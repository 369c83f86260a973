using UnityEngine;

public class NetworkObject : Photon.MonoBehaviour
{
	private Vector3 realPosition=new Vector3(0,0,0);//The position we received from the network
	private Quaternion realRotation=new Quaternion(0,0,0,0);//The rotation we received from the network
	private bool gotFirstUpdate=false;//Whether or not we received one yet
	private Quaternion syncRotation;
	
	private float syncDelay = 0f;
	private float syncTime = 0f;
	private float lastSyncTime = 0f;
    private float deadTime = 5f;
    private float deadTimeCount = 0f;
    public GameObject model; //this is the child object that has the mesh renderer on it so we can color it.
	
	private PhotonView PV;
    public float timechange;
    private float timechangeCount;
    private Transform tr;
    private float sendingTimeCount;
    Vector3 pos;
    bool haveUpdate;

    public bool predictMovement = true;
    public float poslerptime = 3; //time it takes to lerp to new position.  should be smaller!
    public float rotlerptime = 3;
    public float speed=0.1f;
    bool forceFirstSync = false;

    Vector3 syncPosition = Vector3.zero;
    Vector3 syncVelocity = Vector3.zero;
    Vector3 syncStartPosition = Vector3.zero;
    Vector3 syncEndPosition = Vector3.zero;

    public string state = "init";
    string laststate = "init";
    int intColor = 1;

    public float sendingTime = 3; // how long between syncs normally

    bool firstTime = true;

	void Awake()
	{
    }
	void Start()
	{
        tr = transform;
        print("network object is on " + gameObject.name);
        state = "normal";
	}

    public void activate()
    {
        timechangeCount = Time.time + timechange;
        sendingTimeCount = Time.time + sendingTime;
        forceFirstSync = true;
        intColor = 1;
        setColor();
        setState("normal");
    }
    public void reactivate()
    {
        sendingTimeCount = Time.time + sendingTime;
        forceFirstSync = true;
        setState("normal");
    }

    void Update()
    {
        if (state == "init")
            return;

        #region Master Client
        // I only send the state if I am the master client.  We could have the sx spider be a dumb client, but 
        // we need spiders to do attacks every now and then, which is something we can also do from the master client
        switch (state)
        {
            case "init":
                return;

            // this is the standard sx spider movement
            case "normal":
                // do not synch or jump dead if paused
                if (GameManager.instance.masterLostFocus)
                {
                    return;
                }

				if(photonVars.instance.gameMode == "MultiPlayer")
                if (PhotonNetwork.isMasterClient)
                {
                    // we will move the object in a pretend fashion based on what should be going on with it
                    // if it would be close enough to the actual object if I did this.
                    moveObjectNormal();

                    if (Time.time > sendingTimeCount || forceFirstSync)
                    {
                        forceFirstSync = false;
                        sendingTimeCount = Time.time + sendingTime;

                        // color randomization here.
                        if (Random.Range(0, 100) > 98)
                        {
                            intColor = Random.Range(1, 5);
                            setColor();
                        }

                        photonView.RPC("rpc_syncState", PhotonTargets.Others, transform.position, transform.rotation, intColor);
                    }
                }
                break;

                // while dead we rotate slowly until some time limit, which is when we go to the
                // reactivating state.
            case "dead":

                if (PhotonNetwork.isMasterClient)
                {
                    // once we have exhausted our dead time, set a reactivating state
                    if (Time.time > deadTimeCount)
                    {
                        state = "reactivating";
                    }
                    else
                    {
                        moveObjectSinking();
                    }
                }
                else
                {
                    moveObjectSinking();
                }
                break;
        }
        #endregion

    }

	#region RPCs
    // RPC that all clients should be calling.
    [PunRPC]
	void rpc_syncState(Vector3 pos, Quaternion rot, int theColor)
	{
		transform.position=pos;
        transform.rotation=rot;
        if (intColor!=theColor)
        {
            intColor=theColor;
            setColor();
        }
	}
	#endregion

	#region Movement
	void moveObjectNormal()
    {
        transform.Rotate(0,10 * Time.deltaTime,0);
    }

    // the object is rotated real slow
    void moveObjectSinking()
    {
        transform.Rotate(0, 2 * Time.deltaTime, 0);
    }
	#endregion

	#region state manager
        public void setState(string thestate)
        {
            state = thestate;
            photonView.RPC("rpc_setState", PhotonTargets.All, state);

            if (state == "dead")
            {
                deadTimeCount = Time.time + deadTime;
            }
        }

        [PunRPC]
        void rpc_setState(string thestate)
        {
            state = thestate;
            setColor();
        }
        

        void setColor()
        {
            switch (intColor)
            {
                case 1:
                    model.GetComponent<Renderer>().material.color = Color.green; 
                    break;

                case 2:
                    model.GetComponent<Renderer>().material.color = Color.red;
                    break;

                case 3:
                    model.GetComponent<Renderer>().material.color = Color.blue;
                    break;

                case 4:
                    model.GetComponent<Renderer>().material.color = Color.black;
                    break;
            }
        }

        void dbug(string msg)
        {
            Debug.Log(msg);
        }
	#endregion

	

	
}
