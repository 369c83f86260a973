/*
 * Runs the in-game HUD as a scene singleton. showHudScreen maps a screen name to the panels and
 * buttons that are visible, and Update copies the player's food and energy into the sliders every
 * frame and recolours them. Most screen changes first call hideAllScreens, which itself calls
 * hideControls, so anything a case wants visible must be switched on after that call. The fire
 * buttons, reticle, scope and fuel display follow GameManager's held item group, camera mode and
 * drive state. Timed effects such as alerts, the low-energy blink, the chat fade and the loading
 * and death animations run through LeanTween tweens and coroutines.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class hud : MonoBehaviour {

    /// <summary>
    /// Cached instance returned by the instance property; filled on first access.
    /// </summary>
    private static hud s_Instance = null;
    /// <summary>
    /// Fill colours for the food and energy sliders, chosen in Update by threshold and read there
    /// through hud.instance.
    /// </summary>
    public Color redColour;
    public Color orangeColour;
    public Color greenColour;
    /// <summary>
    /// Toggled by rotatePlayer. Update spins the hudPlayer model only while this is true and the
    /// game state is "inventory".
    /// </summary>
    private bool rotating = false;
    private Quaternion origrot;
    public GameObject alertMessage;
    public GameObject lastChatMessage;
    public GameObject hudThirdPerson;
    public GameObject hudFirstPerson;
    public GameObject hudInVehicle;
    public GameObject hudOutVehicle;
    public GameObject hudPlayer;
    public GameObject hudScope;
    public GameObject hudBackgroundBlur;
    public GameObject hudHealthBar;
    public GameObject hudZcoins;
    public GameObject PauseMenu;
    public GameObject hudMasterIcon;
    public GameObject hudPlayerIcon;
    public TextMesh zcoinsText;
    public TextMesh zcoinsTextShadow;
    public Text ammoText;
    public GameObject tipObject;
    public Text tipText;
    public Text gasText;
    public Text starvingText;
    public Text voiceStateText;
    public GameObject hudLoading;
    public GameObject hudDead;
    public GameObject hudBloodFrame;
    public GameObject hudAmmo;
    public GameObject hudGas;
    public GameObject hudReticle;
    public GameObject hudControls;
    public GameObject hudShop;
    public TextMesh hudLoadingMessage;
    public TextMesh dieMessage;
    public GameObject nonscopebuttons1;
    public GameObject nonscopebuttons2;
    public GameObject rightPanel;
    public GameObject BtnMenu;
    public GameObject BtnShop;
    public GameObject BtnCraft;
    public GameObject BtnInventory;
    public GameObject BtnFire; // gun
    public GameObject BtnFire_punch;
    public GameObject BtnFire_melee;
    public GameObject BtnFire_gun;
    public GameObject BtnFire_placeItem;
    public GameObject Minimap;
    public GameObject BtnJump;
    public GameObject BtnPause;
    public GameObject BtnVehicle;
    public GameObject BtnScope;
    public GameObject BtnHeadLights;
    public GameObject BtnCam;
    public GameObject notEnoughEnergy;
    public Toggle toggleRunWalk;
    public Image runImage;
    public Image walkImage;
    public GameObject BtnChat;
    public Button BtnTalk;
    public Slider foodSlider;
    public Slider energySlider;

    /////SECTION: code for building a singleton hud object
    public static hud instance {
        get {
            // The first access searches the scene, so a hud already placed in the scene is used
            // before one is generated.
            if (s_Instance == null) {
                //find the first hud object in the scene
                s_Instance = FindObjectOfType(typeof(hud)) as hud;
            }

            // instant initialized singleton
            if (s_Instance == null) {
                // A generated hud has no inspector references, so every GameObject, Text and
                // Slider field on it is unassigned.
                GameObject obj = new GameObject("hud");
                s_Instance = obj.AddComponent(typeof(hud)) as hud;
                Debug.Log("Could not locate an hud object.  hud was Generated Automaticly.");
            }

            return s_Instance;
        }
    }

    private string cscreen;    // current screen

    private int nx = 1;


    public void Start() {
        origrot = hudPlayer.transform.rotation;

        // An empty message takes showAlert's first branch, which only blanks the alert text and
        // starts no tween.
        showAlert(string.Empty,string.Empty,0f);

        LeanTween.alpha(lastChatMessage,0f,0f);    // start to fade out straight away.

        // A zero-duration tween makes the blood frame fully transparent at once.
        LeanTween.alpha(hudBloodFrame, 0.0f, 0.0f);

        // Starts with every screen and control hidden; showHudScreen("playing") turns the controls
        // back on later.
        hideAllScreens();

        // The low-energy warning is shown only by ShowNotEnoughEnergy.
        notEnoughEnergy.SetActive(false);
    }


    /* SECTION: main system events for buttons and operating system level commands */


    public void OnInventoryPress() {
        UI.Instance.ShowMenu(UI_Menu.MenuType.Inventory);
    }


    public void OnInventoryExit() {
        UI.Instance.ShowMenu(UI_Menu.MenuType.PlayerHUD);
    }


    public void showButtons(string thebtns) {

    }


    /// <summary>
    /// Stores the name in cscreen and applies its layout. "talk", "none" and any unknown name
    /// change nothing but cscreen.
    /// </summary>
    public void showHudScreen(string thescreen) {

        cscreen = thescreen;

        switch (cscreen) {

            case "playing":
                UI.Instance.ShowMenu(UI_Menu.MenuType.PlayerHUD);
                // hideAllScreens also hides every control, so showControls must come after it or
                // the playing HUD would stay empty.
                hideAllScreens();
                showControls();
                break;

            case "inventory":
                UI.Instance.ShowMenu(UI_Menu.MenuType.Inventory);
                hideControls();

                hideAllScreens();
                // Restarts the idle loop and makes the preview model re-show the held item, even
                // if the item has not changed.
                hudPlayer.GetComponent<hudPlayer>().playIdle();
                hudPlayer.GetComponent<hudPlayer>().showHudPlayer();

                break;

            case "shop":
                hideControls();
                hideAllScreens();
                // The get-boxes are prepared before the shop panel is shown, and the remaining
                // zcoins are written after it.
                ShopMan.instance.showGetBoxes();
                showScreen(hudShop);
                ShopMan.instance.showZcoinsRemaining();

                break;

            case "chat":
                hideControls();

                hideAllScreens();
                ChatMan.instance.openChat();
                break;

            case "talk":
                // do nothing, but stay here for a while....
                break;

            case "pause":
                UI.Instance.ShowMenu(UI_Menu.MenuType.Pause);

                hideControls();
                hideAllScreens();

                PauseMenu.gameObject.SetActive(true);
                break;

            case "scope":
                // Scope keeps the current screens because it does not call hideAllScreens. After
                // hiding the controls it turns on only the scope and fire buttons.
                hideControls();

                BtnScope.active = true;
                BtnFire.active = true;

                showScreen(hudScope);
                break;

            case "die":
                hideControls();
                hideAllScreens();
                showDieScreen();
                break;

            case "car":
                hideControls();

                hideAllScreens();
                showCarControls();
                break;

            case "none":
                break;
        }

    }


    /// <summary>
    /// Turns on the standard on-foot control set. showFireBtns picks the single fire variant and
    /// whether ammo and scope appear, and refreshReticle shows the crosshair only for a hand-gun in
    /// first person.
    /// </summary>
    public void showControls() {
        hudHealthBar.active = true;

        showFireBtns();
        showgas(); // will show only if driving

        refreshReticle();

        // show all controls
        BtnMenu.active = true;
        BtnInventory.active = true;
        BtnFire.active = true;
        BtnCraft.active = true;
        BtnJump.active = true;
        BtnVehicle.active = true;
        BtnHeadLights.active = false; // shows is check driving
        BtnCam.active = true;
        BtnShop.active = true;
        BtnChat.active = true;
        toggleRunWalk.gameObject.SetActive(true);
        BtnTalk.gameObject.SetActive(true);

        Minimap.gameObject.SetActive(true);

        energySlider.gameObject.active = true;
        foodSlider.gameObject.active = true;
    }


    /// <summary>
    /// Switches off every button and status element, including zcoins, ammo, reticle and fuel.
    /// showControls does not turn hudZcoins back on.
    /// </summary>
    public void hideControls() {
        BtnMenu.active = false;
        BtnInventory.active = false;
        BtnFire.active = false;
        BtnJump.active = false;
        BtnVehicle.active = false;
        BtnScope.active = false;
        BtnCam.active = false;
        BtnShop.active = false;
        BtnHeadLights.active = false; // shows is check driving
        BtnChat.active = false;
        BtnCraft.active = false;
        BtnTalk.gameObject.SetActive(false);
        toggleRunWalk.gameObject.SetActive(false);

        hudHealthBar.active = false;
        hudZcoins.active = false;
        hudAmmo.active = false;
        hudReticle.active = false;
        hudGas.active = false;

        Minimap.gameObject.SetActive(false);

        energySlider.gameObject.active = false;
        foodSlider.gameObject.active = false;
    }


    /// <summary>
    /// Uses the energy slider's AudioSource as a busy flag: true while the clip started by
    /// ShowNotEnoughEnergy is still playing.
    /// </summary>
    public bool isRecovering {
        get { return energySlider.GetComponent<AudioSource>().isPlaying; }
    }


    /// <summary>
    /// Blinks the warning three times, 0.9 s on and 0.3 s off, about 3.3 s in all. The isPlaying
    /// check keeps a second call from starting an overlapping blink while the clip plays. It must
    /// be run with StartCoroutine.
    /// </summary>
    public IEnumerator ShowNotEnoughEnergy() {
        if ( energySlider.GetComponent<AudioSource>().isPlaying )
            yield break;

        energySlider.GetComponent<AudioSource>().Play();

        notEnoughEnergy.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.9f);
        notEnoughEnergy.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.3f);

        notEnoughEnergy.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.9f);
        notEnoughEnergy.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.3f);

        notEnoughEnergy.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.9f);
        notEnoughEnergy.gameObject.SetActive(false);
    }


    /// <summary>
    /// Push-to-talk press: turns on Photon Voice transmission if the player has a recorder, and
    /// sets "TRANSMIT", which Update leaves in place instead of overwriting it with the client
    /// state.
    /// </summary>
    public void OnTalkButtonDown(UnityEngine.EventSystems.BaseEventData eventData) {
        // as we're sending continuous audio don't forget to turn it off after sending has stopped
        if ( GameManager.instance.player != null && GameManager.instance.player.GetComponent<PhotonVoiceRecorder>() != null ) {
            GameManager.instance.player.GetComponent<PhotonVoiceRecorder>().Transmit = true;
        }

        voiceStateText.text = "TRANSMIT";
    }


    /// <summary>
    /// Push-to-talk release. Clearing the text lets Update show the voice client state again on the
    /// next frame.
    /// </summary>
    public void OnTalkButtonRelease(UnityEngine.EventSystems.BaseEventData eventData) {
        // as we're sending continuous audio don't forget to turn it off after sending has stopped
        if ( GameManager.instance.player != null && GameManager.instance.player.GetComponent<PhotonVoiceRecorder>() != null ) {
            GameManager.instance.player.GetComponent<PhotonVoiceRecorder>().Transmit = false;
        }

        voiceStateText.text = string.Empty;
    }


    /// <summary>
    /// The walk icon is shown only when the toggle is off; the run image is not changed here.
    /// </summary>
    public void OnRunToggleChange(bool isOn) {
        walkImage.gameObject.SetActive(isOn == false);
    }


    /// <summary>
    /// Broader than hideControls: it also hides the death text, shop, scope, dead and pause panels,
    /// and closes chat through ChatMan.
    /// </summary>
    public void hideAllScreens() {
        hideControls();
        dieMessage.gameObject.active = false;
        hudAmmo.active = false;
        hudGas.active = false;
        hudReticle.active = false;

        Minimap.gameObject.SetActive(false);

        // inventory screens
        PauseMenu.SetActive(false);

        ChatMan.instance.closeChat();
        hudShop.active = false;
        hudScope.active = false;
        hudDead.active = false;
        hudHealthBar.active = false;
        hudZcoins.active = false;
        energySlider.gameObject.active = false;
        foodSlider.gameObject.active = false;
    }

    private void showScreen(GameObject thescreen) {



        // The style is set to "none" just before the switch, so this call always takes the "none"
        // case. The value stays stored for hideScreen, which switches on the same field.
        aa.instance.ppHudAnimationStyle = "none";


        switch (aa.instance.ppHudAnimationStyle) {

            case "none":
                thescreen.active = true;

                break;

            case "zoomRotateY":



                // The near-instant move puts the screen at y -50 before it is activated. It then
                // rises to 0 over 0.25 s while turning 720 degrees, which is two full turns.
                LeanTween.moveY(thescreen, -50f, .001f);
                thescreen.active = true;
                LeanTween.moveY(thescreen, 0f, .25f);
                LeanTween.rotateY(thescreen, 720, .25f);

                break;


            case "scaleUp":

                // Shrinks the screen to a tenth almost at once, then grows it back to full size
                // over 0.25 s with an ease-out curve.
                LeanTween.scale(thescreen, new Vector3(.1f, .1f, .1f), .001f);
                thescreen.active = true;
                LeanTween.scale(thescreen, new Vector3(1f, 1f, 1f), .25f).setEase(LeanTweenType.easeOutQuad);
                break;
        }






    }


    /// <summary>
    /// With "none", returnToPlay runs straight away. The animated styles reverse the show animation
    /// and call returnToPlay from the tween's completion callback.
    /// </summary>
    private void hideScreen(GameObject thescreen) {

        switch (aa.instance.ppHudAnimationStyle) {

            case "none":
                returnToPlay();
                break;

            case "zoomRotateY":


                LeanTween.moveY(thescreen, -50f, .25f);
                LeanTween.rotateY(thescreen, -720, .25f).setOnComplete(returnToPlay);

                break;


            case "scaleUp":

                LeanTween.scale(thescreen, new Vector3(.1f, .1f, .1f), .25f).setOnComplete(returnToPlay);

                break;

        }

    }


    private void returnToPlay() {

    }


    private void refreshInventoryScreen() {


    }


    private void dbug(string msg) {

        Debug.Log(msg);

    }


    private void hideNonScopeButtons() {
        nonscopebuttons1.active = false;
        nonscopebuttons2.active = false;
    }


    public void backgroundBlur(string onoff) {
        if ( onoff == "on" ) {

        }

    }


    public void setLoadingMessage(string themessage) {

        // "ok" is a signal rather than a message: the text is set, but its renderer is disabled,
        // which hides the loading text.
        if ( themessage == "ok" ) {
            // hide all whilst were here
            hudLoadingMessage.text = themessage;
            hudLoadingMessage.GetComponent<Renderer>().enabled = false;
        } else {
            hudLoadingMessage.text = themessage;
            StartCoroutine(pauseSec(.01f));
        }

    }


    /// <summary>
    /// Closes the current UI menu, shows the loading panel and puts one random gameplay tip under
    /// it.
    /// </summary>
    public void showLoadingScreen() {
        UI.Instance.CloseMenu();
        hudLoading.active = true;

        string[] ltips = new[] {
    	    "TIP: Food is used to slowly recover your health over time.",
    	    "TIP: Food is used to recover your energy over time.",
            "TIP: You must have enough energy to perform certain actions.",
            "TIP: When you're starving you slowly lose health. Keep your belly full!",
    	    "TIP: Drinks give you an excellent energy boost and help to reduce your hunger.",
    	    "TIP: Reduce your hunger by eating more food.",
    	    "TIP: Medical items give you the best available health boost.",
    	    "TIP: Low on energy? Try walking instead of running everywhere.",
    	    "TIP: Running with a gun uses a lot of energy, backpack it to save energy.",
    	    "TIP: Using melee weapons and punching burn energy quickly",
            "TIP: Animals are nervous of humans, hunt them from afar with sniper rifles.",
    	    "TIP: Shooting guns may alert zombies to your location.",
            "TIP: Hunting animals will drop food for you to eat.",
            "TIP: Zombies are invigorated at night time.",
            "TIP: Zombies spot you easier if they're looking in your direction",
            "TIP: Once a zombie is incapacitated, it's only a matter of time until they recover",
        };

        tipObject.SetActive(true);
        // The int overload of Random.Range excludes its upper bound, so the index runs from 0 to
        // ltips.Length - 1, which is 0 to 15 for these 16 tips.
        tipText.text = ltips[UnityEngine.Random.Range(0,ltips.Length)];

    }


    public void fadeLoadingScreen() {
        tipObject.SetActive(false);
        // After the 2 s fade, introAnimComplete hides the panel and switches to the playing HUD.
        LeanTween.alpha(hudLoading, 0f, 2.0f).setOnComplete(introAnimComplete);
    }


    public void hideLoadingScreen() {
        tipObject.SetActive(false);
        hudLoading.active = false;
    }


    /// <summary>
    /// Ends the same way as fadeLoadingScreen, but the loading panel also grows by 1.3 on each axis
    /// over the same 2 s. For example, a scale of (1,1,1) ends at (1.3,1.3,1.3).
    /// </summary>
    public void startIntro() {

        float gottozpos = (hudLoading.transform.position.z - 3f);

        Vector3 newscale = hudLoading.transform.localScale;
        newscale.x *= 1.3f;
        newscale.y *= 1.3f;
        newscale.z *= 1.3f;

        LeanTween.scale(hudLoading, newscale, 2f);
        LeanTween.alpha(hudLoading, 0f, 2f).setOnComplete(introAnimComplete);

    }


    /// <summary>
    /// Callback for both loading fades. It refreshes the fire, ammo and fuel displays from the
    /// current state before showHudScreen("playing") rebuilds the controls.
    /// </summary>
    void introAnimComplete() {
        hudLoading.active = false;
        tipObject.SetActive(false);
        showFireBtns();
        showammo();
        showgas();
        showHudScreen("playing");
    }


    /// <summary>
    /// Hides the loading panel and player icons, then shows the dead panel with a blank message
    /// while it fades in over 3 s.
    /// </summary>
    private void showDieScreen() {

        hudLoading.active = false;
        hudMasterIcon.active = false;
        hudPlayerIcon.active = false;
        setDieMessage(string.Empty);
        hudDead.active = true;

        float oy = hudDead.transform.position.y;

        LeanTween.alpha(hudDead, 1f, 3f);
        // Moving the panel to its own current y changes nothing on screen. The tween serves as a 2
        // s timer whose callback reveals the death reason.
        LeanTween.moveY(hudDead, oy, 2f).setOnComplete(showDieMessage);
                             

    }


    private void showDieMessage() {
        dieMessage.gameObject.active = true;
        // The reason text is read from GameManager at the moment the timer ends.
        setDieMessage(GameManager.instance.dieReason);
    }


    public void setDieMessage(string msg) {
        dieMessage.text = msg;
    }


    /// <summary>
    /// Each call flips the preview rotation on or off.
    /// </summary>
    public void rotatePlayer() {

        if ( rotating ) {
            rotating = false;
        } else {
            rotating = true;
        }
    }


    /// <summary>
    /// Runs every frame: spins the inventory preview, keeps the voice status label current, copies
    /// food and energy into the sliders and recolours their fills.
    /// </summary>
    void Update() {
        if ( GameManager.instance.state == "inventory" && rotating ) {
            // Turns the model 25 degrees per second around Y, independent of frame rate through
            // Time.deltaTime.
            hudPlayer.transform.Rotate(0f,25f * Time.deltaTime,0f);
        }
 
        if (voiceStateText.text != "TRANSMIT") voiceStateText.text = PhotonVoiceNetwork.ClientState.ToString();   // TRANSMIT stays while the talk button is held

        // The sliders are display-only here; their values are overwritten from PlayerManager each
        // frame.
        foodSlider.value = PlayerManager.instance.food;
        energySlider.value = PlayerManager.instance.energy;

        // update the progress bar colour for the food bar
        if ( foodSlider.value <= 25f ) {
            // Food bands are red up to 25, orange above 25 and under 65, and green at 65 or more.
            // For example, 40 is not <= 25 but is < 65, so it is orange.
            foodSlider.fillRect.GetComponent<Image>().color = hud.instance.redColour;
        } else if ( foodSlider.value < 65f ) {
            foodSlider.fillRect.GetComponent<Image>().color = hud.instance.orangeColour;
        } else {
            foodSlider.fillRect.GetComponent<Image>().color = hud.instance.greenColour;
        }

        // update the progress bar colour for the energy bar
        if ( energySlider.value <= 10f ) {
            // Energy uses lower bands: red up to 10, orange under 30, green otherwise. For
            // example, 20 gives orange and 30 gives green.
            energySlider.fillRect.GetComponent<Image>().color = hud.instance.redColour;
        } else if ( energySlider.value < 30f ) {
            energySlider.fillRect.GetComponent<Image>().color = hud.instance.orangeColour;
        } else {
            energySlider.fillRect.GetComponent<Image>().color = hud.instance.greenColour;
        }
        
        starvingText.gameObject.SetActive(foodSlider.value < 0.25f);
    }


    public void showzcoins() {
        // The same count goes to the text and its shadow copy so the two stay in step.
        zcoinsText.text = aa.instance.ppzcoins.ToString();
        zcoinsTextShadow.text = aa.instance.ppzcoins.ToString();
    }


    private void dd(string msg) {
    }


    /// <summary>
    /// Clears every fire variant, the scope and the ammo, then enables one fire button by
    /// holdItemGroup. An empty group shows punch, a "hand-gun" prefix shows gun with ammo, a group
    /// containing "reso" shows place-item, and anything else shows melee. The prefix test runs
    /// first, so a "hand-gun" group that contains "reso" still gets the gun button.
    /// </summary>
    public void showFireBtns() {
        BtnFire_punch.active = false;
        BtnFire_melee.active = false;
        BtnFire_gun.active = false;
        BtnFire_placeItem.active = false;
        BtnScope.active = false;
        hudAmmo.SetActive(false);
        
        if (GameManager.instance.holdItemGroup == string.Empty) {
            BtnFire_punch.active = true;
        } else if (GameManager.instance.holdItemGroup.StartsWith("hand-gun")) {
            BtnFire_gun.active = true;
            // The scope appears only for the sniper groups matched by shouldShowScope.
            BtnScope.active = shouldShowScope();
            hudAmmo.SetActive(true);
            showammo();
        } else if (GameManager.instance.holdItemGroup.Contains("reso")) {
            BtnFire_placeItem.active = true;
        } else {
            BtnFire_melee.active = true;
        }
        
    }


    private void hideFireBtns() {
        BtnFire_placeItem.active = false;
        BtnFire_punch.active = false;
        BtnFire_melee.active = false;
        BtnFire_gun.active = false;
        hudAmmo.active = false;
    }


    public void showammo() {
        ammoText.text = aa.instance.ppammo.ToString();
    }


    /// <summary>
    /// The headlight button and fuel readout are shown only while the drive state is "driving";
    /// otherwise both are hidden.
    /// </summary>
    public void showgas() {
        if (GameManager.instance.currentDriveState == "driving") {
            BtnHeadLights.active = true;
            hudGas.active = true;
            gasText.text = aa.instance.ppfuel.ToString();
        } else {
            BtnHeadLights.active = false;
            hudGas.active = false;
        }
        
    }


    /// <summary>
    /// Vehicle layout: menu, vehicle, camera, headlights, chat and talk stay, and the on-foot
    /// actions are hidden. showgas then rechecks the drive state and may hide the fuel readout and
    /// headlight button again.
    /// </summary>
    private void showCarControls() {

        BtnMenu.active = true;
        BtnInventory.active = false;
        BtnFire.active = false;
        BtnJump.active = false;
        BtnVehicle.active = true;
        BtnScope.active = false;
        BtnCam.active = true;
        BtnShop.active = false;
        BtnCraft.active = false;
        BtnHeadLights.active = true;
        BtnChat.active = true;
        BtnTalk.gameObject.SetActive(true);

        Minimap.gameObject.SetActive(true);

        hudHealthBar.active = true;
        hudAmmo.active = false;
        hudReticle.active = false;
        hudGas.active = true;

        showgas();
    }


    /// <summary>
    /// The crosshair appears only for a "hand-gun" group in "firstperson" camera mode; any other
    /// combination hides it.
    /// </summary>
    public void refreshReticle() {
        if (GameManager.instance.holdItemGroup.StartsWith("hand-gun")
             && GameManager.instance.camMode == "firstperson") {
            hudReticle.active = true;
        } else {
            hudReticle.active = false;
        }
    }


    /// <summary>
    /// These are substring tests, so any group name that contains either marker qualifies.
    /// </summary>
    private bool shouldShowScope() {
        return (GameManager.instance.holdItemGroup.Contains("gunautosniper")
                        || GameManager.instance.holdItemGroup.Contains("gunm24"));
    }


    private IEnumerator pauseSec(float ttime) {
        yield return new WaitForSeconds(ttime);
    }


    public void showKilledPlayer(string killedPlayerName) {
        // Shows a red alert that fades out over 8 s.
        showAlert("You killed " + killedPlayerName,"red",8f);
    }


    /// <summary>
    /// An empty msg only blanks the text. Otherwise any running tween on the alert is cancelled,
    /// the alert is made fully opaque, and it fades over timefade seconds unless timefade is -1,
    /// which leaves it showing. Only "red", "green" and "white" change the colour; any other value
    /// keeps the last one.
    /// </summary>
    public void showAlert(string msg,string ccolor,float timefade) {

        if (msg == string.Empty) {
            alertMessage.GetComponent<TextMesh>().text = msg;
        } else {
            LeanTween.cancel(alertMessage);       // stop any current alerts from fading out early
            LeanTween.alpha(alertMessage,1f,0f);
            // set the default opacity
            if (timefade == -1f) {

            } else {
                LeanTween.alpha(alertMessage,0f,timefade);
                // end default
            }

            if (ccolor == "red") {
                alertMessage.GetComponent<TextMesh>().GetComponent<Renderer>().material.color = Color.red;
            } else if (ccolor == "green") {
                alertMessage.GetComponent<TextMesh>().GetComponent<Renderer>().material.color = Color.green;
            } else if (ccolor == "white") {
                alertMessage.GetComponent<TextMesh>().GetComponent<Renderer>().material.color = Color.white;
            }

            alertMessage.GetComponent<TextMesh>().text = msg;
        }

    }

    // shows the last chat message which will fade from white to black
    public void showLatestChat(string msg) {
        // The coroutine is started by name so that StopCoroutine with the same name can end the
        // previous message's fade before the new one begins.
        StopCoroutine("ShowLatestChatMessage"); // stop any current show chat coroutines
        StartCoroutine("ShowLatestChatMessage", msg);
    }


    /// <summary>
    /// Shows msg in white for 5 s, then fades it out and deactivates it.
    /// </summary>
    IEnumerator ShowLatestChatMessage(string msg) {
        var txt = lastChatMessage.GetComponent<Text>();  // the text element we are displaying

        // show the element with the text content
        txt.text = msg;
        txt.color = Color.white;
        txt.gameObject.SetActive(true);

        // allow the text to remain readable for a little while
        yield return new WaitForSeconds(5f);
        float start = Time.time;

        // fade the message away by decresing the alpha every frame
        while (txt.color.a > 0) {
            // Alpha drops by the frame time on each frame, so the fade from 1 to 0 lasts about one
            // second regardless of frame rate.
            txt.color = new Color(1f, 1f, 1f, txt.color.a - Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }

        // once the message has completely faded away...
        txt.gameObject.SetActive(false);
    }

}
