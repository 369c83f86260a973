/*
 * Runs the local player's per-frame loop as a small state machine keyed on the playerState string.
 * "init" waits for the game to start. "walking" reads stick values from GameManager, animates the
 * body and moves it through the CharacterController. "driving" forwards the same values to
 * VehicleMan and spends ppfuel, while "passenger" and "dead" mostly idle. Every living frame also
 * drains energy, lets food top energy and health back up, and reports a hunger death once food is
 * gone. Flags set by UI calls such as clickAttackButton, clickJumpButton and recoil are consumed
 * later in moveplayer, and LateUpdate then applies the clamped pitch to the spine and camera
 * holders.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DeltaDNA;


public class LocalPlayerMove : MonoBehaviour {
	
	/// <summary>
	/// Static, so every instance shares these speeds; Start copies half of walkSpeed into
	/// walkBackSpeed and strafeSpeed once, so later changes to walkSpeed do not reach those two.
	/// </summary>
	public static float walkSpeed = 4.0f;
	public static float runSpeed = 6.0f;
	
	/// <summary>
	/// Scales every energy cost in this class, from the passive drain in Update to punches, melee
	/// swings, runs and jumps.
	/// </summary>
	public static float energyLossMultipler = 1.0f;

	/// <summary>
	/// Minimum seconds between jumps; with the default of 1, a jump at time 10 blocks the next one
	/// until Time.time passes 11.
	/// </summary>
	public float bunnyHopDelay = 1.0f;
	/// <summary>
	/// Pitch bounds in degrees for xRotation, applied by Mathf.Clamp in moveplayer.
	/// </summary>
	public float spineRotateLowerLimit = -70.0f;
	public float spineRotateUpperLimit = 70.0f;

	public GameObject campivot;
	public GameObject spineRotateBone;
	public GameObject spineCameraHolderThird;
	public GameObject spineCameraHolderFirst;

	/// <summary>
	/// Earliest Time.time at which the next jump may start.
	/// </summary>
	public float bunnyHopDelayCount = 0;

	/// <summary>
	/// Until Time.time passes this value, which clearStart sets, the walking branch skips input and
	/// movement.
	/// </summary>
	private float delayTime = 0;
	
	private bool isRunning = false;

	private float accumulativeGravity = 0.0f; // accumulative gravity used to prevent character jitter in-between grounds.
	
	/// <summary>
	/// Fuel accumulated per second at full throttle: 0.1 means one ppfuel unit every 10 seconds of
	/// full throttle, or every 20 seconds at half throttle.
	/// </summary>
	private float defuelRate = 0.1f;
	
	private Vector3 xgravity = Vector3.zero;
	private Vector3 move = Vector3.zero;
	/// <summary>
	/// Index into VehicleMan.instance.cars, -1 while on foot; the driving branch reads
	/// cars[carNumber], so it must hold a valid index before playerState becomes "driving".
	/// </summary>
	public int carNumber = -1;

	public string holdItemName = "";
	public string holdItemGroup = "";
	public string holdItemType = "";
	public string holdItemGO = "";

	public bool holdingRifle = false;
	/// <summary>
	/// punchingLeft, punchingRight and meleeAttack are raised by the attack calls and cleared by
	/// moveplayer once the matching clip has finished.
	/// </summary>
	public bool punchingLeft = false;
	public bool punchingRight = false;
	public bool meleeAttack = false;
	/// <summary>
	/// One of "punch", "melee" or "gun", set by setHoldItem and read by clickAttackButton and
	/// moveplayer.
	/// </summary>
	public string attackType = "punch";

	/// <summary>
	/// Only the instance owned by this client registers here, or any instance in offline mode;
	/// OnDestroy clears it only if it still points at this one.
	/// </summary>
	public static LocalPlayerMove Instance { get; private set; }

	

	/// <summary>
	/// Longest time in seconds a recoil clip may run before moveplayer cuts it off.
	/// </summary>
	public float timeRecoil = 1.0f;

	
	/// <summary>
	/// Amount the controller height shrinks while crouching; the center drops by half of it so the
	/// feet stay in place.
	/// </summary>
	private float crouchDeltaHeight = 1.0f;

	

	public float gravity = 1.0f;

	public float speed = 10.0f;
	public float turnSpeed = 100.0f;
	public float jumpSpeed = 200.0f;
	public float crouchSpeed = 50.0f;
	/// <summary>
	/// String state read by Update: "init", "walking", "driving", "passenger", "flying" or "dead".
	/// </summary>
	public string playerState = "";

	public float lookSmoothDamp = 0.001f;
	public float lookupdownDampen = 0.8f;
	public float lookSpeed = 100.0f;

	/// <summary>
	/// Lower-body or whole-body clip name; animlayer2 holds the upper-body clip, and both are sent
	/// to setAnimState together.
	/// </summary>
	public string animlayer1 = "idle";
	public string animlayer2 = "";

	/// <summary>
	/// Position, rotation and stick values captured each frame: taken from the body while walking,
	/// from the car while driving, and zeroed while a passenger.
	/// </summary>
	public Vector3 mypos;
	public Quaternion myrot;

	public float myleftvert;
	public float mylefthorz;
	public float myrighthorz;
	public float myrightvert;

	
	/// <summary>
	/// Multiplier on look input, reduced while a scope is in use.
	/// </summary>
	private float slowdown = 1.0f;

	public string nname = "unknown player";
	public bool startJump = false;
	public bool underground = false;

	/// <summary>
	/// Local position the first-person camera snaps back to after the jump tween.
	/// </summary>
	public Vector3 fpsCamJumpReturn;

	public bool startedPunchingLeft = false;
	public bool startedPunchingRight = false;
	public bool startedMeleeAttack = false;

	public GameObject leftHandTrigger;
	public GameObject rightHandTrigger;

	private bool jumping = false;
	public bool attacking = false;
	private bool playRecoil = false;
	private bool playingRecoil = false;
	public int pstate = 0; // player state - 0 = walking, 1 = driving, 2 = passenger

	public List<GameObject> underWaterEffects;

	private float timeRecoilCount = 0;
	private RaycastHit hitInfo = new RaycastHit();

	private PlayerAnimations pa;
	private Transform tr;

	/// <summary>
	/// Velocity in local terms, rebuilt each walking frame; its y is kept across frames so jump
	/// speed and gravity carry over.
	/// </summary>
	private Vector3 moveDirection = Vector3.zero;

	/// <summary>
	/// Order matters here: the controller and animation references must exist before the first
	/// Update, and the "init" state makes Update wait for GameManager to reach "playing".
	/// </summary>
	private void Start() {
		// With the default walkSpeed of 4, backing up and strafing both move at 2.
		walkBackSpeed = walkSpeed/2;
		strafeSpeed = walkSpeed/2;
		nname = gameObject.name;
		tr = transform;

		cc = GetComponent<CharacterController>();
		pa = GetComponent<PlayerAnimations>();
		
		playerState = "init";
		animlayer2 = "";
		pstate = 0;

		this.PView = GetComponent<PhotonView>();

		// Instance points at this object only in offline mode or when this client owns the
		// PhotonView, so remote copies of the player never take it.
		if( PhotonNetwork.offlineMode==true) {
			Instance = this;
		}
		else if(PhotonNetwork.player.ID == GetComponent<PhotonView>().ownerId){
			Instance = this;
		}


		spawnTime = Time.time;

		// Two DeltaDNA events record the spawn settings and the starting inventory values.
		GameEvent spawnEvn = new GameEvent("playerSpawn")
			.AddParam("playerSensitivity", aa.instance.ppsens)
				.AddParam("walkSpeed", walkSpeed)
				.AddParam("runSpeed", runSpeed)
				.AddParam("singlePlayer", PhotonNetwork.offlineMode);


		DDNA.Instance.RecordEvent(spawnEvn);

		GameEvent spawnWeapons = new GameEvent("playerSpawnInventory")
						 .AddParam("ammo", aa.instance.ppammo)
						.AddParam("fuel", aa.instance.ppfuel)
						.AddParam("backpack1", aa.instance.ppbackpack1)
						.AddParam("backpack2", aa.instance.ppbackpack2);
		DDNA.Instance.RecordEvent(spawnWeapons);

		// Voice detection and transmission start disabled for this player.
		GetComponent<PhotonVoiceRecorder>().Detect = false;
		GetComponent<PhotonVoiceRecorder>().Transmit = false;
	}

	/// <summary>
	/// Clears the static Instance only when it still refers to this object, so destroying another
	/// copy leaves it intact.
	/// </summary>
	private void OnDestroy()
	{
		if(Instance == this)
		Instance = null;
	}

	private float walkBackSpeed;
	private float strafeSpeed;

	private bool disableCC;

	/// <summary>
	/// The CharacterController switch at the top applies the disableCC flag set by getincar and
	/// getoutcar on the next Update, not at the call itself.
	/// </summary>
	private void Update() {
		if(disableCC) {
			if(cc.enabled) cc.enabled = false;
		}
		else {
			if(!cc.enabled) cc.enabled = true;
		}

        if(playerState != "dead") {
            // A ray cast straight up for 100 units from 1.3 units above the feet, against layers 3
            // and 4, marks the player as underwater when it hits anything.
            Ray upRay = new Ray(transform.position + Vector3.up * 1.3f, Vector3.up);
            bool underwater = Physics.Raycast(upRay, 100, (1 << 3) | (1 << 4));
            foreach(GameObject go in GameManager.instance.underWaterEffects) go.SetActive(underwater);

			// The base drain is 0.03 energy per second, and underwater adds 1.5 more, so 10
			// seconds under costs 15.3 energy at a multiplier of 1.
			PlayerManager.instance.energy -= 0.03f * Time.deltaTime * energyLossMultipler;

            if (underwater)
            {
				PlayerManager.instance.energy -= 1.5f * Time.deltaTime * energyLossMultipler;
			}

			// Below 50 energy, food refills energy at up to 0.5 per second for a quarter of the
			// cost: with energy 49.8 and a 0.02 s frame, eleft is clamped from 0.2 to 0.01, energy
			// rises by 0.01 and food drops by 0.0025.
			if(PlayerManager.instance.food > 0) {
				if(PlayerManager.instance.energy < 50) { //food keeps energy from 50 or less down
					float eleft = 50 - PlayerManager.instance.energy;
					eleft = Mathf.Clamp(eleft, 0.0f, 0.5f*Time.deltaTime);
					PlayerManager.instance.energy += eleft;
					PlayerManager.instance.food -= eleft*0.25f;
				}
            }

			// Health below 1000 regains ten times hleft, up to 1000, with hleft capped at 0.1 per second: at
			// 0.02 s per frame health gains 0.02 and food loses 0.001.
			if (PlayerManager.instance.food > 0)
			{
				if (PlayerManager.instance.health < 1000) {
					float hleft = 1000 - PlayerManager.instance.health;
					hleft = Mathf.Clamp(hleft, 0.0f, 0.1f * Time.deltaTime);
					PlayerManager.instance.health = Mathf.Min(PlayerManager.instance.health + 10f*hleft, 1000);
					PlayerManager.instance.food -= hleft * 0.5f;
				}
			}
            

			// With no food, health drops by 5 per second, so 1000 health lasts 200 seconds before
			// a hunger death is reported and the player is killed.
			if(PlayerManager.instance.food <= 0) {
				PlayerManager.instance.food = 0;
				PlayerManager.instance.health -= 5f * Time.deltaTime;
				if(PlayerManager.instance.health <= 0) {
					GameManager.instance.die("HUNGER", 0);
					PlayerManager.instance.killPlayer();
				}
			}
			PlayerManager.instance.showHudHealth();
		}
        else {
            // Once dead, GameManager's underwater effects are hidden.
            foreach(GameObject go in GameManager.instance.underWaterEffects) go.SetActive(false);
        }


		// Mirrors energy and food into aa.instance every frame, whatever the state.
		aa.instance.ppgoenergy = PlayerManager.instance.energy;
		aa.instance.ppgofood = PlayerManager.instance.food;


		if(playerState == "walking") {
			// During the clearStart pause nothing moves, and mypos keeps its previous value.
			if (Time.time < delayTime)
			{

			}
			else
			{
				getInputs();
				moveplayer();
				mypos = tr.position;
				myrot = tr.rotation;

				// Only the forward and right-horizontal values are zeroed; the other two keep
				// their last value.
				myleftvert = 0f;
				myrighthorz = 0f;

				pstate = 0;
				carNumber = -1;
			}
		}
		else if(playerState == "driving") {
			getInputs();
			myleftvert = GameManager.instance.leftvert;
			mylefthorz = GameManager.instance.lefthorz;
			myrightvert = GameManager.instance.rightvert;
			myrighthorz = GameManager.instance.righthorz;

			// With no fuel, throttle is forced to zero and the empty-tank sound plays, while
			// steering still passes through.
			if(aa.instance.ppfuel <= 0 && myleftvert != 0) {
				myleftvert = 0;
				VehicleMan.instance.nofuelSound(carNumber);
			}

			VehicleMan.instance.setInputs(myleftvert, mylefthorz, myrightvert, myrighthorz, carNumber);
			mypos = VehicleMan.instance.cars[carNumber].transform.position;
			myrot = VehicleMan.instance.cars[carNumber].transform.rotation;

			// fueluse grows by the absolute throttle times 0.1 per second. Each time it reaches 1
			// it spends one ppfuel unit, saves prefs and refreshes the gas display. ppfuel is
			// floored at 0.
			if(myleftvert != 0 && aa.instance.ppfuel > 0) {
				fueluse += Mathf.Abs(myleftvert) * Time.deltaTime * defuelRate;
				if(fueluse >= 1f) {
					fueluse = 0;
					aa.instance.ppfuel -= 1;
					if(aa.instance.ppfuel <= 0) {
						aa.instance.ppfuel = 0;
					}
					aa.instance.savePlayerPrefs();
					hud.instance.showgas();
				}
			}
		}
		else if(playerState == "passenger") {
			myleftvert = 0f;
			mylefthorz = 0f;
			myrighthorz = 0f;
			myrightvert = 0f;
			mypos = Vector3.zero;
			myrot = Quaternion.identity;
		}
		else if(playerState == "flying") {
			getInputs();
			movePlane();
		}

		else if (playerState == "init")
		{
			// Stays in "init" until GameManager reports "playing", then clears any input held from
			// before and starts walking.
			if (GameManager.instance.state == "playing")
			{
				resetInputs();
				playerState = "walking";
			}
		}
	}

	/// <summary>
	/// Zeroes the four input axes so a stale value cannot move the player on the first walking
	/// frame.
	/// </summary>
	private void resetInputs() {
		moveforwardreverse = 0f;
		strafeleftright = 0f;
		lookupdown = 0f;
		turnleftright = 0f;
	}

	public void startGame() {
		playerState = "walking";
	}

	/// <summary>
	/// Also zeroes moveDirection and the pitch, leaving the spine level on the next LateUpdate.
	/// </summary>
	private void stopMovement() {
		moveforwardreverse = strafeleftright = lookupdown = turnleftright = 0f;
		moveDirection = Vector3.zero;
		xRotation = 0f;
		currentXRotation = 0f;
	}

	/// <summary>
	/// Coroutine that turns the player from startRot to endRot over rotateTime seconds with a
	/// smoothstep ease; a rotateTime of 0.5 gives a rate of 2, so i passes 1 after about half a
	/// second and the loop ends.
	/// </summary>
	IEnumerator RotateObject(Quaternion startRot, Quaternion endRot, float rotateTime){
		float i = 0.0f;
		float rate = 1.0f / rotateTime;
		while (i < 1.0f) {
			i += Time.deltaTime * rate;
			tr.rotation = Quaternion.Lerp(startRot, endRot, Mathf.SmoothStep(0.0f, 1.0f, i));
			yield return null;
		}
	}

	public float spawnTime = 0f;

	public float xRotation = 0;
	public float currentXRotation = 0;
	
	private float fueluse = 0f;

	public PhotonView PView;

	/// <summary>
	/// Runs after animation each frame, so the pitch overrides the animated spine; the bone turns
	/// about its local y while both camera holders turn about their local x by the same angle.
	/// </summary>
	private void LateUpdate() {
			if(playerState == "walking") {
				spineRotateBone.transform.localRotation = Quaternion.Euler(0f, currentXRotation, 0f);
				spineCameraHolderThird.transform.localRotation = Quaternion.Euler(currentXRotation, 0f, 0f);
				spineCameraHolderFirst.transform.localRotation = Quaternion.Euler(currentXRotation, 0f, 0f);
			}
	}
	
	/// <summary>
	/// Upper-body clip names go into animlayer2 and every other name replaces animlayer1; both
	/// layers are then sent together, so one layer is never changed without restating the other.
	/// </summary>
	private void animate(string theanimation) {
		if(theanimation == "holdRifle" || theanimation == "upperBodyIdle") {
			animlayer2 = theanimation;
		}
		else if(theanimation == "punchLeft" || theanimation == "punchRight" || theanimation == "hit") {
			animlayer2 = theanimation;
		}
		else if(theanimation == "recoil" || theanimation == "holdRifleLow") {
			animlayer2 = theanimation;
		}
		else {
			animlayer1 = theanimation;
		}
		pa.setAnimState(animlayer1,animlayer2);
	}

	/// <summary>
	/// Copies stick values from GameManager into the four axes; look values are scaled by slowdown,
	/// so with a scope active a full stick gives a tenth of the turn.
	/// </summary>
	private void getInputs() {
		if(playerState == "walking") {
			slowdown = 1f;
			if(GameManager.instance.usingScope) {
				slowdown = 0.05f;
				slowdown = 0.1f;
			}

			strafeleftright =  GameManager.instance.lefthorz;
			moveforwardreverse = GameManager.instance.leftvert;

			// prevent diagonal movement
			if(Mathf.Abs(strafeleftright) > 0.5f && Mathf.Abs(moveforwardreverse) < 0.5f) {
				// With strafe 0.8 and forward 0.3, forward is dropped; with forward 0.6, both stay
				// and the player moves diagonally.
				moveforwardreverse = 0f;
			}

			turnleftright = GameManager.instance.righthorz * slowdown;
			lookupdown = -GameManager.instance.rightvert * slowdown;

			// Clamps movement and turn to -1..1 so speeds and turn rates never exceed their set
			// values; look input is not clamped here.
			if(moveforwardreverse > 1f) moveforwardreverse =  1f;
			if(moveforwardreverse < -1f) moveforwardreverse =  -1f;
			if(strafeleftright > 1f) strafeleftright =  1f;
			if(strafeleftright < -1f) strafeleftright =  -1f;
			if(turnleftright > 1f) turnleftright =  1f;
			if(turnleftright < -1f) turnleftright =  -1f;
		}
		else if(playerState == "driving") {
			slowdown = 1f;
			strafeleftright =  GameManager.instance.lefthorz;
			moveforwardreverse = GameManager.instance.leftvert;
			turnleftright = GameManager.instance.righthorz * slowdown;
			lookupdown = -GameManager.instance.rightvert * slowdown;
		}
	}

	/// <summary>
	/// Crouching lowers the controller only once, since the crouching flag stops repeated calls
	/// from shrinking it further; ecrouch reverses the same amounts.
	/// </summary>
	private void scrouch() {
		if(!crouching) {
			crouching = true;
			speed = crouchSpeed;
			cc.height -= crouchDeltaHeight;
			cc.center -= new Vector3(0,crouchDeltaHeight/2,0);
		}
	}

	private void ecrouch() {
		if(crouching) {
			crouching = false;
			speed = crouchSpeed;
			cc.height += crouchDeltaHeight;
			cc.center += new Vector3(0,crouchDeltaHeight/2,0);
		}
	}
	private  bool crouching = false;

	private CharacterController cc;

	private void OnCollisionEnter(Collision collision) {
	}

	private void stopanimate(string theanimation) {
		pa.stopanimate(theanimation);
	}
	
	/// <summary>
	/// Only raises the flag; moveplayer plays the punch and clears the flag afterwards.
	/// </summary>
	public void startPunchLeft() {
		if(!punchingLeft) punchingLeft = true;
	}

	public void startPunchRight() {
		if(!punchingRight) punchingRight = true;
	}

	/// <summary>
	/// Entry point for the attack button; attacking blocks a second attack until moveplayer sees
	/// the current clip end.
	/// </summary>
	public void clickAttackButton() {
		if (!attacking)
		{
			attacking = true;
			if (attackType == "punch")
			{
				// A punch needs at least 2 energy and no recovery, and costs 0.4.
				// Random.Range(1,100) yields 1 to 99, so the values 41 to 99 (59 of 99) throw the
				// left punch.
				if(PlayerManager.instance.energy < 2f || hud.instance.isRecovering) {
					attacking = false;
					hud.instance.StartCoroutine("ShowNotEnoughEnergy");
				}
				else {
					PlayerManager.instance.energy -= 0.4f * energyLossMultipler;
					int roll = UnityEngine.Random.Range(1,100);
					if(roll>40) {
						startPunchLeft();
					}
					else {
						startPunchRight();
					}
				}
			}
			if (attackType == "melee")
			{
				// A melee swing needs 3 energy and costs 0.8 here, plus 0.7 more when moveplayer
				// starts the hit clip: 1.5 in total at a multiplier of 1.
				if(PlayerManager.instance.energy < 3 || hud.instance.isRecovering) {
					attacking = false;
					hud.instance.StartCoroutine("ShowNotEnoughEnergy");
				}
				else {
					PlayerManager.instance.energy -= 0.8f * energyLossMultipler;
					meleeAttack = true;
					SoundManager.instance.playSound("meleeSwing", transform.position, UnityEngine.Random.Range(0.7f, 1.1f),UnityEngine.Random.Range(0.3f, 0.6f), false, null);
				}
			}
		}
	}

	private void dd(string msg) {
	}

	/// <summary>
	/// Sets attackType and the rifle pose from the item group. Any "hand-gun" prefix takes the gun
	/// path at once, a group containing "reso" or an empty or "none" group means fists, and the
	/// listed tools mean melee. A group matching none of these keeps the previous attackType and
	/// holdingRifle.
	/// </summary>
	public void setHoldItem(string itemName, string itemGroup, string itemType) {
		holdItemName = itemName;
		holdItemGroup = itemGroup;
		holdItemType = itemType;
		// Clearing attacking lets the new item attack right away, even if an earlier swing was
		// still in progress.
		attacking = false;

		if(holdItemGroup != "" && holdItemGroup.StartsWith("hand-gun", System.StringComparison.Ordinal)) {
			attackType = "gun";
			setHoldRifleOn();
			GameManager.instance.setHoldItem(itemName,itemGroup);
		}
		else {
			if(holdItemGroup.Contains("reso")) {
				attackType = "punch";
				setHoldRifleOff();
			}
			switch(holdItemGroup) {
			case "":
				attackType = "punch";
				setHoldRifleOff();
				break;
			case "none":
				attackType = "punch";
				setHoldRifleOff();
				break;
			case "hand-gunm24":
				attackType = "gun";
				setHoldRifleOn();
				break;
			case "hand-gunm24nskull":
				attackType = "gun";
				setHoldRifleOn();
				break;
			case "hand-gunm24electrovibe":
				attackType = "gun";
				setHoldRifleOn();
				break;
			case "hand-gunm24sweetleaf":
				attackType = "gun";
				setHoldRifleOn();
				break;
			case "hand-guncarbine":
				attackType = "gun";
				setHoldRifleOn();
				break;
			case "hand-guncarbinemg":
				attackType = "gun";
				setHoldRifleOn();
				break;
			case "hand-gunautosniper":
				attackType = "gun";
				setHoldRifleOn();
				break;
			case "hand-gunnew":
				attackType = "gun";
				setHoldRifleOn();
				break;
			case "hand-gunak47":
				attackType = "gun";
				setHoldRifleOn();
				break;
			case "hand-hatchet":
				attackType = "melee";
				setHoldRifleOff();
				break;
			case "hand-pickaxe":
				attackType = "melee";
				setHoldRifleOff();
				break;
			case "hand-pipe":
				attackType = "melee";
				setHoldRifleOff();
				break;
			case "hand-wrench":
				attackType = "melee";
				setHoldRifleOff();
				break;
			case "hand-crowbar":
				attackType = "melee";
				setHoldRifleOff();
				break;
			case "hand-machete":
				attackType = "melee";
				setHoldRifleOff();
				break;
			case "hand-rollingpin":
				attackType = "melee";
				setHoldRifleOff();
				break;
			}
			GameManager.instance.setHoldItem(itemName,itemGroup);

		}
	}

	public void setHoldRifleOn() {
		holdingRifle = true;
	}

	/// <summary>
	/// Clearing animlayer2 drops the upper-body clip; the layers are sent on the next animate call.
	/// </summary>
	public void setHoldRifleOff() {
		holdingRifle = false;
		animlayer2 = "";
	}

	/// <summary>
	/// Flags one recoil and sets a deadline timeRecoil seconds ahead; moveplayer starts the clip
	/// and ends it at the deadline or when it stops on its own.
	/// </summary>
	public void recoil() {
// don't allow playing of the recoil continuously - otherwise it'll play too much when shooting rapidly
		playRecoil = true;
		playingRecoil = false;
		timeRecoilCount = Time.time + timeRecoil;
	}

	private void moveVehicle() {
		if(playerState != "driving") {
			return;
		}
	}

	float moveforwardreverse;
	float turnleftright;
	float lookupdown;
	float strafeleftright;

	private void movePlane() {

	}

	/// <summary>
	/// Makes Update skip all movement and the survival loop.
	/// </summary>
	public void die() {
		playerState = "dead";
	}

	/// <summary>
	/// Reports whether the punch-left clip state is enabled, and returns false when pa is missing.
	/// </summary>
	public bool isPlayingPunchLeft() {
		if(pa) {
			if (pa.playerAnimations[ pa.punchLeftAnimation.name ].enabled)
			{
				return true;
			}
			return false;
		}
		else {
			return false;
		}
	}

	public bool isPlayingPunchRight() {
		if(pa && pa.playerAnimations != null) {
			if (pa.playerAnimations[ pa.punchRightAnimation.name ].enabled)
			{
				return true;
			}
			return false;
		}
		else {
			return false;
		}
	}


	/// <summary>
	/// Puts the player in a car: "driving" gives pstate 1 and any other string gives pstate 2.
	/// Update switches the controller off, the held item is cleared, and for the driver the rifle
	/// pose and clips stop before the driving pose starts.
	/// </summary>
	public void getincar(string thestate) {
		
		playerState = thestate; // "passenger" vs "driving"
		
		if(playerState == "driving") {
			pstate = 1;
		} else {
			pstate = 2;
		}

		disableCC = true;

		if(pstate == 1) {
			setHoldItem("","","");
			setHoldRifleOff();
			stopanimate("holdRifle");
			stopanimate("holdRifleLow");
			animate("drivecar");
		} else {
			setHoldItem("","","");
			animate("passenger");
		}
	}
	
	/// <summary>
	/// Returns to walking on foot; carNumber resets to -1, and Update re-enables the controller.
	/// </summary>
	public void getoutcar() {
		playerState = "walking";
		pstate = 0;
		carNumber = -1;
		disableCC = false;
		animate("idlenofade");
		
		return;
	}

	/// <summary>
	/// Needs 1 energy and no recovery. The 0.5 cost is charged only when no jump is already pending
	/// or running, and startJump then waits for moveplayer to find the controller grounded.
	/// </summary>
	public void clickJumpButton() {
		if(PlayerManager.instance.energy < 1f || hud.instance.isRecovering) {
			hud.instance.StartCoroutine("ShowNotEnoughEnergy");
		}
		else {
			if(!jumping && !startJump)PlayerManager.instance.energy -= 0.5f * energyLossMultipler;
			startJump = true;
		}
	}
	
	/// <summary>
	/// Walking step, run from Update after getInputs. It advances attack clips, picks the move clip
	/// and its energy cost, and handles recoil. It then applies pitch and yaw and moves the
	/// controller with jump and capped gravity. It returns early until pa.animationsReady is true.
	/// </summary>
	private void moveplayer() {
		// animlayer1 is cleared each frame and refilled by whichever animate call follows.
		animlayer1 = "";

		if (playerState != "walking") return;
		
		if (!pa.animationsReady) return;
		if (attacking)
		{
			if (attackType == "punch")
			{
				// Two-stage handshake: while the clip state is off and not yet started, the clip
				// is started; once it is started and off again, the clip has ended, so the flags
				// and attacking are cleared.
				if (punchingLeft)
				{
					if (!pa.playerAnimations[pa.punchLeftAnimation.name].enabled)
					{
						if (startedPunchingLeft)
						{SoundManager.instance.playSound("meleeSwing", transform.position, 1f, 1f, false, null);
							startedPunchingLeft = false;
							punchingLeft = false;
							stopanimate("punchLeft");
							animlayer2 = "";	// else this frame's animate call starts the punch again
							attacking = false;
						}
						else
						{SoundManager.instance.playSound("meleeSwing", transform.position, 1f,1f, false, null);
							startedPunchingLeft = true;
							animate("punchLeft");
						}
					}
					if (pa.isAnimPlaying("punchLeft"))
					{
					}
				}
				if (punchingRight)
				{
					if (!pa.playerAnimations[pa.punchRightAnimation.name].enabled)
					{
						if (startedPunchingRight)
						{SoundManager.instance.playSound("meleeSwing", transform.position, 1f, 1f, false, null);
							startedPunchingRight = false;
							punchingRight = false;
							stopanimate("punchRight");
							animlayer2 = "";	// else this frame's animate call starts the punch again
							attacking = false;
						}
						else
						{SoundManager.instance.playSound("meleeSwing", transform.position, 1f, 1f, false, null);
							animate("punchRight");
							startedPunchingRight = true;
						}
					}
				}
			}
			if (attackType == "melee")
			{
				// Same handshake as the punches but using the hit clip; the extra 0.7 energy is
				// spent when the swing starts.
				if (meleeAttack)
				{
					if (!pa.playerAnimations[pa.hitAnimation.name].enabled)
					{
						if (startedMeleeAttack)
						{
							startedMeleeAttack = false;
							meleeAttack = false;
							attacking = false;
							stopanimate("hit");
						}
						else
						{
							animate("hit");
							startedMeleeAttack = true;
							PlayerManager.instance.energy -= 0.7f * energyLossMultipler;
						}
					}
				}
			}

		}
		else
		{
			// With no attack and no rifle, the upper-body layer is cleared.
			if (!holdingRifle) animlayer2 = "";
		}

		if (hud.instance.toggleRunWalk.isOn)
		{
			speed = runSpeed;
		}
		else
		{
			speed = walkSpeed;
		}

		// Turns in place only when both move axes are zero; positive turn input plays the clip
		// named turnleft.
		if (moveforwardreverse == 0 && strafeleftright == 0 && turnleftright != 0)
		{
			if (turnleftright > 0)
			{
				if (!jumping) animate("turnleft");
			}
			else
			{
				if (!jumping) animate("turnright");
			}
		}
		else if (moveforwardreverse > 0)
		{
			if (!jumping)
			{
				// Running costs 0.6 energy per second, or 0.9 with a rifle. Below 2 energy or
				// while recovering, the run toggle is switched off and the walk cost of 0.08 (0.12
				// with a rifle) applies instead.
				if (hud.instance.toggleRunWalk.isOn)
				{
					if (PlayerManager.instance.energy < 2f || hud.instance.isRecovering)
					{
						hud.instance.StartCoroutine("ShowNotEnoughEnergy");
						PlayerManager.instance.energy -= Time.deltaTime * 0.08f * energyLossMultipler;
						if (holdingRifle) PlayerManager.instance.energy -= Time.deltaTime * 0.04f * energyLossMultipler;
						animate("walk");
						playerState = "walking";
						speed = walkSpeed;
						hud.instance.toggleRunWalk.isOn = false;
					}
					else
					{
						animate("run");
						PlayerManager.instance.energy -= Time.deltaTime * 0.6f * energyLossMultipler;
						if (holdingRifle) PlayerManager.instance.energy -= Time.deltaTime * 0.3f * energyLossMultipler;
					}
				}
				else
				{
					PlayerManager.instance.energy -= Time.deltaTime * 0.08f * energyLossMultipler;
					if (holdingRifle) PlayerManager.instance.energy -= Time.deltaTime * 0.04f * energyLossMultipler;
					animate("walk");
				}
			}
			else
			{
				// Forward motion in mid-jump always uses runSpeed.
				speed = runSpeed;
			}
		}
		else if (moveforwardreverse < 0)
		{
			// Backing up moves at walkBackSpeed and costs 0.1 energy per second, the same cost as
			// both strafes.
			speed = walkBackSpeed;
			if (!jumping)
			{
				animate("walkback");
				PlayerManager.instance.energy -= Time.deltaTime * 0.1f * energyLossMultipler;
			}
		}
		else if (strafeleftright > 0) { speed = strafeSpeed; if (!jumping) { animate("straferight"); PlayerManager.instance.energy -= Time.deltaTime * 0.1f * energyLossMultipler; } }
		else if (strafeleftright < 0) { speed = strafeSpeed; if (!jumping) { animate("strafeleft"); PlayerManager.instance.energy -= Time.deltaTime * 0.1f * energyLossMultipler; } }
		else { if (!jumping) animate("idle"); }

		// Rifle pose: a pending recoil uses the same start-then-end handshake as the punches and
		// is also cut at timeRecoilCount; otherwise the hold clip is reapplied each frame.
		if (holdingRifle)
		{
			if (playRecoil)
			{
				if (!pa.playerAnimations[pa.recoilAnimation.name].enabled)
				{
					if (playingRecoil)
					{
						playingRecoil = false;
						playRecoil = false;
						stopanimate("recoil");
					}
					else
					{
						animate("recoil");
						playingRecoil = true;
					}
				}
				else
				{
					if (Time.time > timeRecoilCount)
					{
						playingRecoil = false;
						playRecoil = false;
						stopanimate("recoil");
						if (isRunning)
						{
							animate("holdRifleLow");
						}
						else
						{
							animate("holdRifle");
						}
					}
				}
			}
			else
			{
				stopanimate("recoil");
				if (isRunning)
				{
					animate("holdRifleLow");
				}
				else
				{
					animate("holdRifle");
				}
			}
		}



			// rotate the x axis is the spine, rotate the y axis is the torso
			xRotation += lookupdown * Time.deltaTime*lookSpeed;
			// With lookSpeed 100 and a full stick, pitch changes by 100 degrees per second, for
			// example 2 degrees in a 0.02 s frame, and stops at the limits.
			xRotation = Mathf.Clamp(xRotation, spineRotateLowerLimit, spineRotateUpperLimit);
			currentXRotation = xRotation;
			// Yaw goes straight onto the body, at up to turnSpeed degrees per second (100 by
			// default).
			tr.Rotate(0, turnleftright*turnSpeed*Time.deltaTime, 0);

			// Horizontal speed comes from the axes while y keeps last frame's vertical speed;
			// TransformDirection then turns it into world space around the body's yaw.
			moveDirection = new Vector3(strafeleftright * speed, moveDirection.y, moveforwardreverse * speed);
			moveDirection = tr.TransformDirection(moveDirection);

			// In the air, a ray cast down on the terrain layer for up to 3500 units finds the
			// ground. Ground more than 2 units below plays the fall clip. Ground more than 80
			// units below, or a height above 200, snaps the player to 1 unit over the hit point: a
			// player at y 150 over ground at 50 lands at 51.
			if (!cc.isGrounded) {
				hitInfo = new RaycastHit();
				LayerMask tmask = 1 << LayerMask.NameToLayer("terrain");
				if (Physics.Raycast(new Ray(tr.position, Vector3.down), out hitInfo, 3500, tmask))
				{
					float distbelow = Vector3.Distance(tr.position, hitInfo.point);
					if (distbelow > 2.0f)
					{
						//falling
						animate("jump");
						if (distbelow <= 80f && tr.position.y <= 200f)
						{
							// far jump
						}
						else {
							// warp them to the ground because they're far above
							tr.position = new Vector3(tr.position.x, hitInfo.point.y + 1, tr.position.z);
						}

					}
				}
				else
				{
					// No terrain below marks the player as underground.
					underground = true;
				}

				// A player below y -65 is placed back at height 2.
				if (tr.position.y < -65)
				{
					tr.position = new Vector3(tr.position.x, 2, tr.position.z);
				}
				
			}
			else
			{
				accumulativeGravity = 0f; // ensure that gravity doesn't accumulate and lead to jitter motions during a non-flying state.
				moveDirection.y = 0.0f;
				jumping = false;
			}

			if (cc.isGrounded)
			{
				// A jump starts only on the ground and after bunnyHopDelayCount. It sets the
				// vertical speed to jumpSpeed, which Move scales by the frame time, and tweens the
				// first-person camera up 1.5 units over 0.3 s. startJump is cleared even when the
				// delay blocks the jump.
				if(startJump || Input.GetButton ("Jump")) {
					if (Time.time > bunnyHopDelayCount) {
						bunnyHopDelayCount = Time.time + bunnyHopDelay;
						moveDirection.y = jumpSpeed;
				
					Vector3 vy = GameManager.instance.playerCameraFirstPerson.transform.position;
					LeanTween.moveY(GameManager.instance.playerCameraFirstPerson, vy.y+1.5f, 0.3f).setEase(LeanTweenType.easeOutQuad).setOnComplete(moveCamBack);
				
				animate("jump");
						jumping = true;
					}

					startJump = false;
				}
			}

	
			accumulativeGravity += 9.8f * Time.deltaTime; // time will vary on different devices, We don't want the player to gain
			//gravity too slow or too fast causing a infamous floating effect.
			if (accumulativeGravity > 50 * Time.deltaTime)
			{
				accumulativeGravity = 50 * Time.deltaTime;
			}

			// Gravity grows by 9.8 per second, capped at 50 times the frame time: at 0.02 s per
			// frame the cap is 1, reached after about six frames, and that much is then taken from
			// moveDirection.y every frame.
			moveDirection.y -= accumulativeGravity;
		// Move takes a displacement, so the velocity is scaled by the frame time here.
		cc.Move(moveDirection * Time.deltaTime);
	}

	
	/// <summary>
	/// Lifts the player 10 units straight up.
	/// </summary>
	private void stopFall() {
		tr.position = new Vector3(tr.position.x, tr.position.y+10, tr.position.z);
	}

	/// <summary>
	/// Second leg of the jump camera bob, moving down 1.6 units over 0.7 s. The two tweens add up
	/// to -0.1, so moveCamBack2 then snaps the camera back to fpsCamJumpReturn.
	/// </summary>
	private void moveCamBack() {
		Vector3 vy = GameManager.instance.playerCameraFirstPerson.transform.position;
		LeanTween.moveY(GameManager.instance.playerCameraFirstPerson, vy.y-1.6f, 0.7f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(moveCamBack2);
	}

	private void moveCamBack2() {
		GameManager.instance.playerCameraFirstPerson.transform.localPosition = fpsCamJumpReturn;
	}

	/// <summary>
	/// Clears both the local and the GameManager input so nothing stale moves the player, and
	/// pauses walking for 0.1 s through delayTime.
	/// </summary>
	public void clearStart() {//just fall
		moveforwardreverse = 0f;
		strafeleftright = 0f;
		lookupdown = 0f;
		turnleftright = 0f;
		GameManager.instance.lefthorz = 0;
		GameManager.instance.leftvert = 0;
		GameManager.instance.righthorz = 0;
		GameManager.instance.rightvert = 0;
		
		moveDirection = Vector3.zero;

		delayTime = Time.time + 0.1f;
	}

	/// <summary>
	/// True below height -3 or above height 250.
	/// </summary>
	private bool playerOutBounds() {
		return tr.position.y < -3f || tr.position.y > 250f;
	}



}
