/*
 * Runs the main menu scene. Start waits for a boot flag on the shared aa instance. bootComplete
 * then loads saved settings into the UI, shows the front page, starts connecting to Photon and
 * fetches a news message. UI buttons reach tapUIbutton by name, which switches menu groups through
 * showMenu and sub-panels through showPanel, or starts the solo, create, join, shop and coupon
 * actions. Lobby rooms are copied into the arooms string table, which the room buttons and the
 * join path read by row index. Each way of starting a game writes its choices to photonVars and
 * pubs, sets state to "loadlevel" and disconnects, so OnDisconnectedFromPhoton performs the scene
 * load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Several public methods, such as clickDialog, clickPassword, OnVoiceToggle and the
/// successPurchase_/failPurchase_ pairs, are never called inside this class, so they are entered by
/// name from outside it; renaming one breaks that link.
/// </summary>
public class menu : Photon.MonoBehaviour {

	private static menu s_Instance;
	/// <summary>
	/// Lazy accessor: it first looks for a menu already in the scene and only then creates a new
	/// "menu" GameObject with this component added. A component created here has none of the
	/// inspector references set, so its public fields stay null.
	/// </summary>
	public static menu instance {get{
			if (s_Instance == null){
				s_Instance = FindObjectOfType(typeof(menu)) as menu;
			}
			if (s_Instance == null) {
				GameObject go = new GameObject ("menu");
				s_Instance = go.AddComponent(typeof(menu)) as menu;
				Debug.Log ("Could not locate an AdManager object.  AManager was Generated Automaticly.");
			}
			return s_Instance;
		}}

	/// <summary>
	/// Scene name passed to Application.LoadLevel in loadLevel. It is empty by default, so it must
	/// be set before any game start reaches loadLevel.
	/// </summary>
	public string loadLev = string.Empty;
	private string currentPurchaseType = string.Empty;

	private string platform = "windows";
	/// <summary>
	/// Menu state: "boot" until bootComplete sets "menu"; tapUIbutton ignores taps unless it is
	/// "menu"; "loadlevel" marks a pending scene load that OnDisconnectedFromPhoton and
	/// OnAdComplete_menu act on; "exit" keeps exit from running twice.
	/// </summary>
	public string state = "boot";
	private string currentMenuGroup = string.Empty;
	private string currentPanel = string.Empty;
	private string currentNewGameName = string.Empty;
	private string currentGameName = string.Empty;
	/// <summary>
	/// Row index into arooms chosen by clickActiveGame and read by OnConfirmActiveGame, possibly
	/// after the password panel.
	/// </summary>
	private int pendingActiveGame = -1;
	/// <summary>
	/// Stored room password, trimmed and upper-cased so it can be compared with the typed entry,
	/// which is normalised the same way.
	/// </summary>
	private string pendingPassword = string.Empty;
	/// <summary>
	/// Key of the open confirmation dialog; clickDialog switches on it to decide which purchase a
	/// "yes" continues.
	/// </summary>
	private string currentDialog = string.Empty;

	public float tryConnectTime = 3f;

	private string newGameName = "Zombie Island";

	public Transform activeGamesContainer;
	public Transform top50zkillsContainer;
	public Transform top50pkillsContainer;
	public GameObject btnActiveGame;
	public GameObject btnTop50;
	public GameObject hintText;
	public GameObject blackScreen;
	public GameObject restoreBtn;
	public GameObject menuplayer;
	public GameObject menuUI;
	public GameObject txtLeadersNoConnection;
	public GameObject friendsListObject;
	public Slider drawDistance;

	private bool showingAd;
	private bool showingVideo;
	private bool showingPurchase;
	private bool checkingCoupon;
	private bool gotScores;
	private bool gettingScores;
	private bool loading;
	private Collider2D hitCol2D;
	public Camera cameraHud;
	private RaycastHit hit;
	private float tapposx;
	private Ray touchRay;
	private RaycastHit touchHit;
	private Vector2 touchPos;

	/// <summary>
	/// Running total of reward-video coins earned while this scene is open, shown in the
	/// earned-coins panel.
	/// </summary>
	private int zcoinsEarned;
	/// <summary>
	/// One check mark per shop item, indexed 0 to 7 in the same order as shopPurchase's switch, so
	/// the array needs at least eight entries. An active mark also blocks buying that item again.
	/// </summary>
	public GameObject[] shopCheckMarks;

	private bool connected;

	// PASSWORDPANEL
	public GameObject loadingScreen;
	public Text txtPasswordMsg;
	public Text txtPassword;
	public GameObject imgpassFail;
	public GameObject imgpassSuccess;

	// PANELS
	public GameObject panelPasswordCon;
	public GameObject panelFrontPage;
	public GameObject panelMulti;
	public GameObject panelSolo;
	public GameObject panelShop;
	public GameObject panelReward;
	public GameObject panelFree;
	public GameObject panelSettings;
	public GameObject panelLeaders;
	public GameObject panelDialog;
	public GameObject panelPassword;
	public GameObject txtDialog;
	public GameObject panelActiveGames;
	public GameObject panelCreateGame;
	public GameObject panelJoinRandom;
	public GameObject panelEarnedZcoins;
	public GameObject panelFreeZcoins;
	public GameObject panelShopItems;
	public GameObject panelShopCoupon;
	public GameObject panelSettingsQuality;
	public GameObject panelSettingsSens;
	public GameObject panelSettingsNoclip;
	public GameObject panelServer;
	public GameObject panelPublicPrivate;

	public GameObject chkCouponVerified;
	public Text txtCouponMessage;
	public Text txtActiveGamesTitle;
	public Text txtZcoinBalance;
	public Text txtCouponCode;
	public Text txtzkills;
	public Text txtpkills;

	/// <summary>
	/// havezkills/havepkills become true after a successful fetch and stop getScores from
	/// downloading again; gettingzkills/gettingpkills stop a second request while one is in flight.
	/// </summary>
	private bool havezkills;
	private bool havepkills;
	private bool gettingzkills;
	private bool gettingpkills;
	private string getzkillsURL = "http://www.islandplay.example/getzkills.php";
	private string getpkillsURL = "http://www.islandplay.example/getpkills.php";

	public GameObject zkillsRotater;
	public GameObject pkillsRotater;

	public geolocate geoLocate;

	private string PHPgetNewsURL = "http://www.islandplay.example/getNews.php";
	private string PHPcheckCouponURL = "http://www.islandplay.example/checkcoupon.php";
	private string setuserdata = "http://www.islandplay.example/setuserdata.php";

	public GameObject txtEarnedZcoins;
	/// <summary>
	/// Room table of 500 rows by 10 string columns: 0 name, 1 player count, 2 fixed "16", 3 to 8
	/// the room properties mp, pp, sv, pv, ps and sd, and 9 the country code or "?". Only rows
	/// below numrooms are current; later rows may keep data from an earlier refresh.
	/// </summary>
	public string[,] arooms;
	/// <summary>
	/// Rows filled by the last getRooms call; numroomsavailable counts the rooms among them with
	/// fewer than 16 players.
	/// </summary>
	private int numrooms;
	private int numroomsavailable;
	private float tryConnectTimeCount;
	private bool clickedFreePrize;
	private bool showFreeStuff;
		
	private int totplayers;
	private int totgames;

	public GameObject btnMenuFree;
	public GameObject btnMenuMulti;
	public GameObject networkSpinner;

	public Text txtNews;
	public Text txtThanks;

	//---------newgame-----
	public Text txtNewGameName;
	public Text txtPlayerName;
	public Text txtTotGames;
	public Text txtTotPlayers;
	public Text txtroom_mp;
	public Text txtroom_ps;
	public Toggle txtroom_pv;
	private bool showingRestore;
	public Toggle voiceChatToggle;

	void Start () 
	{
		// Time scale and input axes are reset on entry so that a paused or held state carried over
		// from the previous scene cannot freeze the menu or trigger a button.
		Time.timeScale = 1f;

		Input.ResetInputAxes();
		StopAllCoroutines();
		showingAd = false;
		aa.instance.gaScreen("Start game "+aa.instance.gameVersion);

		AdController.showAds();

		// The black screen covers the menu until bootComplete fades it out.
		blackScreen.active = true;

		// Row 0 is seeded with placeholder values, but numrooms stays 0 until getRooms runs, so
		// buildGameButtons never reads this row as a room.
		arooms = new string[500, 10];
		arooms[0,0] = "room1";
		arooms[0,1] = "10";
		arooms[0,2] = "16";
		arooms[0,3] = string.Empty;
		arooms[0,4] = string.Empty;
		arooms[0,5] = string.Empty;
		arooms[0,6] = string.Empty;
		arooms[0,7] = string.Empty;
		arooms[0,8] = string.Empty;
		arooms[0,9] = string.Empty;
		foreach(GameObject go in shopCheckMarks){
			go.active = false;
		}
		panelEarnedZcoins.active = false;
		panelFreeZcoins.active = false;
		txtLeadersNoConnection.active = false;
		chkCouponVerified.active = false;
		txtCouponMessage.text = string.Empty;
		txtCouponCode.text = "Enter coupon code here...";

		// Started by string name so that StopAllCoroutines in bootComplete can end the polling
		// chain.
		StartCoroutine ("boot");
		restoreBtn.SetActive(false);
	}

	/// <summary>
	/// Downloads a JSON message, puts its "msg" field into the news text and shows the
	/// version-update popup whenever the "version" field is not exactly equal to
	/// aa.instance.gameVersion. An empty response only logs the request error.
	/// </summary>
	private IEnumerator MessagOfTheDay() {
		string url = @"https://s3.amazonaws.com/apps-motd/motd.json";
		WWW www = new WWW(url);
		yield return www;
		if(!String.IsNullOrEmpty(www.text)) {
			OnePF.JSON json = new OnePF.JSON();
			json.serialized = www.text;
			txtNews.text = json.ToString("msg");
			if(json.ToString("version") != aa.instance.gameVersion)
			{
				UI.Instance.ShowPopup(UI_Popup.PopupType.VersionUpdate);
			}
		}
		else {
			Debug.LogError("Unable to get news: " + www.error);
		}	
	}

	/// <summary>
	/// Polls aa.instance.bootsequence: while it is not 1 it yields once and then starts a fresh
	/// copy of itself, and once it reads 1 it calls bootComplete a single time.
	/// </summary>
	private IEnumerator boot(){
		if(aa.instance.bootsequence != 1){
			yield return new WaitForSeconds(0.0f);
			StartCoroutine("boot");
		}
		else{
			bootComplete ();
		}
	}

	private void bootComplete(){
		// Ends the boot polling chain; this must come before the StartCoroutine calls at the end
		// of this method, or it would stop them too.
		StopAllCoroutines ();

		aa.instance.savekills ();
		LeanTween.alpha(blackScreen, 0f, 2f);

		// The prize counter cycles through 0 to 4. At 0 the free-stuff flag is set and it moves to
		// 1, values 1 to 3 are incremented, and 4 resets to 0. Tracing counter values of 0, 1, 2,
		// 3, 4 and 0 at session start, the flag is set in the first and sixth of these sessions,
		// that is once every five sessions.
		aa.instance.ppsessions++;
		if(aa.instance.ppprizecounter == 0){
			showFreeStuff = true;
			aa.instance.ppprizecounter +=1;
		}
		else if(aa.instance.ppprizecounter > 3){
			aa.instance.ppprizecounter = 0;
		}
		else{
			aa.instance.ppprizecounter +=1;
		}


		aa.instance.savePlayerPrefs ();

		showPlayerClothing();
		txtPlayerName.GetComponent<InputField>().text = aa.instance.ppplayerName;
		// The saved name becomes both the Photon display name and the user id in the Photon
		// authentication values.
		PhotonNetwork.playerName = aa.instance.ppplayerName;
		PhotonNetwork.AuthValues = new AuthenticationValues(aa.instance.ppplayerName);

		updateZcoins();
		// Slot 2 is the ad-free item, so its check mark mirrors the saved no-ads flag.
		if (aa.instance.ppnoads == 1) {
			shopCheckMarks [2].active = true;
		}
		else{
			shopCheckMarks [2].active = false;
		}
		// Settings widgets are filled before state becomes "menu", so the radio groups already
		// show the saved values when taps are accepted.
		initSettings ();
		state = "menu";
		currentMenuGroup = "frontpage";
		showMenu ();
		StartCoroutine ("connectToPhoton");
		StartCoroutine ("MessagOfTheDay");

		voiceChatToggle.isOn = aa.instance.ppvoicechat == 1;
	}

	// Update is called once per frame
	private void Update () {
		//--------------ANDROID BACK BUTTON--------
		if (Input.GetKey(KeyCode.Escape)){
			// GetKey is true on every frame while the key is held, so exit is called repeatedly;
			// its "exit" state check turns the repeats into no-ops.
			exit();
		}
	}

	/// <summary>
	/// Hides the menu, shows the loading screen with a random hint and loads loadLev. The loading
	/// flag keeps a second caller, such as a late disconnect or ad callback, from starting another
	/// load.
	/// </summary>
	private void loadLevel(){
		if(!loading)
		{
			// Preferences are saved before the scene change so changes made in the menu survive
			// the load.
			aa.instance.savePlayerPrefs ();
			menuUI.active = false;
			menuplayer.active = false;
			loadingScreen.active = true;
			hintText.active = true;
			hintText.GetComponent<Text>().text = getHint();
			// pauseSec only waits fifteen seconds; nothing runs after its wait.
			StartCoroutine (pauseSec(15f));
			
			loading = true;
			Application.LoadLevel (loadLev);
		}
	}

	/// <summary>
	/// Entry point for menu buttons, keyed by the button name string. Taps are ignored unless state
	/// is "menu", so nothing responds during boot, during a pending load or after exit has begun.
	/// </summary>
	public void tapUIbutton(string btnName){
		if (state != "menu")
			return;

		// The click sound plays for every accepted tap, including names that match no case.
		SoundManager.instance.playSound ("buttonClick", Vector3.zero, 1f, 1f, false);

		switch (btnName) {
		case "btnMenuFrontPage":
			currentMenuGroup = "frontpage";
			showMenu ();
			break;
		case "btnMenuMulti":
			currentMenuGroup = "multi";
			showMenu ();
			break;
		case "btnMenuSolo":
			currentMenuGroup = "solo";
			showMenu ();
			break;
		case "btnMenuSettings":
			currentMenuGroup = "settings";
			showMenu ();
			break;
		case "btnMenuShop":
			currentMenuGroup = "shop";
			showMenu ();
			break;
		case "btnFriends":
			currentMenuGroup = "friends";
			showMenu ();
			break;
		case "btnMenuShopItems":
			currentPanel = "shopitems";
			showPanel ();
			break;
		case "btnMenuShopCoupon":
			currentPanel = "shopcoupon";
			showPanel ();
			break;
		case "btnMenuReward":
			currentMenuGroup = "reward";
			showMenu ();
			break;
		case "btnMenuFree":
			currentMenuGroup = "free";
			showMenu ();
			break;
		case "btnMenuLeaders":
			currentMenuGroup = "leaders";
			showMenu ();
			break;
		case "btnMenuActiveGames":
			currentPanel = "activegames";
			showPanel ();
			// addButton has an empty body, so this case only switches the panel.
			addButton();
			break;
		case "btnMenuCreateGame":
			currentPanel = "creategame";
			showPanel ();
			break;
		case "btnMenuJoinRandom":
			currentPanel = "joinrandom";
			showPanel ();
			break;
		case "btnSolo":
			startGameSolo ();
			break;
		case "btnCreateGame":
			// validCreateGame returns true in every case after clamping the max-players text, so
			// createNewGame always follows.
			if (validCreateGame ()) {
				createNewGame ();
			}
			break;
		case "btnJoinRandom":
			joinRandom ();
			break;
		case "btnWatchReward":
			showRewardVideo ();
			break;
		case "btnSaveName":
			savePlayerName ();
			break;
		case "btnRedeemCoupon":
			redeemCoupon ();
			break;
		case "btnRestorePurchases":
			restorePurchases ();
			break;
		case "showinterad":
			break;
		case "showbanner":
			break;
		case "btnRewards":
			break;

			//------------SHOP----------
		case "btnShopBuy1000":
			// Each shop button passes the index of its item, which shopPurchase uses both to pick
			// the product and to check shopCheckMarks.
			shopPurchase (0);
			break;
		case "btnShopBuy5000":
			shopPurchase (1);
			break;
		case "btnShopNoAds":
			shopPurchase (2);
			break;
		case "btnShopSpecial1":
			shopPurchase (3);
			break;
		case "btnShopSpecial2":
			shopPurchase (4);
			break;
		case "btnShopSpecial3":
			shopPurchase (5);
			break;
		case "btnShopSpecial4":
			shopPurchase (6);
			break;
		case "btnShopSpecial5":
			shopPurchase (7);
			break;

			//-------SETTINGS----------
		case "btnQuality1":
			aa.instance.setQuality(1);
			break;
		case "btnQuality2":
			aa.instance.setQuality(2);
			break;
		case "btnQuality3":
			aa.instance.setQuality(3);
			break;

		// Sensitivity and noclip buttons save at once; savePlayerName later reads the same choices
		// again from the radio groups.
		case "btnSens1":
			aa.instance.ppsens = 1;
			aa.instance.savePlayerPrefs();
			break;
		case "btnSens2":
			aa.instance.ppsens = 2;
			aa.instance.savePlayerPrefs();
			break;
		case "btnSens3":
			aa.instance.ppsens = 3;
			aa.instance.savePlayerPrefs();
			break;
			
		case "btnNoclipOff":
			aa.instance.ppnoclip = 0;
			aa.instance.savePlayerPrefs();
			break;
		case "btnNoclipOn":
			aa.instance.ppnoclip = 1;
			aa.instance.savePlayerPrefs();
			break;

		case "exit":
			Application.Quit ();
			break;
		}
	}

	public void OnVoiceToggle(bool isOn)
	{
		// Stores 1 when the toggle is on and 0 when it is off, then saves.
		aa.instance.ppvoicechat = !isOn ? 0 : 1;
		aa.instance.savePlayerPrefs ();
	}

	/// <summary>
	/// Shows the menu player model and switches to the current menu group. Each group hides every
	/// panel first through hideMenuPanels, which also ends any pending purchase, and most groups
	/// clear currentPanel.
	/// </summary>
	void showMenu(){
		menuplayer.SetActive(true);
		switch (currentMenuGroup) {
		case"frontpage":
			hideMenuPanels ();
			currentPanel = string.Empty;
			panelFrontPage.active = true;
			break;
		case"friends":
			hideMenuPanels ();
			currentPanel = string.Empty;
			friendsListObject.SetActive(true);
			break;
		case "multi":
			hideMenuPanels ();
			// The room list is refreshed and the buttons rebuilt before choosing the sub-panel:
			// the active games list when at least one room has fewer than 16 players, otherwise
			// the create-game panel.
			getRooms();
			buildGameButtons();

			if (numroomsavailable > 0) {
				currentPanel = "activegames";
				showPanel ();
			} else {
				currentPanel = "creategame";
				showPanel ();
			}
			panelMulti.active = true;
			break;
		case "solo":
			hideMenuPanels ();
			currentPanel = string.Empty;
			panelSolo.active = true;
			break;
		case "shop":
			hideMenuPanels ();
			currentPanel = "shopitems";
			showPanel ();
			panelShop.active = true;
			break;
		case "reward":
			hideMenuPanels ();
			currentPanel = string.Empty;
			panelReward.active = true;
			break;
		case "settings":
			hideMenuPanels ();
			currentPanel = string.Empty;
			panelSettings.active = true;
			break;
		case "free":
			hideMenuPanels ();
			currentPanel = string.Empty;
			panelFree.active = true;
			break;
		case "leaders":
			hideMenuPanels ();
			currentPanel = string.Empty;
			// The player's own kill counts are shown at once; getScores then fetches each
			// leaderboard unless it has already been loaded or is still loading.
			txtzkills.GetComponent<InputField>().text = aa.instance.ppzkills.ToString();
			txtpkills.GetComponent<InputField>().text = aa.instance.pppkills.ToString();
			panelLeaders.active = true;
			getScores();
			break;
		}
	}

	private void hideMenuPanels(){
		// endPurchase clears showingPurchase and refreshes the coin text, so leaving a menu group
		// forgets a purchase that is still pending.
		endPurchase ();
		panelMulti.active = false;
		panelSolo.active = false;
		panelShop.active = false;
		panelReward.active = false;
		panelSettings.active = false;
		panelLeaders.active = false;
		panelPassword.active = false;
		panelFree.active = false;
		panelFrontPage.active = false;
		panelDialog.active = false;
		panelPasswordCon.active = false;
		friendsListObject.SetActive (false);
	}

	/// <summary>
	/// Turns off all five sub-panels and then shows only the one named by currentPanel; an unknown
	/// or empty name leaves all of them hidden.
	/// </summary>
	void showPanel(){
		panelActiveGames.active = false;
		panelCreateGame.active = false;
		panelJoinRandom.active = false;
		panelShopItems.active = false;
		panelShopCoupon.active = false;
		switch (currentPanel) {
		case "activegames":
			if (numroomsavailable > 0) {

			}
			// The player model is hidden while the games list is shown; showMenu turns it back on
			// for the next menu group.
			menuplayer.SetActive (false);
			panelActiveGames.active = true;
			break;
		case "creategame":
			// A new random game name is generated every time this panel opens, replacing any name
			// the player typed earlier.
			newGameName = aa.instance.getRandomGameName ();
			txtNewGameName.GetComponent<InputField>().text = newGameName;
			panelCreateGame.active = true;
			break;
		case "joinrandom":
			panelJoinRandom.active = true;
			break;
		case "shopitems":
			panelShopItems.active = true;
			break;
		case "shopcoupon":
			panelShopCoupon.active = true;
			break;
		}
	}

	public void OnCompletedRewardVideo()
	{
		// Each completed video adds 20 coins to the saved balance and to zcoinsEarned. After three
		// videos in one visit the panel reads "60 Z coins earned".
		showingVideo = false;
		panelEarnedZcoins.active = true;
		aa.instance.ppzcoins += 20;
		aa.instance.savePlayerPrefs ();
		zcoinsEarned += 20;
		txtEarnedZcoins.GetComponent<Text>().text = zcoinsEarned.ToString ()+" Z coins earned";
		updateZcoins();
		SoundManager.instance.playSound ("purchaseSuccess", Vector3.zero, 1f, 1f, false);
	}
	public void OnFailedRewardVideo()
	{
		showingVideo = false;
		SoundManager.instance.playSound ("purchaseFail", Vector3.zero, 1f, 1f, false);
	}
	public void OnClosedRewardVideo()
	{
		showingVideo = false;
	}
	
	/// <summary>
	/// showingVideo blocks a second request until one of the three video callbacks clears it.
	/// </summary>
	private void showRewardVideo(){
		if(!showingVideo){
			showingVideo = true;
			AdManager.instance.showRewardedVideo("menuRewardVideo");
		}
	}

	/// <summary>
	/// Saves preferences and quits. A player without ads quits at once; otherwise a coroutine shows
	/// an exit interstitial first. The state change to "exit" also shuts off tapUIbutton.
	/// </summary>
	private void exit(){
		if(state != "exit"){
			state = "exit";
			aa.instance.savePlayerPrefs ();
			if(aa.instance.ppnoads == 1){
				OnAdComplete_menuExit();
			}
			else{
				StartCoroutine ("finalAd");
			}
		}
	}

	/// <summary>
	/// Quits the application; exit calls this directly when ads are off.
	/// </summary>
	public void OnAdComplete_menuExit(){
		Application.Quit ();
	}

	private IEnumerator finalAd() {
		// A short delay before the exit interstitial is requested.
		yield return new WaitForSeconds(0.2f);
			showFinalAd ();
	}

	private void showFinalAd(){
		Input.ResetInputAxes();
			// Stopping all coroutines also ends the Photon reconnect loop and any pending
			// downloads before the exit ad is shown.
			StopAllCoroutines();
		AdMediator.showInterstitialExit(gameObject, "menuExit");
	}

	// PHOTON stuff

	IEnumerator connectToPhoton()
	{
			//reconnect if not connected
			if (!PhotonNetwork.connected)
			{  
				// While not connected, this calls ConnectUsingSettings with "gameName-gameVersion"
				// as the version string, waits one second, hides the banner and starts a fresh
				// copy of itself. The loop ends once a check finds the client connected, or when
				// OnJoinedLobby stops it by name.
				PhotonNetwork.ConnectUsingSettings(aa.instance.gameName+"-"+aa.instance.gameVersion);
				Debug.Log("Connect "+aa.instance.gameName+"-"+aa.instance.gameVersion);

				yield return new WaitForSeconds(1);
				AdManager.instance.hideBannerAd();
				StartCoroutine("connectToPhoton");

			}
	}

	// called when the client is connected to the master and ready to enter a lobby
	void OnJoinedLobby(){
		// Photon lobby callback: it stops the reconnect loop, hides the spinner, enables the
		// multiplayer button and fills the room table.
		StopCoroutine ("connectToPhoton");
		networkSpinner.active = false;
		btnMenuMulti.GetComponent<Button> ().interactable = true;
		getRooms ();
	}

	/// <summary>
	/// Rebuilds the active games list from the room table. The agames array found by tag is not
	/// used afterwards.
	/// </summary>
	void buildGameButtons(){
		//clean games list
		GameObject[] agames  =  GameObject.FindGameObjectsWithTag("activegame");
			
		// GetComponentsInChildren includes the container itself and inactive children, so the name
		// check keeps the object called "activeGamesList" while every other child is destroyed at
		// the end of the frame.
		Transform[] trans  =  activeGamesContainer.transform.GetComponentsInChildren<Transform>(true);
		foreach(Transform child in trans){
			if(child.gameObject.name != "activeGamesList"){
				Destroy(child.gameObject);
			}
	    }
		Debug.Log("NUMROOMS="+numrooms+" availabe="+numroomsavailable);
		checknetwork ();
		for (int i = 0; i < numrooms; i++) {
			int numPlayers = int.Parse(arooms[i,1]);
			int roomTotPlayers = 16;
			// A room without an "mp" property has a null column 3 and gets no button. For the
			// others, column 3 replaces the default of 16 as the player limit.
			if (arooms [i, 3] == null) {
				Debug.Log ("ERROR arrom 1,3 is null");
			}
			else{
				roomTotPlayers = int.Parse (arooms [i, 3].Trim());
				createGameButton (arooms [i, 0], numPlayers, i, roomTotPlayers, arooms[i,4].Trim(),arooms[i,6].Trim(),arooms[i,9]);
			}
		}
	}

	/// <summary>
	/// Fills one instantiated room button by the names of its direct children.
	/// </summary>
	void createGameButton(string gameName, int numPlayers, int gameNumber, int maxplayers, string pubprivate, string nopvp, string countryCode)
	{
		GameObject aButton = Instantiate(btnActiveGame) as GameObject;
		foreach(Transform child in aButton.transform){
			if (child.gameObject.name == "txtGameName") {
				child.GetComponent<Text> ().text = gameName;
			}
			if (child.gameObject.name == "txtPlayerCount") {
				child.GetComponent<Text> ().text = numPlayers.ToString()+"/"+maxplayers.ToString();
			}
			if (child.gameObject.name == "imgLock") {
				// The lock icon shows when pp is "1", and the pvp icon hides when the pv value is
				// "1".
				if (pubprivate == "1") {
					child.gameObject.active = true;
				} else {
					child.gameObject.active = false;
				}
			}
			if (child.gameObject.name == "imgpvp") {
				if (nopvp == "1") {
					child.gameObject.active = false;
				} else {
					child.gameObject.active = true;
				}
			}
			if (child.gameObject.name == "txtHostCountry") {
				child.GetComponent<Text> ().text = countryCode;
			}
		}
		// A room at its limit, such as 16/16, gets a disabled button; 15/16 gets a listener that
		// captures this room's row index for clickActiveGame.
		if (numPlayers < maxplayers) {
				aButton.GetComponent<Button>().onClick.AddListener(() => clickActiveGame(gameNumber));
		} else {
			aButton.GetComponent<Button>().interactable = false;
		}
		// Passing false keeps the prefab's local layout values instead of its world position,
		// which a UI layout group needs.
		aButton.transform.SetParent(activeGamesContainer, false);
	}

	void addButton(){
	}

	/// <summary>
	/// Copies the Photon room list into arooms and recounts rooms, players and open rooms, then
	/// updates the stats text. Example: three rooms with 4, 16 and 10 players give numrooms 3,
	/// numroomsavailable 2, totplayers 30 and totgames 3.
	/// </summary>
	public void getRooms() {
		int rcount = 0;
		numroomsavailable = 0;

		totplayers = totgames = 0;

		RoomInfo[] rooms = PhotonNetwork.GetRoomList();
		if (rooms != null) {
			foreach (RoomInfo room in rooms) {
				try {
					arooms [rcount, 0] = room.name;
					arooms [rcount, 1] = room.playerCount.ToString ();
					arooms [rcount, 2] = "16";
					// Room properties are cast to string, and a key that is missing gives null in
					// its column; only the country code gets the "?" default.
					ExitGames.Client.Photon.Hashtable rp = room.customProperties;
					arooms [rcount, 3] = (string)rp ["mp"]; //mp
					arooms [rcount, 4] = (string)rp ["pp"]; //pp 
					arooms [rcount, 5] = (string)rp ["sv"]; //sv server
					arooms [rcount, 6] = (string)rp ["pv"]; //pvp = 1 if pvp off
					arooms [rcount, 7] = (string)rp ["ps"]; //password
					arooms [rcount, 8] = (string)rp ["sd"]; //start date time as string
					if (rp.ContainsKey ("cc")) {
						arooms [rcount, 9] = (string)rp ["cc"]; //countrycode
					} else {
						arooms [rcount, 9] = "?";
					}
						totplayers = totplayers + int.Parse (room.playerCount.ToString ());
						totgames++;
					rcount = rcount + 1;
					// Stops once all 500 table rows are filled.
					if (rcount >= 500) {
						Debug.Log ("Max number of rooms reached, skipping the rest");
						break;
					}
					// Availability is judged against a fixed 16 players, not against the room's
					// own mp value.
					if (room.playerCount < 16) {
							numroomsavailable++;
					}
				} catch (IndexOutOfRangeException ex) {
					Debug.Log ("IndexOutOfRangeException catched at GetRooms");
				}
			}
		}
		numrooms = rcount;
		Debug.Log ("tot players=" + totplayers + " tot games=" + totgames);
		showGameStats ();
	}

	void showGameStats(){
		txtTotGames.text = totgames.ToString ();
		txtTotPlayers.text = totplayers.ToString ();
	}

	/// <summary>
	/// Records the solo mode and room name, then leaves any room. If connected, the level loads
	/// later through OnDisconnectedFromPhoton, which also counts the session; if not, it loads at
	/// once and the session count is not increased.
	/// </summary>
	void startGameSolo(){
		photonVars.instance.gameMode = "SinglePlayer";
		photonVars.instance.photonIntent = "solo";
		photonVars.instance.photonRoomName = "Solo Explore";
		Singleton<pubs>.Instance.lastGameMode = "SinglePlayer";
		Singleton<pubs>.Instance.lastRoomName = "Solo Explore";
		state = "loadlevel";
		if (PhotonNetwork.inRoom) {
			PhotonNetwork.LeaveRoom ();
		}
		if (PhotonNetwork.connected) {
			PhotonNetwork.Disconnect ();
		} else {
			Debug.Log ("Starting solo game");
			loadLevel ();
		}
	}

	/// <summary>
	/// Photon callback for the concurrent-user limit; it only writes log lines.
	/// </summary>
	void OnPhotonMaxCccuReached()
	{
		Debug.Log ("MAX CCU REACHED");
		Debug.Log ("MAX CCU REACHED");
		Debug.Log ("MAX CCU REACHED");
		Debug.Log ("MAX CCU REACHED");
		Debug.Log ("MAX CCU REACHED");
	}

	/// <summary>
	/// Does nothing when no room has a free slot. It does not set photonRoomName, so
	/// OnDisconnectedFromPhoton records whatever name photonVars already holds.
	/// </summary>
	public void joinRandom(){
		if (numroomsavailable <= 0)
			return;
		photonVars.instance.gameMode = "MultiPlayer";
		photonVars.instance.photonIntent = "join random";
		state = "loadlevel";
		if (PhotonNetwork.connected) {
			PhotonNetwork.Disconnect ();
		} else {
			OnDisconnectedFromPhoton();
		}
	}

	/// <summary>
	/// Saves the name, draw distance, sensitivity and noclip choices together. Draw distance is
	/// truncated to an int, so a slider value of 12.7 is saved as 12.
	/// </summary>
	void savePlayerName(){
		aa.instance.ppplayerName = txtPlayerName.GetComponent<InputField>().text;
		PhotonNetwork.playerName = aa.instance.ppplayerName;
		PhotonNetwork.AuthValues = new AuthenticationValues(aa.instance.ppplayerName);

		aa.instance.ppdrawdist = (int)drawDistance.value;

		if (panelSettingsSens.GetComponent<RadioButtons>().currentValue == "btnSens1") {
			aa.instance.ppsens = 1;
			print ("sens="+aa.instance.ppsens);
		} else if (panelSettingsSens.GetComponent<RadioButtons> ().currentValue == "btnSens2") {
			aa.instance.ppsens = 2;
			print ("sens="+aa.instance.ppsens);
		} else if (panelSettingsSens.GetComponent<RadioButtons> ().currentValue == "btnSens3") {
			aa.instance.ppsens = 3;
			print ("sens="+aa.instance.ppsens);
		} else {
			aa.instance.ppsens = 2;
			print ("sens="+aa.instance.ppsens);
		}

		// Any value other than "btnNoclipOff" counts as noclip on.
		if (panelSettingsNoclip.GetComponent<RadioButtons>().currentValue == "btnNoclipOff") {
			aa.instance.ppnoclip = 0;
		} else {
			aa.instance.ppnoclip = 1;
		}
		
		aa.instance.savePlayerPrefs();
	}

	private void updateZcoins(){
		txtZcoinBalance.text = "You have "+aa.instance.ppzcoins.ToString()+" z coins";
	}

	// IN APP PURCHASE

	private void doShopPurchase(){
	}

	private void purchase_1000zcoins(){
		// Requests the product only when no other purchase is in progress.
		if(!showingPurchase){
			if(!startPurchase ()){
				return;
			}
			showingPurchase = true;
			OpenIABManager.instance.purchase("zcoins1000", "menu");
		}
	}

	void restorePurchases(){
		// showingRestore blocks repeated restore requests until either restore callback clears it.
		if(!showingRestore){
			showingRestore = true;
			OpenIABManager.instance.restoreTransactions();
		}
	}

	public void OnRestoreCompleteSuccess(){
		// Clears the restore guard only; nothing else is changed here.
		Debug.Log ("menu.OnRestoreCompleteSuccess...change ppnoad ad free to true");
		showingRestore = false;
	}

	public void OnRestoreCompleteFail(){
		Debug.Log ("menu.OnRestoreCompleteFail...could not restore purchases");
		showingRestore = false;
	}

	private void purchase_5000zcoins(){
		if(!showingPurchase){
			if(!startPurchase ()){
				return;
			}
			showingPurchase = true;
			OpenIABManager.instance.purchase("zcoins5000", "menu");
		}
	}

	/// <summary>
	/// Has an empty body, so the alert calls in the purchase callbacks show nothing.
	/// </summary>
	private void showAlertMessage(string msg, string ccolor, float timefade){
	}

	/// <summary>
	/// Buys the shop item with index theptype, from 0 to 7. Unlike purchase_1000zcoins, it does not
	/// check showingPurchase; repeated buys are blocked only by an active check mark. The coin
	/// packs also get marked after a success, so each can be bought once until the scene restarts.
	/// </summary>
	private void shopPurchase(int theptype){
		//don't allow purchase if already bought item
		if (shopCheckMarks [theptype].active) {
			return;
		}
		if(!startPurchase ()){
			return;
		}
		showingPurchase = true;
		int thebpcount = 0;
		switch (theptype) {
		case 0:
			OpenIABManager.instance.purchase ("zcoins1000", "menu");
			break;
		case 1:
			OpenIABManager.instance.purchase ("zcoins5000", "menu");
			break;
		case 2:
			OpenIABManager.instance.purchase ("adfree", "menu");
			break;
		case 3:
			OpenIABManager.instance.purchase ("special1", "menu");
			break;
		case 4:
			//check if backpack has items, if it does, ask player by dialog
			thebpcount = haveBackPackItems();
			// Items 4, 5 and 7 fill the backpack, so the purchase waits for a yes in the dialog
			// when any slot is used. With 3 items the dialog reads "You already have 3 item(s) in
			// your backpack..."; an empty backpack goes straight to the purchase.
			if (thebpcount > 0) {
				getDialog ("You already have " + thebpcount + " item(s) in your backpack. Is OK to fill your backpack with 16 random items?", "confirmspecial2");
			} else {
				OnConfirmSpecial2 ();
			}
			break;
		case 5:
			//check if backpack has items, if it does, ask player by dialog
			thebpcount = haveBackPackItems();
			if (thebpcount > 0) {
				getDialog ("You already have " + thebpcount + " item(s) in your backpack. Is OK to fill your backpack with 16 random items?", "confirmspecial3");
			} else {
				OnConfirmSpecial3 ();
			}
			break;
		case 6:
			OpenIABManager.instance.purchase ("special4", "menu");
			break;
		case 7:
			//check if backpack has items, if it does, ask player by dialog
			thebpcount = haveBackPackItems();
			if (thebpcount > 0) {
				getDialog ("You already have " + thebpcount + " item(s) in your backpack. Is OK to fill your backpack with 16 random items?", "confirmspecial5");
			} else {
				OnConfirmSpecial5 ();
			}
			break;
		}
	}

	/// <summary>
	/// When the balance is above 1999999999 it is replaced by a fixed lower value before a
	/// purchase. The method returns true in every case, so the early returns in its callers never
	/// run.
	/// </summary>
	private bool startPurchase(){

		if(aa.instance.ppzcoins > 1999999999){
			aa.instance.ppzcoins = 415034466;
			updateZcoins();
		}
		return true;
	}

	/// <summary>
	/// Clears the purchase guard and refreshes the balance text; every purchase outcome and every
	/// dialog refusal ends here.
	/// </summary>
	private void endPurchase(){
		showingPurchase = false;
		updateZcoins ();
	}

	public void successPurchase_1000zcoins(string msg){
		// Each coin success adds to the saved balance, saves, and sets that item's check mark.
		aa.instance.ppzcoins += 1000;
		aa.instance.savePlayerPrefs ();
		shopCheckMarks [0].active = true;
		SoundManager.instance.playSound ("purchaseSuccess", Vector3.zero, 1f, 1f, false);
		showAlertMessage("Purchase successful.", "green", -1f);
		endPurchase ();
	}

	public void failPurchase_1000zcoins(string msg){
		SoundManager.instance.playSound ("purchaseFail", Vector3.zero, 1f, 1f, false);
		showAlertMessage("Purchase not completed.", "red", -1f);
		endPurchase ();
	}

	public void successPurchase_5000zcoins(string msg){
		aa.instance.ppzcoins += 5000;
		aa.instance.savePlayerPrefs ();
		shopCheckMarks [1].active = true;
		SoundManager.instance.playSound ("purchaseSuccess", Vector3.zero, 1f, 1f, false);
		showAlertMessage("Purchase successful.", "green", -1f);
		endPurchase ();
	}
	
	public void failPurchase_5000zcoins(string msg){
		SoundManager.instance.playSound ("purchaseFail", Vector3.zero, 1f, 1f, false);
		endPurchase ();
	}
	
	/// <summary>
	/// Marks the player ad-free in the saved values and in PlayerPrefs under "noads_bought", turns
	/// off AdManager's showAds and hides the banner.
	/// </summary>
	public void successPurchase_adfree(string msg){
		makeAdFree ();
		aa.instance.savePlayerPrefs ();
		PlayerPrefs.SetInt ("noads_bought", 1);
		PlayerPrefs.Save();
		shopCheckMarks [2].active = true;
		aa.instance.ppnoads = 1;
		aa.instance.savePlayerPrefs();
		//call directly because dont need success message
		AdManager.instance.showAds = false;
		AdManager.instance.AdMobHideBanner ();
		shopCheckMarks [2].active = true;
		SoundManager.instance.playSound ("purchaseSuccess", Vector3.zero, 1f, 1f, false);
		showAlertMessage("Purchase successful.", "green", -1f);
		endPurchase ();
	}
	
	public void failPurchase_adfree(string msg){
		SoundManager.instance.playSound ("purchaseFail", Vector3.zero, 1f, 1f, false);
		endPurchase ();
	}
	
	public void successPurchase_special1(string msg){
		// The gotspec flags deliver each special at most once while this scene is loaded, even if
		// the success callback repeats. endPurchase is inside the guard, so a repeated callback
		// changes nothing.
		if (!gotspec1) {
			gotspec1 = true;
			deliverSpecial (1);
			aa.instance.savePlayerPrefs ();
			shopCheckMarks [3].active = true;
			SoundManager.instance.playSound ("purchaseSuccess", Vector3.zero, 1f, 1f, false);
			showAlertMessage ("Purchase successful.", "green", -1f);
			endPurchase ();
		}
	}
	
	public void failPurchase_special1(string msg){
		SoundManager.instance.playSound ("purchaseFail", Vector3.zero, 1f, 1f, false);
		endPurchase ();
	}

	bool gotspec1;
	public void successPurchase_special2(string msg){
		if (!gotspec2) {
			gotspec2 = true;
			deliverSpecial (2);
			aa.instance.savePlayerPrefs ();
			shopCheckMarks [4].active = true;
			SoundManager.instance.playSound ("purchaseSuccess", Vector3.zero, 1f, 1f, false);
			showAlertMessage ("Purchase successful.", "green", -1f);
			endPurchase ();
		}
	}

	bool gotspec2;
	public void failPurchase_special2(string msg){
		SoundManager.instance.playSound ("purchaseFail", Vector3.zero, 1f, 1f, false);
		endPurchase ();
	}
	
	bool gotspec3;
	public void successPurchase_special3(string msg){
		if (!gotspec3) {
			gotspec3 = true;
			deliverSpecial (3);
			aa.instance.savePlayerPrefs ();
			shopCheckMarks [5].active = true;
			SoundManager.instance.playSound ("purchaseSuccess", Vector3.zero, 1f, 1f, false);
			showAlertMessage ("Purchase successful.", "green", -1f);
			endPurchase ();
		}
	}
	
	public void failPurchase_special3(string msg){
		SoundManager.instance.playSound ("purchaseFail", Vector3.zero, 1f, 1f, false);
		endPurchase ();
	}

	bool gotspec4;
	public void successPurchase_special4(string msg){
		if (!gotspec4) {
			gotspec4 = true;
			deliverSpecial (4);
			aa.instance.savePlayerPrefs ();
			shopCheckMarks [6].active = true;
			SoundManager.instance.playSound ("purchaseSuccess", Vector3.zero, 1f, 1f, false);
			showAlertMessage ("Purchase successful.", "green", -1f);
			endPurchase ();
		}
	}

	bool gotspec5;
	public void failPurchase_special4(string msg){
		SoundManager.instance.playSound ("purchaseFail", Vector3.zero, 1f, 1f, false);
		endPurchase ();
	}
	public void successPurchase_special5(string msg){
		if (!gotspec5) {
			gotspec5 = true;
			deliverSpecial (5);
			aa.instance.savePlayerPrefs ();
			shopCheckMarks [7].active = true;
			SoundManager.instance.playSound ("purchaseSuccess", Vector3.zero, 1f, 1f, false);
			showAlertMessage ("Purchase successful.", "green", -1f);
			endPurchase ();
		}
	}
	
	public void failPurchase_special5(string msg){
		SoundManager.instance.playSound ("purchaseFail", Vector3.zero, 1f, 1f, false);
		endPurchase ();
	}

	/// <summary>
	/// Grants the contents of special 1 to 5. It does not save by itself; the success callbacks
	/// save right after, and fillBackPack and getAllGuns also save.
	/// </summary>
	private void deliverSpecial(int specialno){
		switch (specialno) {
		case 1:
			makeAdFree();
			aa.instance.ppzcoins += 5000;
			aa.instance.ppammo += 200;
			aa.instance.ppfuel += 200;
			break;
		case 2:
			aa.instance.ppzcoins += 4000;
			fillBackPack();
			break;
		case 3:
			makeAdFree();
			aa.instance.ppzcoins += 3000;
			aa.instance.ppammo += 1000;
			getAllGuns();
			break;
		case 4:
			makeAdFree();
			aa.instance.ppzcoins += 4000;
			aa.instance.ppfuel += 1000;
			break;
		case 5:
			makeAdFree();
			aa.instance.ppzcoins += 10000;
			aa.instance.ppfuel += 3000;
			aa.instance.ppammo += 3000;
			fillBackPack();
			break;
		}
	}

	//--------COUPON--------
	private void redeemCoupon(){
		// checkingCoupon keeps a second check from starting until the first download finishes.
		if(!checkingCoupon){
			chkCouponVerified.active = false;
			txtCouponMessage.text = "Checking your coupon...";
			checkingCoupon = true;
			StartCoroutine(checkCoupon());
		}
	}

	private IEnumerator checkCoupon(){
		chkCouponVerified.active = false;
		// The typed code is URL-escaped, and Time.time is added as a dummy parameter so that each
		// request URL differs and a cached reply is not reused.
		string phpcall = PHPcheckCouponURL+"?ccode="+WWW.EscapeURL(txtCouponCode.GetComponent<InputField>().text);
		phpcall = phpcall + "&dummy=" + Time.time;
		WWW hs_get = new WWW(phpcall);
		yield return hs_get;
		if (hs_get.error != null) {
			chkCouponVerified.active = false;
			txtCouponMessage.text = "Sorry, not able to redeem coupon now.";
			checkingCoupon = false;
		}
		else {
			string ret = hs_get.text;
			// Only the text before the first "xxx" is kept. Its first character is the status and
			// its second is the coupon type. For a reply of "13xxx", the status is "1" and the
			// type is "3", which processCoupon turns into 5000 coins, 2000 ammo and 2000 fuel.
			int index = ret.IndexOf("xxx");
			ret = ret.Substring(0, index);
			string successfail = ret.Substring(0,1);
			string ctype = ret.Substring(1,1);
			txtCouponMessage.text = ret;
			checkingCoupon = false;
			if(successfail == "0"){
				txtCouponMessage.text = "Redeemed already!";
			}
			else if(successfail == "1"){
				//SUCCESSFUL, you got the coins!
				chkCouponVerified.active = true;
				txtCouponMessage.text = "Redeeming...";
				processCoupon(ctype);
			}
			else{
				txtCouponMessage.text = "Coupon code not valid :(";
			}
		}
	}

	//--------END COUPON-----

	private string getHint(){
		// The int overload of Random.Range excludes its upper bound, so values 1 to 21 come out;
		// 21 reaches the default case, and each of the 21 hints has the same chance.
		int randomno = UnityEngine.Random.Range (1, 22);
		switch (randomno) {
		case 1:
			return "Hint: Get comfortable with the controls and check your settings in the menu.";
		case 2:
			return "Hint: Game running slow? Check your graphics level in settings.";
		case 3:
			return "Hint: It's best to be in first person mode when using guns!";
		case 4:
			return "Hint: If you run out of ammo, a fast way to get more, is the store!";
		case 5:
			return "Hint: Team up with friends to survive longer.";
		case 6:
			return "Hint: Check our Twitter and Google+ Pages for free coupons and more.";
		case 7:
			return "Hint: If your are the host player, be sure to keep the game in the foreground";
		case 8:
			return "Hint: Master the controls to survive the longest!";
		case 9:
			return "Hint: This game is still alpha! Expect glitches and bugs and crashes";
		case 10:
			return "Hint: Follow our social media, for upcoming features and updates.";
		case 11:
			return "Hint: Watch Reward videos for free Z coins";
		case 12:
			return "Hint: Eat and drink to stay healthy.";
		case 13:
			return "Hint: Use bandages, food , water and vitamins for a health boost.";
		case 14:
			return "Hint: If using an older device, avoid games with many players.";
		case 15:
			return "Hint: You can have passengers when driving!";
		case 16:
			return "Hint: Find special gun camos in the shop!";
		case 17:
			return "Hint: Please email any bugs and we will try to fix them.";
		case 18:
			return "Hint: We will respond to your emails! help@islandplay.example";
		case 19:
			return "Hint: We are always happy to hear your suggestions, post on our social media or email us!";
		case 20:
			return "Hint: Follow our social media, and find exclusive contests and coupons.";
		default:
			return "Hint: Tap the vehicle button when close to a car to drive.";
		}
	}

	/// <summary>
	/// Sets the no-ads value and hides the banner but does not save; each caller saves afterwards.
	/// </summary>
	private void makeAdFree(){
		aa.instance.ppnoads = 1;
		AdManager.instance.AdMobHideBanner ();
		Debug.Log ("Saved noads with value 1");

	}

	/// <summary>
	/// Shows on the menu model only the clothes the player has equipped. Children whose names start
	/// with face, feet, head, legs or tops are tagged "clothes" and collected, together with any
	/// child that already has that tag.
	/// </summary>
	private void showPlayerClothing(){
		string onparts = string.Empty;
		//disable all clothes first
		List<GameObject> clothestags = new List<GameObject>();
		Transform[] trans  =  menuplayer.transform.GetComponentsInChildren<Transform>();
		foreach(Transform child in trans){
			if (child.gameObject.name.StartsWith ("face")) {
				child.gameObject.tag = "clothes";
			}
			if (child.gameObject.name.StartsWith ("feet")) {
				child.gameObject.tag = "clothes";
			}
			if (child.gameObject.name.StartsWith ("head")) {
				child.gameObject.tag = "clothes";
			}
			if (child.gameObject.name.StartsWith ("legs")) {
				child.gameObject.tag = "clothes";
			}
			if (child.gameObject.name.StartsWith ("tops")) {
				child.gameObject.tag = "clothes";
			}
			if (child.gameObject.tag == "clothes") {
				clothestags.Add(child.gameObject);
			}
		}
		
		// Builds a comma-separated list of equipped group names. For example, a head item
		// "hat2:ab12" adds "hat2,", and a clothes object is shown when its name is found in this
		// string with Contains.
		onparts = onparts + getGroup(aa.instance.ppinvHead)+",";
		onparts = onparts + getGroup(aa.instance.ppinvFace)+",";
		onparts = onparts + getGroup(aa.instance.ppinvTops)+",";
		onparts = onparts + getGroup(aa.instance.ppinvLegs)+",";
		onparts = onparts + getGroup(aa.instance.ppinvFeet)+",";
		onparts = onparts + getGroup(aa.instance.ppinvHand)+",";
		
		foreach(GameObject thechild in clothestags){
			if (onparts.Contains (thechild.name)) {
				thechild.GetComponent<Renderer>().enabled = true;
			} else {
				thechild.GetComponent<Renderer>().enabled = false;
			}
		}
		
		// A non-empty hand item is also passed to hudPlayer so the model holds it.
		string wep = getGroup(aa.instance.ppinvHand);
		if(wep != string.Empty){
			menuplayer.GetComponent<hudPlayer>().setHoldItem(wep);
		}
	}
	
	/// <summary>
	/// Returns the part of an item name before the first colon: "gun:ab12" gives "gun". A name
	/// without a colon is returned whole, and an empty name gives empty.
	/// </summary>
	private string getGroup(string itemName){
		if (itemName == string.Empty) {
			return string.Empty;
		}
		if (itemName.Contains (":")) {
			return itemName.Substring (0, itemName.IndexOf (":"));
		} else {
			return itemName;
		}
	}

	private IEnumerator pauseSec(float ttime){
		yield return new WaitForSeconds(ttime);	
	}

	/// <summary>
	/// Pushes the saved settings into the radio groups and the slider. A quality or sensitivity
	/// value outside 1 to 3 leaves that group as it was; any noclip value other than 0 selects
	/// "on".
	/// </summary>
	private void initSettings(){
		if (aa.instance.ppgraphicsQuality == 1) {
			panelSettingsQuality.GetComponent<RadioButtons>().defaultValue = "btnQuality1";
			panelSettingsQuality.GetComponent<RadioButtons>().ForceToValue("btnQuality1");
		} else if (aa.instance.ppgraphicsQuality == 2) {
			panelSettingsQuality.GetComponent<RadioButtons>().defaultValue = "btnQuality2";
			panelSettingsQuality.GetComponent<RadioButtons>().ForceToValue("btnQuality2");
		} else if (aa.instance.ppgraphicsQuality == 3) {
			panelSettingsQuality.GetComponent<RadioButtons>().defaultValue = "btnQuality3";
			panelSettingsQuality.GetComponent<RadioButtons>().ForceToValue("btnQuality3");
		}

		if (aa.instance.ppsens == 1) {
			panelSettingsSens.GetComponent<RadioButtons>().ForceToValue("btnSens1");
			panelSettingsSens.GetComponent<RadioButtons>().defaultValue = "btnSens1";
			print ("init sens="+aa.instance.ppsens);
		} else if (aa.instance.ppsens == 2) {
			panelSettingsSens.GetComponent<RadioButtons>().ForceToValue("btnSens2");
			panelSettingsSens.GetComponent<RadioButtons>().defaultValue = "btnSens2";
			print ("init sens="+aa.instance.ppsens);
		} else if (aa.instance.ppsens == 3) {
			panelSettingsSens.GetComponent<RadioButtons>().ForceToValue("btnSens3");
			panelSettingsSens.GetComponent<RadioButtons>().defaultValue = "btnSens3";
			print ("init sens="+aa.instance.ppsens);
		} 

		if (aa.instance.ppnoclip == 0) {
			panelSettingsNoclip.GetComponent<RadioButtons>().ForceToValue("btnNoclipOff");
			panelSettingsNoclip.GetComponent<RadioButtons>().defaultValue = "btnNoclipOff";
		}
		else{
			panelSettingsNoclip.GetComponent<RadioButtons>().ForceToValue("btnNoclipOn");
			panelSettingsNoclip.GetComponent<RadioButtons>().defaultValue = "btnNoclipOn";
		}
		drawDistance.value = aa.instance.ppdrawdist;
	}

	//--------------------DIALOG-------------
	private void hideDialog(){
		panelDialog.active = false;
	}

	/// <summary>
	/// Shows the confirmation dialog and remembers its key so clickDialog can continue the right
	/// purchase.
	/// </summary>
	private void getDialog(string msg, string dialog){
		currentDialog = dialog;
		txtDialog.GetComponent<Text>().text = msg;
		panelDialog.active = true;
	}

	public void clickDialog(string choice){
		switch (currentDialog) {
		case "confirmspecial2":
			panelDialog.active = false;
			// Only "yes" continues the purchase. Any other choice plays the fail sound and ends
			// it, which clears the showingPurchase flag set in shopPurchase.
			if (choice == "yes") {
				OnConfirmSpecial2 ();
			} else {
				SoundManager.instance.playSound ("purchaseFail", Vector3.zero, 1f, 1f, false);
				endPurchase ();
			}
			break;
		case "confirmspecial3":
			panelDialog.active = false;
			if (choice == "yes") {
				OnConfirmSpecial3 ();
			} else {
				SoundManager.instance.playSound ("purchaseFail", Vector3.zero, 1f, 1f, false);
				endPurchase ();
			}
			break;
		case "confirmspecial5":
			panelDialog.active = false;
			if (choice == "yes") {
				OnConfirmSpecial5 ();
			} else {
				SoundManager.instance.playSound ("purchaseFail", Vector3.zero, 1f, 1f, false);
				endPurchase ();
			}
			break;
		}
	}

	/// <summary>
	/// Shows the password panel with an empty entry field.
	/// </summary>
	private void getPassword(string msg){
		txtPasswordMsg.GetComponent<Text>().text = msg;
		txtPassword.GetComponent<Text>().text = string.Empty;
		panelPassword.active = true;
	}

	public void clickPassword(string choice){
		if (choice == "ok") {
			// The typed text is trimmed and upper-cased before comparing, so the password check
			// ignores case and outer spaces. On a mismatch the panel stays open with the fail
			// icon; any choice other than "ok" closes it.
			if (txtPassword.GetComponent<Text>().text.Trim ().ToUpper() == pendingPassword) {
				imgpassFail.active = false;
				imgpassSuccess.active = true;
				panelPassword.active = false;
				SoundManager.instance.playSound ("purchaseSuccess", Vector3.zero, 1f, 1f, false);
				OnConfirmActiveGame ();
			}
			else {
				imgpassFail.active = true;
				imgpassSuccess.active = false;
				SoundManager.instance.playSound ("purchaseFail", Vector3.zero, 1f, 1f, false);
			}
		} else {
			imgpassFail.active = true;
			imgpassSuccess.active = false;
			panelPassword.active = false;
			OnCancelClickActiveGame ();
		}
	}

	private void OnCancelClickActiveGame(){
	}

	/// <summary>
	/// These three request the backpack-filling specials; shopPurchase calls them straight away for
	/// an empty backpack, and clickDialog calls them after a yes.
	/// </summary>
	private void OnConfirmSpecial2(){
		OpenIABManager.instance.purchase ("special2", "menu");
	}
	private void OnConfirmSpecial3(){
		OpenIABManager.instance.purchase ("special3", "menu");
	}
	private void OnConfirmSpecial5(){
		OpenIABManager.instance.purchase ("special5", "menu");
	}

	/// <summary>
	/// Counts the backpack slots that are not an empty string.
	/// </summary>
	private int haveBackPackItems(){
		int retacount = 0;
		for(int n = 0; n < aa.instance.ppinvs.Length; n++){
			if (aa.instance.ppinvs [n] != string.Empty) {
				retacount++;
			}
		}
		return retacount;
	}

	/// <summary>
	/// Grants a coupon by its type character "1" to "5". Any other type grants nothing, yet the
	/// save, balance refresh and success sound after the switch still run, and the message stays
	/// "Redeeming...".
	/// </summary>
	private void processCoupon(string ctype){
		switch (ctype) {
		case "1":
			aa.instance.ppzcoins += 500;
			aa.instance.ppammo += 100;
			aa.instance.ppfuel += 100;
			txtCouponMessage.text = "You got 500 Z coins, 100 ammo and 100 fuel";
			break;
		case "2":
			aa.instance.ppzcoins += 1000;
			aa.instance.ppammo += 500;
			aa.instance.ppfuel += 500;
			txtCouponMessage.text = "You got 1000 Z coins, 500 ammo and 500 fuel";
			break;
		case "3":
			aa.instance.ppzcoins += 5000;
			aa.instance.ppammo += 2000;
			aa.instance.ppfuel += 2000;
			txtCouponMessage.text = "You got 5000 Z coins, 2000 ammo and 2000 fuel";
			break;
		case "4":
			aa.instance.ppzcoins += 10000;
			aa.instance.ppammo += 5000;
			aa.instance.ppfuel += 5000;
			txtCouponMessage.text = "You got 10000 Z coins, 5000 ammo and 5000 fuel";
			break;
		case "5":
			makeAdFree();
			txtCouponMessage.text = "Ads removed.";
			break;
		}
		aa.instance.savePlayerPrefs ();
		updateZcoins ();
		SoundManager.instance.playSound ("purchaseSuccess", Vector3.zero, 1f, 1f, false);
	}

	private void fillBackPack(){
		// Fills each of the first 32 slots that is empty with a random item plus ":" and a
		// four-character random suffix, and leaves used slots alone.
		for (int i = 0; i < 32; i++) {
			if (aa.instance.ppinvs [i] == string.Empty) {
				aa.instance.ppinvs [i] = aa.instance.getRandomInvItem()+":"+aa.instance.randString(4);
			}
		}
		aa.instance.savePlayerPrefs ();
	}

	private void getAllGuns(){
		string[] guns = new string[7];
		guns [0] = "hand-guncarbine";
		guns [1] = "hand-gunm24";
		guns [2] = "hand-gunm24electrovibe";
		guns [3] = "hand-gunm24nskull";
		guns [4] = "hand-gunm24sweetleaf";
		guns [5] = "hand-guncarbinemg";
		guns [6] = "hand-gunautosniper";
		// Each of the seven guns goes into the first empty slot among the first 32. If 30 are
		// used, only the first two guns are added and the rest are skipped.
		for (int n = 0; n < 7; n++) {
			string newitem = guns [n];
			for (int i = 0; i < 32; i++) {
				if (aa.instance.ppinvs [i] == string.Empty) {
					aa.instance.ppinvs [i] = newitem+":"+aa.instance.randString(4);
					break;
				}
			}
		}
		aa.instance.savePlayerPrefs ();
	}

	/// <summary>
	/// Photon disconnect callback. It loads the level only when a game start set state to
	/// "loadlevel", so other disconnects leave the menu as it is; before loading it counts the
	/// session and records the mode and room name.
	/// </summary>
	void OnDisconnectedFromPhoton(){
		Debug.Log ("menu.OnDisconnectedFromPhoton");
		if (state == "loadlevel") {
			Singleton<pubs>.Instance.sessions++;
			Singleton<pubs>.Instance.lastGameMode = photonVars.instance.gameMode;
			Singleton<pubs>.Instance.lastRoomName = photonVars.instance.photonRoomName;

			loadLevel ();
		}
	}

	/// <summary>
	/// Ad callback that completes a pending level load.
	/// </summary>
	public void OnAdComplete_menu(){
		if (state == "loadlevel") {
			loadLevel ();
		}
	}

	private IEnumerator levelAd() {
		yield return new WaitForSeconds(0.1f);
			showLevelAd ();
	}
	
	/// <summary>
	/// Resets input and stops all coroutines, the same as before the exit ad, but it requests no
	/// ad.
	/// </summary>
	private void showLevelAd(){
		Input.ResetInputAxes();
		StopAllCoroutines();
	}

	//leaders
	private void clearTop50(){
		Transform[] trans  =  top50pkillsContainer.transform.GetComponentsInChildren<Transform>(true);
		foreach(Transform child in trans){
			if(child.gameObject.name != "zkillsList"){
				Destroy(child.gameObject);
			}
		} 
		trans  =  top50zkillsContainer.transform.GetComponentsInChildren<Transform>(true);
		foreach(Transform child in trans){
			if(child.gameObject.name != "pkillsList"){
				Destroy(child.gameObject);
			}
		} 
	}

	/// <summary>
	/// These two builders add 20 placeholder rows with fixed names and scores of i*1000 (0 to
	/// 19000) or i*5434.
	/// </summary>
	private void buildTop50zkillsButtons(){
		for (int i = 0; i < 20; i++) {
			createTop50Button ("sdkfjskdfjksdjf",i*1000,"zkills"); 
		}
	}

	private void buildTop50pkillsButtons(){
		for (int i = 0; i < 20; i++) {
			createTop50Button ("sdf sdofkdf thtr",i*5434,"pkills"); 
		}
	}

	/// <summary>
	/// Adds one non-clickable leaderboard row; "zkills" places it in the zombie list and any other
	/// type in the player list.
	/// </summary>
	private void createTop50Button(string playerName, int score, string stype)
	{
		GameObject aButton = Instantiate(btnTop50) as GameObject;
		foreach(Transform child in aButton.transform){
			if (child.gameObject.name == "txtPlayerName") {
				child.GetComponent<Text> ().text = playerName;
			}
			if (child.gameObject.name == "txtPlayerScore") {
				child.GetComponent<Text> ().text = score.ToString();
			}
		}
		aButton.GetComponent<Button> ().interactable = false;

		if (stype == "zkills") {
			aButton.transform.SetParent (top50zkillsContainer, false);
		} else {
			aButton.transform.SetParent (top50pkillsContainer, false);
		}
	}

	private void showScores(){
		//clear before populate
		clearTop50 ();
		buildTop50zkillsButtons ();
		buildTop50pkillsButtons ();
	}

	/// <summary>
	/// A board whose last fetch failed clears its getting flag, so opening the leaders menu again
	/// retries it; a board already loaded is not fetched again.
	/// </summary>
	private void getScores(){
		if (!gettingzkills && !havezkills) {
			gettingzkills = true;
			StartCoroutine (getzkills());
		}
		if (!gettingpkills && !havepkills) {
			gettingpkills = true;
			StartCoroutine (getpkills());
		}
	}

	private IEnumerator getzkills(){
		string phpcall = getzkillsURL;
		phpcall = phpcall + "?dummy=" + Time.time;
		WWW hs_get = new WWW(phpcall);
		yield return hs_get;
		// On an error the spinner stays visible and the flags allow a retry; on success the
		// spinner hides and the rows are built from the reply.
		if (hs_get.error != null) {
			havezkills = false;
			zkillsRotater.active = true;
			gettingzkills = false;
		}
		else {
			havezkills = true;
			zkillsRotater.active = false;
			gettingzkills = false;
			splitScores(hs_get.text,"zkills");
		}
	}
	
	private IEnumerator getpkills(){
		string phpcall = getpkillsURL;
		phpcall = phpcall + "?dummy=" + Time.time;
		WWW hs_get = new WWW(phpcall);
		yield return hs_get;
		if (hs_get.error != null) {
			havepkills = false;
			pkillsRotater.active = true;
			gettingpkills = false;
		}
		else {
			havepkills = true;
			pkillsRotater.active = false;
			gettingpkills = false;
			splitScores(hs_get.text,"pkills");
		}
	}

	/// <summary>
	/// Parses a reply such as "p1;120~p2;95~" into two rows. Entries are split on '~' and fields on
	/// ';'; the first field is the name and the second is the score, later fields are ignored,
	/// blank entries are skipped, and an entry without a score shows 0.
	/// </summary>
	private void splitScores(string names, string ltype){
		char[] entryDelimiter = {'~'};		
		string[] entries = names.Split(entryDelimiter);
		for (int i = 0; i <= entries.Length-1; i++) { 
			char[] fieldDelimiter = {';'};		
			string[] fields = entries[i].Split(fieldDelimiter);
			if (entries[i].Trim() != string.Empty) {
				string pname = string.Empty; ;
				int pscore = 0;
				for (int j = 0; j <= fields.Length-1; j++) { 
					if (j == 0) {
						pname = fields[j].Trim();
					}
					if (j == 1) {
						pscore = int.Parse(fields[j].Trim());	
					}
				}
				createTop50Button (pname, pscore, ltype);
			}
		}
	}

	/// <summary>
	/// Clamps the max-players text to 2 to 16 and always returns true. A non-number parses as 0 and
	/// becomes "2", "40" becomes "16", and "8" is left unchanged.
	/// </summary>
	private bool validCreateGame(){
		int maxplayers;
		int.TryParse (txtroom_mp.GetComponent<InputField>().text.Trim (), out maxplayers);
		if (maxplayers < 2) {
			txtroom_mp.GetComponent<InputField>().text = "2";
		} else if (maxplayers > 16) {
			txtroom_mp.GetComponent<InputField>().text = "16";
		} 
		return true;
	}

	/// <summary>
	/// Collects the new room's settings into photonVars and pubs, then goes through the same
	/// disconnect-then-load path as joining.
	/// </summary>
	private void createNewGame(){
		newGameName = txtNewGameName.GetComponent<InputField>().text;

		// Remove any characters that may have got in via copy-and-paste
		// which can mess up the spacing on the GUI
		newGameName = RemoveSpecialCharacters(newGameName);

		// Keep game name reasonably short
		if (newGameName.Length > 30)
		newGameName = newGameName.Substring(0, 30);

		// Make sure name isn't just whitespace
		newGameName = newGameName.Trim();
		print("create new game  "+newGameName);
		photonVars.instance.gameMode = "MultiPlayer";
		photonVars.instance.photonIntent = "new game";
		photonVars.instance.photonRoomName = newGameName;
		Singleton<pubs>.Instance.room_mp = txtroom_mp.GetComponent<InputField>().text.Trim();
		if (panelPublicPrivate.GetComponent<RadioButtons> ().currentValue == "btnPublic") {
			// pp is "0" for public and "1" for private.
			Singleton<pubs>.Instance.room_pp = "0";
		} else {
			Singleton<pubs>.Instance.room_pp = "1";
		}
		// The server selection maps ASIA, USA and EUROPE to "0", "1" and "2"; any other selection
		// keeps the previous room_sv value.
		if (panelServer.GetComponent<RadioButtons> ().currentValue == "btnServerASIA") {
			Singleton<pubs>.Instance.room_sv = "0";
		} else if (panelServer.GetComponent<RadioButtons> ().currentValue == "btnServerUSA") {
			Singleton<pubs>.Instance.room_sv = "1";
		} else if (panelServer.GetComponent<RadioButtons> ().currentValue == "btnServerEUROPE") {
			Singleton<pubs>.Instance.room_sv = "2";
		}
		if (txtroom_pv.GetComponent<Toggle>().isOn) {
			Singleton<pubs>.Instance.room_pv = "1";
		} else {
			Singleton<pubs>.Instance.room_pv = "0";
		}
		// The password is stored trimmed and upper-cased, matching how clickPassword compares
		// entries.
		Singleton<pubs>.Instance.room_ps = txtroom_ps.GetComponent<InputField>().text.Trim().ToUpper();
		Singleton<pubs>.Instance.room_cc = geoLocate.countryCode;
		// The start time is the local time formatted with the current culture.
		Singleton<pubs>.Instance.room_sd = System.DateTime.Now.ToString ();
		Singleton<pubs>.Instance.room_td = "0";

		state = "loadlevel";
		if (PhotonNetwork.connected) {
			PhotonNetwork.Disconnect ();
		} else {
			OnDisconnectedFromPhoton();
		}
	}

	/// <summary>
	/// Both password icons are hidden first. A room marked private in column 4 asks for its
	/// password, unless that password is empty; an empty password and public rooms join directly.
	/// </summary>
	public void clickActiveGame(int gameNumber){
		imgpassFail.active = false;
		imgpassSuccess.active = false;
		pendingActiveGame = gameNumber;
		if (arooms [gameNumber, 4] == "1") {
			pendingPassword = arooms [gameNumber, 7].Trim ().ToUpper ();
			if (pendingPassword == string.Empty) {
				OnConfirmActiveGame ();
			} else {
				getPassword (arooms [gameNumber, 0].Trim () + " is a private game. Please enter the password.");
			}
		}
		else {
			OnConfirmActiveGame ();
		}
	}

	/// <summary>
	/// Copies the chosen row's name and room properties into photonVars and pubs, then starts the
	/// disconnect-then-load sequence.
	/// </summary>
	private void OnConfirmActiveGame(){
		photonVars.instance.gameMode = "MultiPlayer";
		photonVars.instance.photonIntent = "join game";
		photonVars.instance.photonRoomName = arooms[pendingActiveGame,0];
		Singleton<pubs>.Instance.room_mp = arooms[pendingActiveGame,3];
		Singleton<pubs>.Instance.room_pp = arooms[pendingActiveGame,4];
		Singleton<pubs>.Instance.room_sv = arooms[pendingActiveGame,5];
		Singleton<pubs>.Instance.room_pv = arooms[pendingActiveGame,6];
		Singleton<pubs>.Instance.room_ps = arooms[pendingActiveGame,7];
		Singleton<pubs>.Instance.room_sd = arooms[pendingActiveGame,8];
		Singleton<pubs>.Instance.room_cc = arooms[pendingActiveGame,9];

		state = "loadlevel";

		if (PhotonNetwork.connected) {
			PhotonNetwork.Disconnect ();
		} else {
			OnDisconnectedFromPhoton();
		}
	}

	/// <summary>
	/// The password field is shown only when the private option is selected.
	/// </summary>
	public void clickPublicPrivate(){
		if (panelPublicPrivate.GetComponent<RadioButtons> ().currentValue == "btnPublic") {
			panelPasswordCon.active = false;
		} else {
			panelPasswordCon.active = true;
		}
	}

	public void clickServer(){
	}

	private void checknetwork(){
		if (PhotonNetwork.inRoom) {
			foreach (PhotonPlayer p in PhotonNetwork.playerList) {
			}
		}
	}

	/// <summary>
	/// Keeps only ASCII letters, digits and . ! $ * ( ) _, so spaces are removed as well: "Zombie
	/// Island #2" becomes "ZombieIsland2". The buffer can be the input length because the result is
	/// never longer.
	/// </summary>
	public static string RemoveSpecialCharacters(string str)
	{
		char[] buffer = new char[str.Length];
		int idx = 0;
		foreach (char c in str){
			if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c == '.') || (c == '!') || (c == '$') || (c == '*') || (c == '(') || (c == ')') || (c == '_')){
				buffer[idx] = c;
				idx++;
			}
		}
		return new string(buffer, 0, idx);
	}
}
