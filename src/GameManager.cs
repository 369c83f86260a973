/*
 * Runs a play session from boot to exit. It connects through Photon: single player uses an offline
 * room, and multiplayer goes through the lobby and then a named or random room. Clients then wait
 * for the master client's hello and for the inventory, after which the local player is spawned and
 * wired up. Per-frame input, gun fire, vehicles and death follow. Progress is held in the string
 * field state, which Update switches on, setgameState changes along with the HUD screen, and other
 * scripts read. Most waits are coroutines that restart themselves by name, so StopCoroutine with
 * that same name ends a loop. Other managers reach this one through the static instance property.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class GameManager : MonoBehaviour {

	/// <summary>
	/// Per-gun tuning for fireGun, matched when the held item's name contains GunName; the first
	/// matching entry wins and later ones are never checked.
	/// </summary>
	public GunProperties[] GunProps;
	private static GameManager s_Instance;
	/// <summary>
	/// Counts waitForInventory polls, one per second; once it passes waitforinvMax the start is
	/// abandoned and the player goes back to the menu.
	/// </summary>
	private int waitforinv;
	public int waitforinvMax;
	public bool testing;
	public GameObject playerPrefab;
	public GameObject testingObjects;
	public GameObject playerCarCollider;
	public GameObject remoteCollider;
	public GameObject[] underWaterEffects;
	public GameObject reticle;
	public GameObject testz;
	public GameObject seafloor;
	public GameObject waterLQ;
	public GameObject waterHQ;
	public GameObject mist;
	public GUIText gmsg;
	public GUIText gmsg2;
	public float waterLevel;
	private float lostFocusTime;
	public bool haveVehicles;
	private bool showingbanner;
	public GameObject turd;
	public Transform currentVehicle;
	public GameObject currentRemotePlayer;
	public int currentRemoteCount;
	public bool IABpurchasing;
	private int contactHostTrys;
	private bool fireButtonDown;
	public GameObject firePointGO;
	public GameObject rightHandTrigger;
	public bool multi;
	private SmoothFollowCS smoothFollowCS;
	private SmoothFollowCSNew smoothFollowCSNew;
	private LocalPlayerMove lmove;
	private playerCollisions pCollisions;
	public LayerMask firstPersonCameraCullMask;
	public GameObject firepoint;
	public ParticleSystem PSgunshotSmoke;
	public bool usingScope;
	public bool incar;
	private bool nearVehicle;
	private bool downonleft;
	private bool downonright;
	private bool downonbutton;
	private float fireSlowDown;
	public GameObject spawnBox1;
	private Transform camfocus;
	private int xxx;
	private float timeStarted;
	public GameObject SoundManagerListener;
	private int disconnectTrys;
	private Vector2 scrollPosition;
	private bool paused;
	private bool showingAd;
	private bool showingPurchase;
	private bool showingGoogle;
	private bool pendingMasterLostFocus;
	public bool masterLostFocus;
	private int masterLostFocusCount;
	private bool killingMasterClient;
	public bool wasMasterClient;
	public bool connectedWithMaster;
	public bool escapePressed;
	public bool haveInventory;
	public bool haveZombies;
	public bool haveCreatedPlayer;
	public bool haveBackPackInventory;
	public bool freezeTimeOnMenus;
	public float leftvert;
	public float lefthorz;
	public float rightvert;
	public float righthorz;
	private float rpadupdown;
	private float rpadleftright;
	private bool restartingMission;
	public LayerMask inventoryLayer;
	public LayerMask scopeAimAtLayers;
	public bool showingScope;
	public GameObject camFog;
	public bool animControls;
	private int leftFingerId;
	private int rightFingerId;
	private int lastLeftFingerId;
	private int lastRightFingerId;
	private bool didTapButton;
	public bool modalScreens;
	public GameObject steerLeftOutline;
	public GameObject steerLeftPad;
	public GameObject steerRightOutline;
	public GameObject steerRightPad;
	private Vector3 outlinePosLeft;
	private Vector3 outlinePosRight;
	private float screenw;
	public Camera cameraHud;
	public Camera cameraMain;
	public GameObject playerCameraFirstPerson;
	public GameObject playerCameraThirdPerson;
	public GameObject cameraThirdPerson;
	public GameObject cameraFirstPerson;
	public GameObject cameraScope;
	public GameObject cameraCar;
	public GameObject cameraDie;
	public Camera cameraFog;
	public Camera cameraRadar;
	private bool radar;
	private GameObject[] radarObs;
	public GameObject radarObject;
	public float timeRadar;
	private float timeRadarCount;
	public GameObject scope;
	public GameObject hudFrame;
	public GameObject hudscreenPause;
	public GameObject hudscreenDisconnected;
	public GameObject hudscreenOptions;
	public GameObject hudscreenSettings;
	public GameObject hudscreenInventory;
	public GameObject hudscreenDead;
	public GameObject hudscreenPlayers;
	public GameObject hudFireLeft;
	public GameObject hudFireRight;
	public GameObject hudControls;
	public GameObject hudScope;
	public GameObject scopeAimer;
	public GameObject hudNonScopeButtons;
	public TextMesh scopeText;
	private GameObject scopeTarget;
	public GameObject hudGui;
	public GameObject hudsubzone;
	public Color loliteButtonColor;
	private bool tweeningscope;
	public GameObject snow;
	public float camclip;
	private Rigidbody rb;
	private Transform tr;
	private CharacterController playercc;
	private Vector3 moveDirection;
	public GameObject player;
	public GameObject blackFader;
	private Vector3 vtemp;
	private RaycastHit hit;
	private float tapposx;
	private Ray touchRay;
	private RaycastHit touchHit;
	private Vector2 touchPosition;
	private bool tap;
	private string tapButtonName;
	private GameObject tapGO;
	private GameObject tapPendingGO;
	private GameObject[] hudButtons;
	private GameObject[] hudCheckboxes;
	private GameObject[] hudRadioButtons;
	/// <summary>
	/// Absolute Time.time before which fireGun does nothing; each shot pushes it forward by either
	/// coolDownTime or the gun's FireCooldown.
	/// </summary>
	public float coolDownCount;
	public float coolDownRight;
	private float timeStartDelayCount;
	public int timesPlayed;
	public float timeConnect;
	private float timeConnectCount;
	private int connectTrys;
	public float deadTime;
	private float deadTimeCount;
	private float delayActivateRemoteCount;
	public string dieReason = "EATEN BY ZOMBIES.";
	private string carFocusMode = "third";
	private string pauseReason = "";
	public bool showZombies = true;
	public float showaddelay = 20f;
	/// <summary>
	/// Absolute time after which the banner ad is tried once; bootUpComplete overwrites it with
	/// boot time plus 10 s, so the initial value only holds before boot.
	/// </summary>
	private float showaddelaycount = 20f;
	/// <summary>
	/// -1 means not seated; OnResultRequestSeat sets the car index and OnResultRequestLeaveSeat
	/// puts -1 back only after it has used the index.
	/// </summary>
	public int currentCarNumber = -1;
	public string currentDriveState = "";
	/// <summary>
	/// Car whose trigger the player is standing in, or -1 when none; getInOutCar asks for a seat in
	/// this car.
	/// </summary>
	public int pendingCarNumber = -1;
	public string currentRemoteSeat = "";
	public bool startJump = true;
	/// <summary>
	/// connectToPhoton keeps trying while connectTrys is at most 19, so it makes 20 attempts 0.5 s
	/// apart (about 10 s) before falling back to the menu.
	/// </summary>
	private int maxConnectTrys = 19;
	/// <summary>
	/// waitForHelloFromMaster counts before testing, so the 20th call gives up after 19 one-second
	/// waits.
	/// </summary>
	private int maxContactHostTrys = 19;
	public bool onDrivableSurface = true;
	public float forwardSpeed = 10000f;
	public float rotateSpeed = 100f;
	public string camMode = "";
	public string camModeCar = "thirdperson";
	private Vector3 camPos = new Vector3(0f, 1.2f, 0f);
	/// <summary>
	/// Farthest the on-screen pad may move from where the touch began, in HUD world units; stick
	/// values are offsets divided by this, so they fall between -1 and 1.
	/// </summary>
	public float touchpadTravel = 1.5f;
	/// <summary>
	/// Z given to touch points after converting them to HUD world space, so both pads sit at one
	/// fixed depth in front of the HUD camera.
	/// </summary>
	public float touchzpos = -2f;
	private Vector3 touchstartleft = Vector3.zero;
	private Vector3 touchstartright = Vector3.zero;
	public string holdItemName = "";
	public string holdItemGroup = "";
	private string platform = "";
	public int testPlayer = -1;
	/// <summary>
	/// Selects the startpoint branch; it is separate from state, which holds the live mode read by
	/// Update and by other scripts.
	/// </summary>
	private string gameState = "boot";
	private string guiState = "none";
	public string state = "boot";
	private string laststate = "";
	private float buttonHeight = 90f;
	/// <summary>
	/// masterOutOfFocus counts once per second and disconnects when the count exceeds this, so with
	/// 10 that happens on the 11th tick, about 11 s after focus is lost.
	/// </summary>
	public int maxMasterLostFocusCount = 10;
	public float fadeControlTime = 1f;
	public float radarHeight = 1500f;
	private int scopeZoom = 1;
	/// <summary>
	/// Short lockout set at the start of every fireGun call; it is the only one that applies when
	/// ammo is empty, and otherwise gun.FireCooldown replaces it.
	/// </summary>
	public float coolDownTime = 0.1f;
	public float timeStartDelay = 1f;
	public float checkPhotonTime = 1f;
	private string prevState = "";
	public int missionNumber = 1;
	public float delayActivateRemote = 3f;

	/// <summary>
	/// Lazy singleton lookup. The first call searches the scene; if no GameManager exists it adds a
	/// bare one to a new object, and every inspector reference on that one is null.
	/// </summary>
	public static GameManager instance {
		get {
			if (s_Instance == null) {
				s_Instance = FindObjectOfType(typeof(GameManager)) as GameManager;
			}
			if (s_Instance == null) {
				GameObject managerObject = new GameObject("GameManager");
				s_Instance = managerObject.AddComponent(typeof(GameManager)) as GameManager;
				Debug.Log("Could not locate an GameManager object.  AManager was Generated Automaticly.");
			}
			return s_Instance;
		}
	}

	void Awake() {
		// The buttons are cached here because loliteButtons walks these arrays;
		// FindGameObjectsWithTag returns only objects active at this moment.
		hudButtons = GameObject.FindGameObjectsWithTag("hudbtn");
		hudCheckboxes = GameObject.FindGameObjectsWithTag("hudcheckbox");
		hudRadioButtons = GameObject.FindGameObjectsWithTag("hudradiobutton");
		hud.instance.showLoadingScreen();
		cameraHud.gameObject.active = true;
		loliteButtons();
	}

	void Start() {
		// Half the screen width in pixels, divided as integers, so a 1081-pixel screen gives 540;
		// touches left of it drive the move pad and touches right of it the look pad.
		screenw = Screen.width / 2;
		hideSteeringLeft();
		hideSteeringRight();
		cameraThirdPerson.active = false;
		cameraFirstPerson.active = false;
		cameraScope.active = false;
		cameraCar.active = false;
		cameraDie.active = false;
		// Waits for every second vertical blank, for example 30 frames per second on a 60 Hz
		// display.
		QualitySettings.vSyncCount = 2;
		hud.instance.setLoadingMessage("Booting up...");
		bootUp();
	}

	void bootUp() {
		state = "boot";
		StartCoroutine("waitForBoot");
	}

	/// <summary>
	/// Polls until aa.instance.bootsequence is 1. WaitForSeconds(0) yields for a frame, and each
	/// poll then starts a fresh copy of this coroutine by name.
	/// </summary>
	IEnumerator waitForBoot() {
		if (aa.instance.bootsequence == 1) {
			bootUpComplete();
		} else {
			yield return new WaitForSeconds(0f);
			StartCoroutine("waitForBoot");
		}
	}

	void bootUpComplete() {
		hud.instance.setLoadingMessage("Loading interface...");
		aa.instance.gameLevel = "main";
		platform = aa.instance.platform;
		// The banner becomes due 10 s after boot. gameState must be set before startpoint is
		// called because startpoint switches on it.
		showaddelaycount = Time.time + 10f;
		timeStarted = Time.time;
		gameState = "start";
		state = "start";
		startpoint();
	}

	void Update() {
		// These states skip all per-frame work, including the escape and menu keys.
		if (state == "loading level" || state == "exit" || state == "paused") {
			return;
		}
		// GetKey is true on every frame the key is held, so pressEscape and pressMenu repeat for
		// as long as the key stays down.
		if (Input.GetKey(KeyCode.Escape)) {
			pressEscape();
		}
		if (Input.GetKey(KeyCode.Menu)) {
			pressMenu();
		}
		// The debug line in gmsg is rebuilt every frame as role, mode, player name and room, for
		// example Master|MultiPlayer|name|room.
		string msg = "";
		if (PhotonNetwork.isMasterClient) {
			msg += "Master|";
		} else {
			msg += "Player|";
		}
		msg = msg + photonVars.instance.gameMode + "|" + aa.instance.ppplayerName + "|" + photonVars.instance.photonRoomName;
		showgmsg(msg);

		switch (state) {
		case "playing":
			// The banner is attempted once per session: showingbanner is set even when ads are
			// turned off, so no retry follows.
			if (!showingbanner && Time.time > showaddelaycount) {
				showingbanner = true;
				if (aa.instance.ppnoads != 1) {
					Debug.Log("..........gamemnaager.showad");
					AdManager.instance.showBannerAd();
				}
			}
			// Holding fire gives automatic fire for hand guns; the cooldown in fireGun sets the
			// rate, and semi-auto guns clear fireButtonDown after one shot.
			if (fireButtonDown && holdItemGroup.StartsWith("hand-gun")) {
				fireGun();
			}
			// The sticks are zeroed before reading, so a frame with no touch leaves no old
			// movement in these public fields.
			leftvert = lefthorz = rightvert = righthorz = 0f;
			getInputs();
			break;
		// Menu states accept only single taps, and dead reads no input at all.
		case "inventory":
		case "shop":
		case "chat":
		case "talk":
		case "pause":
			getButtonClickSingle();
			break;
		case "dead":
			break;
		}
	}

	void startpoint() {
		switch (gameState) {
		// Every start-like gameState reconnects through initPhoton; replaying does nothing.
		case "start":
		case "reconnecting":
		case "disconnected":
		case "restarting single":
			initPhoton();
			break;
		case "replaying":
			break;
		}
	}

	/// <summary>
	/// Runs once the room is joined. The master carries on at once; other clients wait until the
	/// master's hello reaches OnConnectedWithMaster, which stops the wait loop and continues.
	/// </summary>
	public void OnPhotonInitSuccess() {
		checknetwork();
		wasMasterClient = PhotonNetwork.isMasterClient;
		connectedWithMaster = false;
		if (PhotonNetwork.isMasterClient) {
			connectedWithMaster = true;
			initNewGame();
		} else {
			StartCoroutine("waitForHelloFromMaster");
		}
	}

	/// <summary>
	/// Each call counts one try and, while still unconnected, waits 1 s and restarts itself; the
	/// chain ends quietly once connectedWithMaster is true, or returns to the menu after too many
	/// tries.
	/// </summary>
	IEnumerator waitForHelloFromMaster() {
		contactHostTrys++;
		hud.instance.setLoadingMessage("Trying to contact host player..." + contactHostTrys);
		if (contactHostTrys > maxContactHostTrys) {
			hud.instance.setLoadingMessage("Unable to connect to host player, please try again");
			yield return new WaitForSeconds(0.5f);
			StopAllCoroutines();
			noStart();
		} else if (!connectedWithMaster) {
			yield return new WaitForSeconds(1f);
			StartCoroutine("waitForHelloFromMaster");
		}
	}

	public void OnConnectedWithMaster() {
		connectedWithMaster = true;
		StopCoroutine("waitForHelloFromMaster");
		initNewGame();
	}

	/// <summary>
	/// The order matters. initGame applies quality and sets state to init. initNetworkObjects
	/// starts the master pings and, on the master, spawns cars. initInventory then either spawns
	/// the inventory or waits for it, and only after that does OnGotInventory build the player.
	/// </summary>
	void initNewGame() {
		hud.instance.setLoadingMessage("Loading inventory...");
		initGame();
		initNetworkObjects();
		initInventory();
	}

	void initNetworkObjects() {
		if (photonVars.instance.gameMode == "MultiPlayer") {
			MasterManager.instance.startUp();
		}
		MasterManager.instance.setID();
		// Only the master spawns cars and rolls the time of day; a player who joins later gets
		// both from the master in OnPhotonPlayerConnected.
		if (PhotonNetwork.isMasterClient) {
			VehicleMan.instance.spawnCars();
			DayNightMan.instance.setRandomTime();
		}
	}

	void initInventory() {
		// The master owns the inventory and proceeds at once; clients poll until haveInventory
		// becomes true.
		if (PhotonNetwork.isMasterClient) {
			InvManager.instance.spawnInventory();
			haveInventory = true;
			OnGotInventory();
		} else {
			StartCoroutine("waitForInventory");
		}
	}

	/// <summary>
	/// Polls once per second, counting each poll against waitforinvMax.
	/// </summary>
	IEnumerator waitForInventory() {
		waitforinv++;
		hud.instance.setLoadingMessage("waiting for inventory..." + waitforinv);
		if (waitforinv > waitforinvMax) {
			StopAllCoroutines();
			noStart();
		}
		if (haveInventory) {
			OnGotInventory();
		} else {
			yield return new WaitForSeconds(1f);
			StartCoroutine("waitForInventory");
		}
	}

	public void OnGotInventory() {
		// Stops the poll first, then builds the local player and switches to playing.
		StopCoroutine("waitForInventory");
		initPlayer();
		startGame();
	}

	/// <summary>
	/// Polls every 0.1 s until haveVehicles is true.
	/// </summary>
	IEnumerator waitForVehicles() {
		hud.instance.setLoadingMessage("getting vehicles...");
		if (haveVehicles) {
			OnGotVehicles();
		} else {
			yield return new WaitForSeconds(0.1f);
			StartCoroutine("waitForVehicles");
		}
	}

	public void OnGotVehicles() {
		haveVehicles = true;
		StopCoroutine("waitForVehicles");
	}

	void initGame() {
		// Quality 1, 2 and 3 set terrain detail density to 0, 0.4 and 0.7. Levels 1 and 2 use the
		// low-quality water and level 3 the high-quality one; any other value leaves the settings
		// as they were.
		if (aa.instance.ppgraphicsQuality == 1) {
			Terrain.activeTerrain.detailObjectDensity = 0f;
			QualitySettings.currentLevel = QualityLevel.Fastest;
			waterLQ.active = true;
			waterHQ.active = false;
		} else if (aa.instance.ppgraphicsQuality == 2) {
			Terrain.activeTerrain.detailObjectDensity = 0.4f;
			QualitySettings.currentLevel = QualityLevel.Fast;
			waterLQ.active = true;
			waterHQ.active = false;
		} else if (aa.instance.ppgraphicsQuality == 3) {
			Terrain.activeTerrain.detailObjectDensity = 0.7f;
			QualitySettings.currentLevel = QualityLevel.Simple;
			waterLQ.active = false;
			waterHQ.active = true;
		}
		// Both water materials get render queue 2800, which sits below Unity's Transparent queue
		// of 3000, so water draws before transparent objects.
		waterLQ.GetComponent<MeshRenderer>().material.renderQueue = 2800;
		waterHQ.GetComponent<MeshRenderer>().material.renderQueue = 2800;
		loliteButtons();
		showingAd = false;
		showingPurchase = false;
		killingMasterClient = false;
		masterLostFocus = false;
		paused = false;
		// Update has no case for init, so input stays ignored until startGame sets playing.
		state = "init";
	}

	void initPlayer() {
		// In testing the existing tagged player is reused and named playerID1. Otherwise every
		// other Player-tagged object loses its CharacterController, so only the local player keeps
		// one.
		if (testing) {
			player = GameObject.FindGameObjectWithTag("Player");
			player.name = "playerID1";
		} else {
			GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
			foreach (GameObject otherPlayer in players) {
				CharacterController otherController = otherPlayer.transform.GetComponent<CharacterController>();
				if (otherController) {
					Destroy(otherController);
				}
			}
			player = PhotonNetwork.Instantiate("Player", new Vector3(0f, 0f, 0f), Quaternion.identity, 0);
			// The name playerID plus the Photon ID is what CamTarget compares against to tell the
			// local player from remote ones.
			player.name = "playerID" + PhotonNetwork.player.ID;
		}
		tr = player.transform;
		playercc = tr.GetComponent<CharacterController>();

		GameObject weaponBone = null;
		GameObject camFocusGO = null;
		List<GameObject> clothes = new List<GameObject>();
		// Scans every descendant. Named bones are kept for the inventory and cameras. Names
		// starting head, face, feet, legs, tops or turd are tagged clothes and collected; head and
		// face pieces, like BodyHead, also move to the playerhead layer.
		Transform[] children = tr.GetComponentsInChildren<Transform>();
		foreach (Transform child in children) {
			GameObject childGO = child.gameObject;
			if (childGO.name == "weapon") {
				weaponBone = childGO;
			}
			if (childGO.name == "CamFocus") {
				camFocusGO = childGO;
			}
			if (childGO.name == "playerCarCollider") {
				playerCarCollider = childGO;
			}
			if (childGO.name == "remoteCollider") {
				remoteCollider = childGO;
			}
			if (childGO.name == "rightHandTrigger") {
				rightHandTrigger = childGO;
			}
			if (childGO.name == "BodyHead") {
				childGO.layer = LayerMask.NameToLayer("playerhead");
			}
			if (childGO.name.StartsWith("head")) {
				childGO.tag = "clothes";
				childGO.layer = LayerMask.NameToLayer("playerhead");
			}
			if (childGO.name.StartsWith("face")) {
				childGO.tag = "clothes";
				childGO.layer = LayerMask.NameToLayer("playerhead");
			}
			if (childGO.name.StartsWith("feet")) {
				childGO.tag = "clothes";
			}
			if (childGO.name.StartsWith("legs")) {
				childGO.tag = "clothes";
			}
			if (childGO.name.StartsWith("tops")) {
				childGO.tag = "clothes";
			}
			if (childGO.name.StartsWith("turd")) {
				childGO.tag = "clothes";
				// The turd piece is switched on only when aa.instance.ppturd is 1, but it is kept
				// in turd either way so showTD can switch it on later.
				if (aa.instance.ppturd == 1) {
					childGO.SetActive(true);
				}
				turd = childGO;
			}
			if (childGO.tag == "clothes") {
				clothes.Add(childGO);
			}
		}

		// Both camera holders ride on the player, the third-person one at 0.87 and the
		// first-person one at 0.7 above the pivot.
		playerCameraThirdPerson.transform.parent = player.transform;
		playerCameraFirstPerson.transform.parent = player.transform;
		playerCameraThirdPerson.transform.localPosition = new Vector3(0f, 0.87f, 0f);
		playerCameraFirstPerson.transform.localPosition = new Vector3(0f, 0.7f, 0f);
		// When aa.instance.ppnoclip is 0 the wall-clip protection is off; otherwise it is on and
		// pivots on the CamFocus bone.
		if (aa.instance.ppnoclip == 0) {
			cameraThirdPerson.GetComponent<ProtectCameraFromWallClip>().enabled = false;
		} else {
			cameraThirdPerson.GetComponent<ProtectCameraFromWallClip>().enabled = true;
			cameraThirdPerson.GetComponent<ProtectCameraFromWallClip>().pivot = camFocusGO.transform;
		}
		cameraThirdPerson.GetComponent<Camera>().farClipPlane = aa.instance.ppdrawdist;
		cameraFirstPerson.GetComponent<Camera>().farClipPlane = aa.instance.ppdrawdist;
		// Movement goes through the CharacterController, so the Rigidbody stays on the object but
		// stops taking part in collisions.
		player.GetComponent<CharacterController>().enabled = true;
		player.GetComponent<Rigidbody>().detectCollisions = false;

		lmove = tr.GetComponent<LocalPlayerMove>();
		if (lmove == null) {
			Debug.LogError("no lmove");
		}
		lmove.spineCameraHolderFirst = playerCameraFirstPerson;
		lmove.spineCameraHolderThird = playerCameraThirdPerson;
		// Stores the 0.7 first-person offset so the camera can go back there after a jump.
		lmove.fpsCamJumpReturn = playerCameraFirstPerson.transform.localPosition;
		// Sensitivity 1, 2 and 3 give turn and look speeds of 50 and 50, 90 and 80, and 170 and
		// 150; any other value keeps the prefab's speeds.
		if (aa.instance.ppsens == 1) {
			lmove.turnSpeed = 50f;
			lmove.lookSpeed = 50f;
		} else if (aa.instance.ppsens == 2) {
			lmove.turnSpeed = 90f;
			lmove.lookSpeed = 80f;
		} else if (aa.instance.ppsens == 3) {
			lmove.turnSpeed = 170f;
			lmove.lookSpeed = 150f;
		}
		lmove.enabled = true;

		InvManager.instance.weaponBone = weaponBone;
		InvManager.instance.player = player;
		InvManager.instance.initPlayerBodyInventory(clothes);
		InvManager.instance.createBackPackInventory();
		// Non-master clients ask the master for their items, since the master already holds every
		// player's items.
		if (!PhotonNetwork.isMasterClient) {
			InvManager.instance.requestPlayerItems();
		}

		// Saved stats are used only when aa.instance.ppgopos is 1. Health outside 1 to 1000 falls
		// back to 1000, so a saved 0 or 1500 both give 1000. Food and energy at or below 0 fall
		// back to 100 and 50.
		if (aa.instance.ppgopos != 1) {
			PlayerManager.instance.health = 1000f;
			PlayerManager.instance.food = 100f;
			PlayerManager.instance.energy = 50f;
		} else {
			PlayerManager.instance.health = aa.instance.ppgophealth;
			if (aa.instance.ppgophealth <= 0) {
				PlayerManager.instance.health = 1000f;
			}
			if (aa.instance.ppgophealth > 1000) {
				PlayerManager.instance.health = 1000f;
			}
			PlayerManager.instance.food = aa.instance.ppgofood <= 0f ? 100f : aa.instance.ppgofood;
			PlayerManager.instance.energy = aa.instance.ppgoenergy <= 0f ? 50f : aa.instance.ppgoenergy;
		}
		PlayerManager.instance.player = player;
		PlayerManager.instance.nickname = aa.instance.ppplayerName;
		PlayerManager.instance.initLocalPlayerProperies();

		// The local body drops its capsule and remote colliders. The audio listener moves from the
		// SoundManager object to the player, so sound is heard from the player's position.
		tr.GetComponent<CapsuleCollider>().enabled = false;
		remoteCollider.SetActive(false);
		SoundManager.instance.GetComponent<AudioListener>().enabled = false;
		tr.GetComponent<AudioListener>().enabled = true;

		if (!testing) {
			// The saved position is used only in multiplayer, only when it was saved (ppgopos is
			// 1), only when it is not the origin, and only when its height lies between -3 and
			// 250; otherwise SpawnMan picks the spawn point.
			bool useSpawnPoint = false;
			Vector3 savedPos = new Vector3(aa.instance.ppgopx, aa.instance.ppgopy, aa.instance.ppgopz);
			if (aa.instance.ppgopos != 1) {
				useSpawnPoint = true;
			} else {
				if (savedPos == Vector3.zero) {
					useSpawnPoint = true;
				}
				if (savedPos.y < -3f || savedPos.y > 250f) {
					useSpawnPoint = true;
				}
			}
			if (photonVars.instance.gameMode == "SinglePlayer") {
				useSpawnPoint = true;
			}
			if (useSpawnPoint) {
				tr.position = SpawnMan.instance.spawnPlayerPosition();
				// The integer Range gives a random yaw from -180 to 179 degrees.
				tr.Rotate(0f, Random.Range(-180, 180), 0f);
			} else {
				tr.position = savedPos;
			}
		}
		switchCamera("thirdperson");

		// Drops three starter items around the player, picked from four kinds with repeats
		// allowed, each within 1 unit in x and z at the player's height.
		string[] startItems = new string[] { "food-chips", "food-soup", "food-orange", "drnk-water" };
		for (int i = 0; i < 3; i++) {
			InvManager.instance.SpawnItem(startItems[Random.Range(0, startItems.Length)], new Vector3(tr.position.x + Random.Range(-1f, 1f), tr.position.y, tr.position.z + Random.Range(-1f, 1f)));
		}
	}

	void startGame() {
		hud.instance.setLoadingMessage("ok");
		hud.instance.startIntro();
		state = "playing";
		aa.instance.gaScreen("playing game " + photonVars.instance.gameMode);
		// Clears any input still held from loading so the first frame of play does not act on it.
		Input.ResetInputAxes();
		lmove.clearStart();
	}

	void initPhoton() {
		hud.instance.setLoadingMessage("Connecting to server...");
		connectTrys = 0;
		// In testing the multi flag picks the mode and room; in normal play the mode already
		// chosen decides multi.
		if (testing) {
			if (multi) {
				photonVars.instance.gameMode = "MultiPlayer";
				photonVars.instance.photonIntent = "create room";
				photonVars.instance.photonRoomName = "room xxx";
			} else {
				photonVars.instance.gameMode = "SinglePlayer";
				photonVars.instance.photonIntent = "create room";
				photonVars.instance.photonRoomName = "offlineroom";
			}
		} else {
			multi = photonVars.instance.gameMode == "MultiPlayer";
		}
		// Photon removes a player's instantiated objects when that player leaves, and sends
		// updates 20 times per second.
		PhotonNetwork.autoCleanUpPlayerObjects = true;
		PhotonNetwork.sendRate = 20;
		// Multiplayer keeps the screen awake and starts the connect loop. Single player goes
		// offline, where creating a room leads to OnJoinedRoom and so to OnPhotonInitSuccess; a
		// room already joined skips straight there.
		if (photonVars.instance.gameMode == "MultiPlayer") {
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			StartCoroutine("connectToPhoton");
		} else {
			PhotonNetwork.offlineMode = true;
			checknetwork();
			if (PhotonNetwork.inRoom) {
				OnPhotonInitSuccess();
			} else {
				PhotonNetwork.CreateRoom("");
			}
		}
	}

	IEnumerator connectSolo() {
		checknetwork();
		if (PhotonNetwork.connectedAndReady) {
			StopAllCoroutines();
			PhotonNetwork.CreateRoom("");
		} else {
			yield return new WaitForSeconds(0.5f);
			StartCoroutine("connectSolo");
		}
	}

	void checknetwork() {
		if (PhotonNetwork.inRoom) {
			foreach (PhotonPlayer roomPlayer in PhotonNetwork.playerList) {
			}
		}
	}

	/// <summary>
	/// Each pass starts a connect attempt for gameName-gameVersion, waits 0.5 s and restarts
	/// itself. The chain stops once connected or when OnJoinedLobby stops it, and it loads the menu
	/// after the retry limit.
	/// </summary>
	IEnumerator connectToPhoton() {
		if (!PhotonNetwork.connected) {
			if (connectTrys > maxConnectTrys) {
				ConnectToServerFail();
			} else {
				connectTrys++;
				PhotonNetwork.ConnectUsingSettings(photonVars.instance.gameName + "-" + photonVars.instance.gameVersion);
				yield return new WaitForSeconds(0.5f);
				StartCoroutine("connectToPhoton");
			}
		}
		hud.instance.setLoadingMessage("CONNECTING TO SERVER..." + connectTrys);
	}

	void OnCreatedRoom() {
	}

	void OnPhotonCreateRoomFailed() {
	}

	void OnJoinedRoom() {
		OnPhotonInitSuccess();
		// Voice connects only when aa.instance.ppvoicechat is above 0 and the game is online;
		// otherwise it is disconnected.
		if (aa.instance.ppvoicechat > 0 && !PhotonNetwork.offlineMode) {
			PhotonVoiceNetwork.Connect();
		} else {
			PhotonVoiceNetwork.Disconnect();
		}
	}

	void OnLeftRoom() {
	}

	void OnPhotonJoinRoomFailed(object[] codeAndMsg) {
		// codeAndMsg holds the error code at index 0 and the message at index 1; any join failure
		// returns to the menu.
		Debug.Log("Join Room Failed (" + codeAndMsg[0] + ") : " + codeAndMsg[1]);
		StopAllCoroutines();
		noStart();
	}

	void OnJoinedLobby() {
		// Only multiplayer goes through the lobby: reaching it ends the connect retries and acts
		// on photonIntent.
		if (multi) {
			StopCoroutine("connectToPhoton");
			doPhotonIntent();
		}
	}

	void doPhotonIntent() {
		// solo, new game and join game all join or create a named room. join random tries any
		// room, and OnPhotonRandomJoinFailed handles a failure. Any other intent does nothing.
		switch (photonVars.instance.photonIntent) {
		case "solo":
		case "new game":
		case "join game":
			joinOrCreateRoom();
			break;
		case "join random":
			PhotonNetwork.JoinRandomRoom();
			break;
		}
	}

	void joinOrCreateRoom() {
		// An empty room name becomes Game- followed by aa.instance.randString(4).
		if (photonVars.instance.photonRoomName == "") {
			photonVars.instance.photonRoomName = "Game-" + aa.instance.randString(4);
		}
		RoomOptions roomOptions = new RoomOptions();
		// room_mp is parsed as a byte, so it must be integer text from 0 to 255 or Parse throws.
		// The eight custom properties are also listed for the lobby, so room listings carry them.
		roomOptions.maxPlayers = byte.Parse(Singleton<pubs>.Instance.room_mp);
		roomOptions.customRoomProperties = new ExitGames.Client.Photon.Hashtable();
		roomOptions.customRoomProperties.Add("mp", Singleton<pubs>.Instance.room_mp);
		roomOptions.customRoomProperties.Add("pp", Singleton<pubs>.Instance.room_pp);
		roomOptions.customRoomProperties.Add("sv", Singleton<pubs>.Instance.room_sv);
		roomOptions.customRoomProperties.Add("pv", Singleton<pubs>.Instance.room_pv);
		roomOptions.customRoomProperties.Add("ps", Singleton<pubs>.Instance.room_ps);
		roomOptions.customRoomProperties.Add("sd", Singleton<pubs>.Instance.room_sd);
		roomOptions.customRoomProperties.Add("td", Singleton<pubs>.Instance.room_td);
		roomOptions.customRoomProperties.Add("cc", Singleton<pubs>.Instance.room_cc);
		roomOptions.customRoomPropertiesForLobby = new string[] { "mp", "pp", "sv", "pv", "ps", "sd", "td", "cc" };
		PhotonNetwork.JoinOrCreateRoom(photonVars.instance.photonRoomName, roomOptions, TypedLobby.Default);
	}

	void OnLeftLobby() {
	}

	void OnConnectedToMaster() {
	}

	void OnConnectedToPhoton() {
		PhotonNetwork.ConnectUsingSettings(photonVars.instance.gameName + "-" + photonVars.instance.gameVersion);
	}

	void OnPhotonRandomJoinFailed() {
		// When the server reports no rooms at all, a new room is made; when rooms exist but none
		// could be joined, the player goes back to the menu.
		if (PhotonNetwork.countOfRooms == 0) {
			joinOrCreateRoom();
		} else {
			noStart();
		}
	}

	void OnPhotonMaxCccuReached() {
	}

	void OnConnectionFail(DisconnectCause cause) {
	}

	void OnFailedToConnectToPhoton(DisconnectCause cause) {
	}

	void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) {
	}

	void OnPhotonInstantiate(PhotonMessageInfo info) {
	}

	void OnMasterClientSwitched(PhotonPlayer newmasterclient) {
		// After a host change, setID lets this client start sending pings if it is now master, and
		// wasMasterClient follows the new role.
		MasterManager.instance.setID();
		if (PhotonNetwork.isMasterClient) {
			wasMasterClient = true;
		} else {
			wasMasterClient = false;
		}
	}

	void OnPhotonPlayerConnected(PhotonPlayer newPlayer) {
		// The master pushes world state to the newcomer: the hello that ends its wait, the full
		// inventory, car and ragdoll positions, and the time of day. Every client then checks
		// voice again.
		if (PhotonNetwork.isMasterClient) {
			MasterManager.instance.sayHelloFromMaster(newPlayer.ID);
			InvManager.instance.sendFullInventory(newPlayer.ID);
			VehicleMan.instance.sendCarPositions(newPlayer.ID);
			RDMan.instance.sendRagDollPositions(newPlayer.ID);
			DayNightMan.instance.syncDayNight();
		}
		if (aa.instance.ppvoicechat > 0 && !PhotonNetwork.offlineMode) {
			PhotonVoiceNetwork.Connect();
		} else {
			PhotonVoiceNetwork.Disconnect();
		}
	}

	void OnPhotonPlayerDisconnected(PhotonPlayer oldPlayer) {
		// Only the master revises inventory for the departed player's ID.
		if (PhotonNetwork.isMasterClient) {
			InvManager.instance.reviseInventoryAfterPlayerLeft(oldPlayer.ID);
		}
	}

	IEnumerator ReturnToMenus() {
		// Setting state to override makes a second call a no-op and stops Update's input handling.
		// It also means OnDisconnectedFromPhoton matches none of its branches once the disconnect
		// arrives. The coroutine waits frame by frame until disconnected, then hides the banner
		// and loads testmenu.
		if (state == "override") {
			yield break;
		}
		state = "override";
		PhotonNetwork.Disconnect();
		while (PhotonNetwork.connected) {
			yield return new WaitForEndOfFrame();
		}
		AdManager.instance.AdMobHideBanner();
		SceneManager.LoadScene("testmenu");
	}

	void OnDisconnectedFromPhoton() {
		// What happens after a disconnect depends on state: returning to the menu, a dropped
		// master, exiting, or a connection lost mid-game, which saves prefs and returns to the
		// menu.
		MasterManager.instance.exit();
		if (state == "loading mainmenu") {
			StartCoroutine("ReturnToMenus");
		} else if (state == "killing master client") {
			killingMasterClient = false;
			state = "master bumped";
		} else if (state == "exit") {
			showAdAndExit();
		} else if (state == "playing") {
			pauseReason = "disconnect";
			aa.instance.savePlayerPrefs();
			noStart();
		}
	}

	void pressEscape() {
		// Pausing is handed to FocusMan together with a reason.
		escapePressed = true;
		FocusMan.instance.pauseReason = "press escape";
		FocusMan.instance.OnApplicationPause(true);
	}

	void exitGame() {
		// Offline play exits at once. Online play disconnects first, and OnDisconnectedFromPhoton
		// sees state exit and calls showAdAndExit.
		aa.instance.savePlayerPrefs();
		state = "exit";
		if (PhotonNetwork.offlineMode) {
			showAdAndExit();
		} else {
			StopCoroutine("connectToPhoton");
			StopAllCoroutines();
			PhotonNetwork.Disconnect();
		}
	}

	void showAdAndExit() {
		// With ads off it quits at once through OnAdComplete_gamemanagerExit; otherwise only the
		// exit interstitial is requested here.
		if (aa.instance.ppnoads != 1) {
			AdMediator.showInterstitialExit();
		} else {
			OnAdComplete_gamemanagerExit();
		}
	}

	public void OnAdComplete_gamemanagerExit() {
		showingAd = false;
		quit();
	}

	void quit() {
		Application.Quit();
	}

	void continueFromPause() {
		// Restores normal time and returns to the state saved in laststate, except that a saved
		// paused becomes main menu.
		paused = false;
		Time.timeScale = 1f;
		if (laststate == "paused") {
			state = "main menu";
		} else {
			state = laststate;
		}
	}

	void killMasterClient() {
		// The killingMasterClient flag makes this run once; the disconnect then ends in state
		// master bumped.
		if (!killingMasterClient) {
			killingMasterClient = true;
			StopCoroutine("masterOutOfFocus");
			state = "killing master client";
			PhotonNetwork.Disconnect();
		}
	}

	void masterFocusAlert() {
		// Saves the current state in laststate and counts out-of-focus seconds from 0;
		// cancelMasterFocusAlert restores the saved state.
		if (!masterLostFocus) {
			masterLostFocus = true;
			laststate = state;
			state = "master lost focus";
			masterLostFocusCount = 0;
			StartCoroutine("masterOutOfFocus");
		}
	}

	void cancelMasterFocusAlert() {
		if (masterLostFocus) {
			masterLostFocus = false;
			state = laststate;
			StopCoroutine("masterOutOfFocus");
		}
	}

	IEnumerator masterOutOfFocus() {
		// Ticks once per second and restarts itself until the count passes
		// maxMasterLostFocusCount.
		yield return new WaitForSeconds(1f);
		masterLostFocusCount++;
		if (masterLostFocusCount > maxMasterLostFocusCount) {
			killMasterClient();
		} else {
			StartCoroutine("masterOutOfFocus");
		}
	}

	void pressMenu() {
		FocusMan.instance.pauseReason = "press menu";
		FocusMan.instance.OnApplicationPause(true);
	}

	/// <summary>
	/// A tap counts only when press and release hit the same hud-layer object, which is held in
	/// tapPendingGO. Press highlights it; release unhighlights all buttons and acts. On touch
	/// devices, inventory close and shop are handled here, other inventory buttons go to
	/// InvManager, and in other states tapbutton handles the object; FireBtn is ignored. With the
	/// mouse, tapbutton gets every state.
	/// </summary>
	void getButtonClickSingle() {
		if (aa.instance.platform == "android" || aa.instance.platform == "ios") {
			if (Input.touchCount > 0) {
				foreach (Touch touch in Input.touches) {
					if (touch.phase == TouchPhase.Began) {
						loliteButtons();
						tapPendingGO = null;
						tapGO = checktap2(touch.position);
						if (tapGO && LayerMask.LayerToName(tapGO.layer) == "hud") {
							hilite(tapGO);
							tapPendingGO = tapGO;
						}
					} else if (touch.phase == TouchPhase.Ended) {
						loliteButtons();
						tapGO = checktap2(touch.position);
						if (tapGO && LayerMask.LayerToName(tapGO.layer) == "hud" && tapPendingGO == tapGO) {
							if (tapGO.tag == "hudcheckbox") {
								checkbox(tapGO);
							}
							if (tapGO.tag == "hudradiobutton") {
								radiobutton(tapGO);
							}
							if (tapGO.name != "FireBtn") {
								if (state == "inventory") {
									if (tapGO.name == "closeInventoryBtn") {
										hud.instance.backgroundBlur("off");
										InvManager.instance.sendBodyItems();
										setgameState("playing");
									} else if (tapGO.name == "btnGotoShop") {
										setgameState("shop");
									} else {
										InvManager.instance.processBtn(tapGO);
									}
								} else {
									tapbutton(tapGO);
								}
							}
						}
						tapPendingGO = null;
					}
				}
			}
		} else {
			// A mouse press on something outside the hud layer clears the pending button, so
			// dragging onto a button and releasing does not click it.
			if (Input.GetMouseButtonDown(0)) {
				tapGO = checktap2(Input.mousePosition);
				if (tapGO) {
					if (LayerMask.LayerToName(tapGO.layer) == "hud") {
						hilite(tapGO);
						tapPendingGO = tapGO;
					} else {
						tapPendingGO = null;
					}
				}
				if (state == "playing") {
					checkTapInventory(Input.mousePosition);
				}
			}
			if (Input.GetMouseButtonUp(0)) {
				loliteButtons();
				tapGO = checktap2(Input.mousePosition);
				if (tapGO && LayerMask.LayerToName(tapGO.layer) == "hud" && tapPendingGO == tapGO) {
					if (tapGO.tag == "hudcheckbox") {
						checkbox(tapGO);
					}
					if (tapGO.tag == "hudradiobutton") {
						radiobutton(tapGO);
					}
					tapbutton(tapGO);
				}
				tapPendingGO = null;
			}
		}
	}

	void checkbox(GameObject theCheckbox) {
		theCheckbox.GetComponent<hudCheckbox>().click();
	}

	void radiobutton(GameObject theRadiobutton) {
		// Radio buttons report to the group component on their parent, which handles the choice.
		theRadiobutton.transform.parent.GetComponent<hudRadiobutton>().click(theRadiobutton);
	}

	void loliteButtonTween(GameObject btn) {
		LeanTween.color(btn, loliteButtonColor, 2f);
	}

	void hilite(GameObject btn) {
		// Highlighting shows the button's renderer and loliting hides it; untagged objects are
		// never highlighted.
		if (btn.tag != "Untagged") {
			btn.GetComponent<Renderer>().enabled = true;
		}
	}

	void lolite(GameObject btn) {
		btn.GetComponent<Renderer>().enabled = false;
	}

	void loliteButtons() {
		foreach (GameObject btn in hudButtons) {
			btn.GetComponent<MeshRenderer>().enabled = false;
		}
		foreach (GameObject box in hudCheckboxes) {
			box.GetComponent<MeshRenderer>().enabled = false;
		}
		foreach (GameObject radio in hudRadioButtons) {
			radio.GetComponent<Renderer>().enabled = false;
		}
	}

	bool tappedButton(Vector2 pos) {
		// Any collider the HUD ray hits counts as a button here, whatever its layer; a true result
		// tells the callers to skip the inventory pickup.
		tapGO = checktap2(pos);
		if (tapGO) {
			hilite(tapGO);
			tapbutton(tapGO);
			return true;
		}
		return false;
	}

	string checktap(Vector2 touchPosition) {
		touchRay = cameraHud.ScreenPointToRay(touchPosition);
		if (Physics.Raycast(touchRay, out hit)) {
			return hit.collider.name;
		}
		return "";
	}

	GameObject checktap2(Vector2 touchPosition) {
		// Casts from the HUD camera through the screen point and returns the first collider hit on
		// any layer, or null.
		touchRay = cameraHud.ScreenPointToRay(touchPosition);
		if (Physics.Raycast(touchRay, out hit)) {
			return hit.collider.gameObject;
		}
		return null;
	}

	void checkTapInventory(Vector2 touchPosition) {
		touchRay = cameraMain.ScreenPointToRay(touchPosition);
		// Mask 256 sets only bit 8, so only colliders on layer 8 within 20 units are hit; the name
		// test then accepts a hit only if that layer is named inventory.
		int inventoryMask = 256;
		if (Physics.Raycast(touchRay, out hit, 20f, inventoryMask)) {
			GameObject hitGO = hit.collider.gameObject;
			if (LayerMask.LayerToName(hitGO.layer) == "inventory") {
				InvManager.instance.takeInventory(hitGO.name);
			}
		}
	}

	public void setgameState(string thestate) {
		// Sets state first, then swaps the HUD screen. Inventory, shop and pause blur the
		// background; chat does not; dead only changes state.
		state = thestate;
		switch (state) {
		case "playing":
			hud.instance.backgroundBlur("off");
			hud.instance.showHudScreen("playing");
			break;
		case "inventory":
			hud.instance.backgroundBlur("on");
			hud.instance.showHudScreen("inventory");
			break;
		case "shop":
			hud.instance.backgroundBlur("on");
			hud.instance.showHudScreen("shop");
			break;
		case "chat":
			hud.instance.showHudScreen("chat");
			break;
		case "pause":
			hud.instance.backgroundBlur("on");
			hud.instance.showHudScreen("pause");
			AdController.showAds();
			break;
		case "scope":
			hud.instance.showHudScreen("scope");
			break;
		case "dead":
			break;
		}
	}

	public void tapbutton(GameObject thebuttonGO) {
		string btnName = thebuttonGO.name;
		// Pressing any button zeroes the sticks, so the player stops rather than carrying on
		// moving under a menu.
		rightvert = leftvert = righthorz = lefthorz = 0f;
		if (state == "inventory") {
			if (btnName == "closeInventoryBtn") {
				SoundManager.instance.playSound("buttonClick", cameraHud.transform.position, 1f, 1f, false, null);
				hud.instance.backgroundBlur("off");
				setgameState("playing");
			} else if (btnName == "btnRotate") {
				hud.instance.rotatePlayer();
			} else if (btnName == "btnGotoShop") {
				setgameState("shop");
			} else {
				InvManager.instance.processBtn(thebuttonGO);
			}
		} else if (state == "shop") {
			if (btnName == "closeShopBtn") {
				SoundManager.instance.playSound("buttonClick", cameraHud.transform.position, 1f, 1f, false, null);
				hud.instance.backgroundBlur("off");
				setgameState("playing");
			} else {
				ShopMan.instance.processBtn(thebuttonGO);
			}
		} else if (state == "chat") {
			if (btnName == "closeChatBtn") {
				SoundManager.instance.playSound("buttonClick", cameraHud.transform.position, 1f, 1f, false, null);
				ChatMan.instance.closeChat();
				setgameState("playing");
			} else {
				ChatMan.instance.processBtn(btnName);
			}
		}
		// Every button clicks except the three fire buttons; the close buttons above play an extra
		// click of their own.
		if (btnName != "FireGun" && btnName != "FireMelee" && btnName != "FirePunch") {
			SoundManager.instance.playSound("buttonClick", cameraHud.transform.position, 1f, 0.5f, false, null);
		}
		loliteButtons();
	}

	public void OnButtonInventoryClick() {
		// Each UI handler hides both pads first so a pad never stays drawn under a menu. Craft
		// opens its menu without changing state.
		hideSteeringLeft();
		hideSteeringRight();
		setgameState("inventory");
		UI.Instance.ShowMenu(UI_Menu.MenuType.Inventory);
	}

	public void OnButtonCraftClick() {
		hideSteeringLeft();
		hideSteeringRight();
		UI.Instance.ShowMenu(UI_Menu.MenuType.Crafting);
	}

	public void OnButtonShopClick() {
		hideSteeringLeft();
		hideSteeringRight();
		UI.Instance.CloseMenu();
		setgameState("shop");
	}

	public void OnButtonMenuClick() {
		hideSteeringLeft();
		hideSteeringRight();
		setgameState("pause");
		UI.Instance.ShowMenu(UI_Menu.MenuType.Pause);
	}

	public void OnButtonChatClick() {
		hideSteeringLeft();
		hideSteeringRight();
		setgameState("chat");
	}

	public void OnButtonCloseClick() {
		setgameState("playing");
	}

	public void OnButtonExitClick() {
		// Energy, food and items are saved before exiting; position is not.
		aa.instance.ppgoenergy = PlayerManager.instance.energy;
		aa.instance.ppgofood = PlayerManager.instance.food;
		InvManager.instance.savePlayerItems();
		exitGame();
	}

	public void OnButtonMainMenuClick() {
		// Setting ppgopos to 1 makes initPlayer restore these values on the next start. Health is
		// truncated to an integer, so 734.9 is saved as 734.
		aa.instance.ppgopos = 1;
		aa.instance.ppgophealth = (int)PlayerManager.instance.health;
		aa.instance.ppgoenergy = PlayerManager.instance.energy;
		aa.instance.ppgofood = PlayerManager.instance.food;
		if (tr) {
			aa.instance.ppgopx = tr.position.x;
			aa.instance.ppgopy = tr.position.y;
			aa.instance.ppgopz = tr.position.z;
		}
		InvManager.instance.savePlayerItems();
		StartCoroutine("ReturnToMenus");
	}

	public void OnButtonFireClick() {
		// A single tap attacks once through lmove, and fires too if a hand gun is held.
		lmove.clickAttackButton();
		clickAttackButton();
	}

	public void OnButtonFireDown(UnityEngine.EventSystems.BaseEventData data) {
		// Down and up only set the hold flag; Update fires while it is set.
		fireButtonDown = true;
	}

	public void OnButtonFireUp(UnityEngine.EventSystems.BaseEventData data) {
		fireButtonDown = false;
	}

	public void OnButtonJumpClick() {
		lmove.clickJumpButton();
		startJump = true;
	}

	public void OnButtonCameraClick() {
		// In a car it toggles the car camera. On foot, third person goes to first person and any
		// other mode, such as scope, goes to third person.
		if (incar) {
			if (camModeCar == "thirdperson") {
				carCamSwitch("firstperson");
			} else {
				carCamSwitch("thirdperson");
			}
		} else if (camMode == "thirdperson") {
			switchCamera("firstperson");
		} else {
			switchCamera("thirdperson");
		}
	}

	public void OnButtonScopeClick() {
		// Toggles according to whether the scope HUD is currently active.
		showScope(!hudScope.activeInHierarchy);
	}

	public void OnButtonVehicleClick() {
		getInOutCar();
	}

	public void OnButtonHeadlightsClick() {
		headlights();
	}

	public void tapUIbutton(string thebutton) {
		switch (thebutton) {
		case "BtnCloseChat":
			ChatMan.instance.closeChat();
			setgameState("playing");
			break;
		case "BtnTalkClose":
			TalkMan.instance.closeTalk();
			setgameState("playing");
			break;
		// Closes the talk panel and opens a mail link; BtnSendChat does nothing here.
		case "BtnSendEmail":
			TalkMan.instance.closeTalk();
			setgameState("playing");
			Application.OpenURL("mailto:support@mailbox.example?subject=soundboard&body=Hell yeah I want sounds!");
			break;
		case "BtnSendChat":
			break;
		}
	}

	public void OnApplicationQuit() {
		StopAllCoroutines();
	}

	void getInventoryItem(GameObject item) {
	}

	void switchCamera(string thecam) {
		// All five cameras are turned off and retagged camera, then the chosen one is activated,
		// stored in cameraMain and tagged MainCamera, so Camera.main and fireGun's aim follow it.
		// An unknown name leaves every camera off and cameraMain unchanged.
		camMode = thecam;
		cameraThirdPerson.active = false;
		cameraFirstPerson.active = false;
		cameraScope.active = false;
		cameraCar.active = false;
		cameraDie.active = false;
		cameraThirdPerson.tag = "camera";
		cameraFirstPerson.tag = "camera";
		cameraScope.tag = "camera";
		cameraCar.tag = "camera";
		cameraDie.tag = "camera";
		hud.instance.refreshReticle();
		switch (thecam) {
		case "firstperson":
			cameraFirstPerson.active = true;
			cameraMain = cameraFirstPerson.GetComponent<Camera>();
			cameraMain.tag = "MainCamera";
			break;
		case "thirdperson":
			cameraThirdPerson.active = true;
			cameraMain = cameraThirdPerson.GetComponent<Camera>();
			cameraMain.tag = "MainCamera";
			break;
		case "scope":
			cameraScope.active = true;
			cameraMain = cameraScope.GetComponent<Camera>();
			cameraMain.tag = "MainCamera";
			hud.instance.showHudScreen("scope");
			break;
		case "car":
			// The car camera starts at the player's position before its follow logic takes over.
			cameraCar.transform.position = tr.position;
			cameraCar.active = true;
			cameraMain = cameraCar.GetComponent<Camera>();
			cameraMain.tag = "MainCamera";
			hud.instance.showHudScreen("car");
			break;
		case "die":
			cameraDie.active = true;
			cameraMain = cameraDie.GetComponent<Camera>();
			cameraMain.tag = "MainCamera";
			hud.instance.showHudScreen("die");
			break;
		}
		setFog();
	}

	void getInputs() {
		// Touch platforms use the floating touch pads; every other platform reads input axes and
		// the mouse.
		if (aa.instance.platform == "android" || aa.instance.platform == "ios") {
			getInputAndroid();
		} else {
			getInputWeb();
		}
	}

	void getInputAndroid() {
		int touchCount = Input.touchCount;
		// The left pad follows any touch in the left half of the screen. The right pad follows
		// only the finger, tracked by fingerId, that began in the right half. Each new touch also
		// tries a HUD button and, failing that, an inventory pickup.
		if (touchCount > 0) {
			for (int i = 0; i < touchCount; i++) {
				Touch touch = Input.GetTouch(i);
				if (touch.phase == TouchPhase.Began) {
					if (touch.position.x < screenw) {
						touchstartleft = cameraHud.ScreenToWorldPoint(touch.position);
						touchstartleft.z = touchzpos;
						steerLeftOutline.transform.position = touchstartleft;
						steerLeftPad.transform.position = touchstartleft;
						showSteeringLeft();
					} else if (touch.position.x >= screenw) {
						rightFingerId = touch.fingerId;
						touchstartright = cameraHud.ScreenToWorldPoint(touch.position);
						touchstartright.z = touchzpos;
						steerRightOutline.transform.position = touchstartright;
						steerRightPad.transform.position = touchstartright;
						showSteeringRight();
					}
					didTapButton = tappedButton(touch.position);
					if (!didTapButton) {
						checkTapInventory(touch.position);
					}
				} else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary) {
					if (touch.position.x < screenw) {
						Vector3 leftTouch = cameraHud.ScreenToWorldPoint(touch.position);
						leftTouch.z = touchzpos;
						// Example with touchpadTravel 1.5: a drag of (3, 0) from the start is
						// clamped to (1.5, 0), so lefthorz is 1.5 / 1.5 = 1 and leftvert is 0; the
						// outline sits at the start point, so the offset is measured from there.
						Vector3 leftOffset = leftTouch - touchstartleft;
						Vector3 leftPadPos = touchstartleft + Vector3.ClampMagnitude(leftOffset, touchpadTravel);
						leftvert = (leftPadPos.y - steerLeftOutline.transform.position.y) / touchpadTravel;
						lefthorz = (leftPadPos.x - steerLeftOutline.transform.position.x) / touchpadTravel;
						steerLeftPad.transform.position = leftPadPos;
					} else if (touch.position.x >= screenw && rightFingerId == touch.fingerId) {
						Vector3 rightTouch = cameraHud.ScreenToWorldPoint(touch.position);
						rightTouch.z = touchzpos;
						Vector3 rightOffset = rightTouch - touchstartright;
						Vector3 rightPadPos = touchstartright + Vector3.ClampMagnitude(rightOffset, touchpadTravel);
						rightvert = (rightPadPos.y - steerRightOutline.transform.position.y) / touchpadTravel;
						righthorz = (rightPadPos.x - steerRightOutline.transform.position.x) / touchpadTravel;
						// The stick value uses the clamped point at once, while the right pad's
						// drawing eases toward it at 20 units per second.
						steerRightPad.transform.position = Vector3.MoveTowards(steerRightPad.transform.position, rightPadPos, 20f * Time.deltaTime);
					}
				} else if (touch.phase == TouchPhase.Ended) {
					if (touch.position.x < screenw) {
						hideSteeringLeft();
					} else if (touch.position.x >= screenw && rightFingerId == touch.fingerId) {
						// Releasing the right finger snaps its pad back and clears the tracked
						// finger with -1.
						steerRightPad.transform.position = touchstartright;
						hideSteeringRight();
						rightFingerId = -1;
					}
				}
			}
		} else {
			hideSteeringLeft();
			hideSteeringRight();
		}
	}

	void getInputWeb() {
		// Keys and axes from the Input Manager give the base values; a mouse drag below overwrites
		// them with pad values.
		lefthorz = Input.GetAxis("Horizontal");
		leftvert = Input.GetAxis("Vertical");
		righthorz = Input.GetAxis("TurnLeftRight");
		rightvert = Input.GetAxis("LookUpDown");
		if (Input.GetMouseButtonDown(0)) {
			didTapButton = tappedButton(Input.mousePosition);
			if (!didTapButton) {
				checkTapInventory(Input.mousePosition);
			}
		}
		if (Input.GetMouseButtonDown(0)) {
			// A mouse press places a pad under the cursor on that half of the screen, keeping each
			// object's own z.
			if (Input.mousePosition.x < Screen.width / 2) {
				showSteeringLeft();
				outlinePosLeft = cameraHud.ScreenToWorldPoint(Input.mousePosition);
				outlinePosLeft.z = steerLeftOutline.transform.position.z;
				steerLeftOutline.transform.position = outlinePosLeft;
				outlinePosLeft.z = steerLeftPad.transform.position.z;
				steerLeftPad.transform.position = outlinePosLeft;
			}
			if (Input.mousePosition.x >= Screen.width / 2) {
				showSteeringRight();
				outlinePosRight = cameraHud.ScreenToWorldPoint(Input.mousePosition);
				outlinePosRight.z = steerRightOutline.transform.position.z;
				steerRightOutline.transform.position = outlinePosRight;
				outlinePosRight.z = steerRightPad.transform.position.z;
				steerRightPad.transform.position = outlinePosRight;
			}
		}
		// While the button is held, values come from the clamped offset from where the press
		// began, as on touch; the pad's drawing eases at 10 units per second.
		if (Input.GetMouseButton(0)) {
			if (Input.mousePosition.x < Screen.width / 2) {
				Vector3 leftMouse = cameraHud.ScreenToWorldPoint(Input.mousePosition);
				leftMouse.z = steerLeftPad.transform.position.z;
				Vector3 leftOffset = leftMouse - outlinePosLeft;
				Vector3 leftPadPos = outlinePosLeft + Vector3.ClampMagnitude(leftOffset, touchpadTravel);
				leftvert = (leftPadPos.y - steerLeftOutline.transform.position.y) / touchpadTravel;
				lefthorz = (leftPadPos.x - steerLeftOutline.transform.position.x) / touchpadTravel;
				steerLeftPad.transform.position = Vector3.MoveTowards(steerLeftPad.transform.position, leftPadPos, 10f * Time.deltaTime);
			}
			if (Input.mousePosition.x >= Screen.width / 2) {
				Vector3 rightMouse = cameraHud.ScreenToWorldPoint(Input.mousePosition);
				rightMouse.z = steerRightPad.transform.position.z;
				Vector3 rightOffset = rightMouse - outlinePosRight;
				Vector3 rightPadPos = outlinePosRight + Vector3.ClampMagnitude(rightOffset, touchpadTravel);
				rightvert = (rightPadPos.y - steerRightOutline.transform.position.y) / touchpadTravel;
				righthorz = (rightPadPos.x - steerRightOutline.transform.position.x) / touchpadTravel;
				steerRightPad.transform.position = Vector3.MoveTowards(steerRightPad.transform.position, rightPadPos, 10f * Time.deltaTime);
			}
		} else {
			// On release each pad eases back toward its origin at 2 units per second and both are
			// hidden.
			steerLeftPad.transform.position = Vector3.MoveTowards(steerLeftPad.transform.position, outlinePosLeft, 2f * Time.deltaTime);
			steerRightPad.transform.position = Vector3.MoveTowards(steerRightPad.transform.position, outlinePosRight, 2f * Time.deltaTime);
			hideSteeringLeft();
			hideSteeringRight();
		}
		// A click that hit a HUD button hides the pads, so the click does not show a stick.
		if (didTapButton) {
			hideSteeringLeft();
			hideSteeringRight();
		}
	}

	void showSteeringLeft() {
		// With animControls the pads fade through alpha: showing cancels any running tweens and
		// goes to 0.5 in 0.01 s. Otherwise the objects are simply switched on or off.
		if (animControls) {
			LeanTween.cancel(steerLeftOutline);
			LeanTween.cancel(steerLeftPad);
			LeanTween.alpha(steerLeftOutline, 0.5f, 0.01f);
			LeanTween.alpha(steerLeftPad, 0.5f, 0.01f);
		} else {
			steerLeftOutline.active = true;
			steerLeftPad.active = true;
		}
	}

	void hideSteeringLeft() {
		if (animControls) {
			// A new fade starts only when no tween is running, so the calls made every frame do
			// not restart the fade each time.
			if (!LeanTween.isTweening(steerLeftOutline)) {
				LeanTween.alpha(steerLeftOutline, 0f, fadeControlTime);
			}
			if (!LeanTween.isTweening(steerLeftPad)) {
				LeanTween.alpha(steerLeftPad, 0f, fadeControlTime);
			}
		} else {
			steerLeftPad.active = false;
			steerLeftOutline.active = false;
		}
	}

	void showSteeringRight() {
		if (animControls) {
			LeanTween.cancel(steerRightOutline);
			LeanTween.cancel(steerRightPad);
			LeanTween.alpha(steerRightOutline, 0.5f, 0.01f);
			LeanTween.alpha(steerRightPad, 0.5f, 0.01f);
		} else {
			steerRightOutline.active = true;
			steerRightPad.active = true;
		}
	}

	void hideSteeringRight() {
		if (animControls) {
			if (!LeanTween.isTweening(steerRightOutline)) {
				LeanTween.alpha(steerRightOutline, 0f, fadeControlTime);
			}
			if (!LeanTween.isTweening(steerRightPad)) {
				LeanTween.alpha(steerRightPad, 0f, fadeControlTime);
			}
		} else {
			steerRightPad.active = false;
			steerRightOutline.active = false;
		}
	}

	public void setHoldItem(string itemName, string itemGroup) {
		// Stores the held item's name and group; fireGun and clickAttackButton test the group
		// prefix hand-gun.
		holdItemName = itemName;
		holdItemGroup = itemGroup;
		hud.instance.showFireBtns();
	}

	void clickAttackButton() {
		if (holdItemGroup.StartsWith("hand-gun")) {
			fireGun();
		}
	}

	void fireGun() {
		// The lockout starts before the ammo test, so clicking with no ammo plays the empty sound
		// at most once per coolDownTime.
		if (Time.time > coolDownCount) {
			coolDownCount = Time.time + coolDownTime;
			if (aa.instance.ppammo <= 0) {
				SoundManager.instance.playSound("noammo", tr.position, 1f, 1f, false, null);
				return;
			}
			leftvert = lefthorz = rightvert = righthorz = 0f;
			fireSlowDown = Time.time + 0.25f;
			// When no hand item is set the inventory resets it, because the firepoint lookup below
			// needs an item.
			if (InvManager.instance.currentHandItem == null) {
				InvManager.instance.resetHandItem();
			}
			Transform gunFirePoint = InvManager.instance.currentHandItem.GetComponent<ItemProps>().firepoint.transform;
			DamageMan.instance.gunSmokeAndSound(holdItemGroup, gunFirePoint.position);
			lmove.recoil();

			// 5625 is 75 squared, so every zombie within 75 units of the player is told by RPC, on
			// all clients, to hunt the local player.
			foreach (Zombie zombie in Zombie.AllZombiesById.Values) {
				if ((zombie.transform.position - LocalPlayerMove.Instance.transform.position).sqrMagnitude < 5625f) {
					zombie.PView.RPC("ChangeZombieState", PhotonTargets.All, new object[] { (int)Zombie.ZombieState.HuntingPlayer, LocalPlayerMove.Instance.PView.viewID, 0f });
				}
			}

			// Defaults used when no GunProps entry matches: 0.5 s cooldown, 100 damage and recoil
			// 5.
			GunProperties gun = new GunProperties();
			gun.FireCooldown = 0.5f;
			gun.BaseDamage = 100f;
			gun.recoil = 5f;
			foreach (GunProperties props in GunProps) {
				// The match is by substring, so an entry with GunName pistol matches an item named
				// pistol(Clone). Semi-auto guns clear the hold flag so one press fires one shot.
				if (InvManager.instance.currentHandItem.name.Contains(props.GunName)) {
					gun = props;
					if (fireButtonDown && props.semiAuto) {
						fireButtonDown = false;
					}
					break;
				}
			}
			coolDownCount = Time.time + gun.FireCooldown;

			// Sets one bit for each of eleven layers. A name that is not defined gives -1, and 1
			// << -1 in C# sets bit 31.
			LayerMask hitMask = 0;
			hitMask.value |= 1 << LayerMask.NameToLayer("Default");
			hitMask.value |= 1 << LayerMask.NameToLayer("staticobjects");
			hitMask.value |= 1 << LayerMask.NameToLayer("player");
			hitMask.value |= 1 << LayerMask.NameToLayer("playerhead");
			hitMask.value |= 1 << LayerMask.NameToLayer("terrain");
			hitMask.value |= 1 << LayerMask.NameToLayer("Obstacles");
			hitMask.value |= 1 << LayerMask.NameToLayer("zombie");
			hitMask.value |= 1 << LayerMask.NameToLayer("zombieRD");
			hitMask.value |= 1 << LayerMask.NameToLayer("vehicledriver");
			hitMask.value |= 1 << LayerMask.NameToLayer("vehiclepassenger");
			hitMask.value |= 1 << LayerMask.NameToLayer("animal");

			// Aims straight through the centre of the active camera's view, out to 2000 units.
			Ray aimRay = cameraMain.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f));
			if (Physics.Raycast(aimRay, out hit, 2000f, hitMask.value)) {
				print("Gun Hit collider=" + hit.collider.name + " tag=" + hit.collider.gameObject.tag + " hit distance=" + hit.distance);
				Zombie hitZombie = hit.collider.GetComponent<Zombie>();
				// A Zombie component on the hit collider takes the damage directly; anything else
				// goes to DamageMan with the hit point and normal.
				if (hitZombie != null) {
					hitZombie.TakeHitFromLocalPlayer((int)gun.BaseDamage, PhotonNetwork.player.ID, hit.point);
				} else {
					DamageMan.instance.hit("gun", holdItemGroup, (int)gun.BaseDamage, hit.collider.gameObject.transform.position, PhotonNetwork.player.ID, "player", hit.collider.gameObject, hit.point, hit.normal, 0f);
				}
			}
			// Recoil example with recoil 5: currentXRotation drops by 2.5 to 5 degrees, and yaw
			// shifts by -2.5 to 2.5 degrees.
			LocalPlayerMove.Instance.currentXRotation -= Random.Range(gun.recoil * 0.5f, gun.recoil);
			LocalPlayerMove.Instance.xRotation = LocalPlayerMove.Instance.currentXRotation;
			LocalPlayerMove.Instance.transform.localRotation *= Quaternion.Euler(0f, Random.Range(-gun.recoil * 0.5f, gun.recoil * 0.5f), 0f);
			// The ammo count is saved after every shot and the HUD updated.
			aa.instance.ppammo--;
			aa.instance.savePlayerPrefs();
			hud.instance.showammo();
		}
	}

	IEnumerator DelayedAdvertShow() {
		yield return new WaitForSeconds(4f);
		if (aa.instance.ppnoads != 1) {
			AdMediator.showInterstitial();
		}
	}

	public void die(string killerType, int killerID) {
		hideSteeringLeft();
		hideSteeringRight();
		// Repeated death reports are ignored once state is dead.
		if (state == "dead") {
			return;
		}
		StartCoroutine("DelayedAdvertShow");
		// Leaves the car first. Then ppgopos and saved health are cleared, so the next start uses
		// a spawn point with fresh stats.
		if (incar) getInOutCar();
		aa.instance.resetItems();
		aa.instance.ppgopos = 0;
		aa.instance.ppgophealth = 0;
		aa.instance.savePlayerPrefs();
		state = "dead";

		// The analytics killer is zombie when the type contains zombie, hunger when it contains
		// HUNGER, and player otherwise; the duration is time since spawn.
		string killer = killerType.Contains("zombie") ? "zombie" : (killerType.Contains("HUNGER") ? "hunger" : "player");
		DeltaDNA.GameEvent deathEvent = new DeltaDNA.GameEvent("playerDeath").AddParam("duration", Time.time - LocalPlayerMove.Instance.spawnTime).AddParam("killer", killer);
		DeltaDNA.DDNA.Instance.RecordEvent(deathEvent);

		if (killerType.Contains("zombie")) {
			dieReason = "EATEN BY ZOMBIES.";
		} else {
			dieReason = "KILLED BY " + killerType;
		}
		hud.instance.showHudScreen("die");
		switchCamera("die");
		// The death camera sits 1.8 units above the body, rolled 45 degrees, and looks at it.
		Vector3 diePos = tr.position;
		diePos.y = diePos.y + 1.8f;
		cameraDie.transform.Rotate(0f, 0f, 45f);
		cameraDie.transform.position = diePos;
		cameraDie.transform.LookAt(tr);
		if (killerType.Contains("zombie")) {
			// Range(0, 100) gives 0 to 99, so values 31 to 99 (69 in 100) play deadMusic; the rest
			// play deadMusic2 at the higher last argument.
			if (Random.Range(0, 100) > 30) {
				SoundManager.instance.playSound("deadMusic", Vector3.zero, 1f, 1f, false, null);
			} else {
				SoundManager.instance.playSound("deadMusic2", Vector3.zero, 1f, 1.3f, false, null);
			}
		} else {
			SoundManager.instance.playSound("deadMusic2", Vector3.zero, 1f, 1f, false, null);
		}
		// Slow motion at 0.3 makes loadMenu's 3 s wait, which runs in scaled time, take 10 real
		// seconds before time goes back to normal and the menu loads.
		Time.timeScale = 0.3f;
		StartCoroutine(loadMenu());
	}

	public void setCameraDieTarget(Transform targ) {
		// Called by CamTarget when another player enters its trigger, so the death camera orbits
		// that player.
		cameraDie.GetComponent<RotateAndOrbit>().activate(targ);
	}

	IEnumerator loadMenu() {
		yield return new WaitForSeconds(3f);
		Time.timeScale = 1f;
		StartCoroutine("ReturnToMenus");
	}

	void showScope(bool showit) {
		if (showit) {
			hud.instance.showHudScreen("scope");
			switchCamera("scope");
			usingScope = true;
		} else {
			switchCamera("firstperson");
			usingScope = false;
			hud.instance.showHudScreen("playing");
		}
	}

	public void getInOutCar() {
		// On foot, a seat is asked for only when near a car with a valid pendingCarNumber; in a
		// car, leaving is asked for. Either way VehicleMan decides, and the result is applied in
		// OnResultRequestSeat or OnResultRequestLeaveSeat.
		if (!incar) {
			if (nearVehicle) {
				if (pendingCarNumber == -1) {
					return;
				}
				VehicleMan.instance.requestSeat(PhotonNetwork.player.ID, pendingCarNumber);
			}
		} else {
			VehicleMan.instance.requestLeaveSeat(PhotonNetwork.player.ID, currentCarNumber, currentDriveState);
		}
	}

	public void enterTriggerVehicle(GameObject thecar) {
		// Trigger events are ignored while seated, so driving past other cars does not change the
		// pending car.
		if (!incar) {
			nearVehicle = true;
			pendingCarNumber = VehicleMan.instance.getCarNumber(thecar.name);
			hud.instance.BtnVehicle.GetComponent<UnityEngine.UI.Button>().interactable = true;
		}
	}

	public void exitTriggerVehicle(GameObject thecar) {
		if (!incar) {
			nearVehicle = false;
			pendingCarNumber = -1;
			hud.instance.BtnVehicle.GetComponent<UnityEngine.UI.Button>().interactable = false;
		}
	}

	public void OnResultRequestSeat(int carNumber, string seatState) {
		// A full answer leaves the player on foot. Otherwise the CharacterController and hand
		// triggers are switched off and held items put away, and the player is parented to the
		// driver or passenger seat with zero local rotation.
		if (seatState != "full") {
			currentCarNumber = carNumber;
			currentDriveState = seatState;
			incar = true;
			player.GetComponent<CharacterController>().enabled = false;
			lmove.rightHandTrigger.active = false;
			lmove.leftHandTrigger.active = false;
			InvManager.instance.putAwayHandItems();
			currentVehicle = VehicleMan.instance.cars[carNumber].transform;
			if (currentDriveState == "driving") {
				player.transform.parent = VehicleMan.instance.carDriverSeats[carNumber].transform;
				player.transform.position = VehicleMan.instance.getDriverSeatPosition(carNumber);
				cameraCar.GetComponent<SmoothFollowCar>().showInUpdate = false;
			} else {
				player.transform.parent = VehicleMan.instance.carPassengerSeats[carNumber].transform;
				player.transform.position = VehicleMan.instance.getPassengerSeatPosition(carNumber);
				cameraCar.GetComponent<SmoothFollowCar>().showInUpdate = true;
			}
			player.transform.localRotation = Quaternion.identity;
			// The car camera is set up only after currentCarNumber and currentVehicle, because
			// carCamSwitch reads both; only a driver gets CarUserControl turned on.
			switchCamera("car");
			carCamSwitch("thirdperson");
			lmove.carNumber = currentCarNumber;
			lmove.playerState = currentDriveState;
			lmove.getincar(currentDriveState);
			if (currentDriveState == "driving") {
				VehicleMan.instance.cars[carNumber].GetComponent<CarUserControl>().enabled = true;
				VehicleMan.instance.cars[carNumber].GetComponent<CarUserControl>().startMove();
			}
			VehicleMan.instance.cars[carNumber].GetComponent<carEffects>().activate();
		}
	}

	public void OnResultRequestLeaveSeat() {
		// currentCarNumber is read throughout and reset to -1 only at the end; resetting it
		// earlier would index the car list with -1.
		incar = false;
		VehicleMan.instance.cars[currentCarNumber].GetComponent<CarUserControl>().enabled = false;
		currentVehicle = VehicleMan.instance.cars[currentCarNumber];
		player.transform.parent = null;
		if (currentDriveState == "driving") {
			currentVehicle.GetComponent<carEffects>().deactivate();
			player.transform.position = VehicleMan.instance.getOutPositionDriver(currentCarNumber);
		} else {
			player.transform.position = VehicleMan.instance.getOutPositionPassenger(currentCarNumber);
		}
		// On getting out, the player faces the car's yaw with pitch and roll at zero. The capsule
		// collider stays off, as at spawn.
		Quaternion exitRotation = Quaternion.Euler(0f, VehicleMan.instance.cars[currentCarNumber].transform.eulerAngles.y, 0f);
		player.transform.rotation = exitRotation;
		switchCamera("thirdperson");
		if (currentDriveState == "driving") {
			VehicleMan.instance.stopCar(currentCarNumber);
		}
		lmove.getoutcar();
		player.GetComponent<CharacterController>().enabled = true;
		player.GetComponent<CapsuleCollider>().enabled = false;
		lmove.rightHandTrigger.active = true;
		lmove.leftHandTrigger.active = true;
		currentCarNumber = -1;
		currentDriveState = "";
		// incar is already false here, so this clears the pending car and disables the vehicle
		// button.
		exitTriggerVehicle(null);
		setgameState("playing");
	}

	public void remotePlayerInCar(GameObject remoteplayer, string dstate, int carNumber) {
		// Applies to remote players only. Unless the local player is driving that same car, the
		// car is switched to a remote driver. The remote body is seated and loses its
		// CharacterController.
		if (remoteplayer != player) {
			remoteplayer.GetComponent<NetworkPlayerMove>().remoteCollider.SetActive(false);
			if (!(currentDriveState == "driving" && currentCarNumber == carNumber)) {
				VehicleMan.instance.cars[carNumber].GetComponent<CarUserControl>().remoteDriver();
				cameraCar.GetComponent<SmoothFollowCar>().showInUpdate = true;
			}
			if (dstate == "driving") {
				remoteplayer.transform.parent = VehicleMan.instance.carDriverSeats[carNumber].transform;
				remoteplayer.transform.position = VehicleMan.instance.getDriverSeatPosition(carNumber);
			} else {
				remoteplayer.transform.parent = VehicleMan.instance.carPassengerSeats[carNumber].transform;
				remoteplayer.transform.position = VehicleMan.instance.getPassengerSeatPosition(carNumber);
			}
			remoteplayer.transform.localRotation = Quaternion.identity;
			CharacterController remoteController = remoteplayer.transform.GetComponent<CharacterController>();
			if (remoteController) {
				Destroy(remoteController);
			}
		}
	}

	public void remotePlayerOutCar(GameObject remoteplayer, string dstate, int carNumber) {
		if (remoteplayer != player) {
			remoteplayer.transform.parent = null;
			// A car number of -1 only unparents the remote player, leaving it where it was.
			if (carNumber == -1) {
				return;
			}
			if (dstate == "driving") {
				remoteplayer.transform.position = VehicleMan.instance.getOutPositionDriver(carNumber);
			} else {
				remoteplayer.transform.position = VehicleMan.instance.getOutPositionPassenger(carNumber);
			}
			Quaternion exitRotation = Quaternion.Euler(0f, VehicleMan.instance.cars[carNumber].transform.eulerAngles.y, 0f);
			remoteplayer.transform.rotation = exitRotation;
			remoteplayer.GetComponent<NetworkPlayerMove>().remoteCollider.SetActive(true);
		}
	}

	IEnumerator adjustseat() {
		// When the count starts at 0 it waits one frame before snapping; any other count snaps at
		// once. The snap puts currentRemotePlayer at its parent's origin.
		if (currentRemoteCount == 0) {
			currentRemoteCount++;
			yield return new WaitForSeconds(0f);
			StartCoroutine("adjustseat");
		} else {
			adjustSeatPos();
		}
	}

	void adjustSeatPos() {
		currentRemotePlayer.transform.localPosition = Vector3.zero;
		currentRemotePlayer.transform.localRotation = Quaternion.identity;
	}

	void ConnectToServerFail() {
		Application.LoadLevel("testmenu");
		AdManager.instance.AdMobHideBanner();
	}

	void carCamSwitch(string themode) {
		// Third person unparents the camera and follows the car's focus point. First person
		// parents it to the car's child camFP at zero offset and zero rotation.
		camModeCar = themode;
		switch (themode) {
		case "thirdperson":
			cameraCar.transform.parent = null;
			cameraCar.GetComponent<SmoothFollowCar>().enabled = true;
			cameraCar.GetComponent<SmoothFollowCar>().target = VehicleMan.instance.carsFocusTP[currentCarNumber].transform;
			break;
		case "firstperson":
			cameraCar.GetComponent<SmoothFollowCar>().enabled = false;
			cameraCar.transform.rotation = Quaternion.identity;
			cameraCar.transform.parent = currentVehicle.Find("camFP").transform;
			cameraCar.transform.localPosition = Vector3.zero;
			cameraCar.transform.localRotation = Quaternion.identity;
			break;
		}
	}

	public void showgmsg(string msg) {
		gmsg.text = msg;
	}

	public void showgmsg2(string msg) {
		gmsg2.text = msg;
	}

	void headlights() {
		if (incar) {
			// Toggles according to whether the lights object is active; it does nothing on foot.
			if (currentVehicle.GetComponent<carEffects>().lights.active) {
				currentVehicle.GetComponent<carEffects>().setLights("off");
			} else {
				currentVehicle.GetComponent<carEffects>().setLights("on");
			}
		}
	}

	void hideWater() {
		if (tr) {
			// The sea floor is shown only while the player is at or below height 50.
			if (tr.position.y > 50f) {
				if (seafloor.active) {
					seafloor.active = false;
				}
			} else if (!seafloor.active) {
				seafloor.active = true;
			}
		}
	}

	public void noStart() {
		// All failed-start paths end here and go back to the menu through ReturnToMenus.
		StartCoroutine("ReturnToMenus");
	}

	void setFog() {
	}

	IEnumerator pauseSec(float ttime) {
		yield return new WaitForSeconds(ttime);
	}

	public void showTD() {
		turd.SetActive(true);
	}

	/// <summary>
	/// Serializable so GunProps entries can be edited in the inspector; being a struct, fireGun
	/// works on a copy of the matched entry.
	/// </summary>
	[System.Serializable]
	public struct GunProperties {
		public string GunName;
		public float FireCooldown;
		public float BaseDamage;
		public float recoil;
		public bool semiAuto;
	}
}
