// The game level "main", as the scene file would hold it: one region per part (a new part gets a region of its own and
// is wired into the objects here with small edits). Buttons are named as the code or the player knows them and wired
// to the handlers the code names. Order matters as in the scene: UI is built first (its Awake registers and closes the
// menus before GameManager's Awake shows the loading screen) and GameManager last (its Start boots the game and needs
// the other managers started: InvManager's prefab list, hud, MasterManager, DayNightMan).
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The level's objects other parts wire into (set while "main" is built).</summary>
    public class LevelParts
    {
        /// <summary>
        /// The UI component built first, kept here so later steps can reach it.
        /// </summary>
        public UI ui;
        /// <summary>
        /// Menus is the canvas group the three menus sit under. The other three are the menus
        /// themselves: later steps parent their buttons to them, and the HUD and GameManager keep
        /// references to them.
        /// </summary>
        public GameObject menus, playerHud, inventory, pause;
        public hud hud;
        public InvManager inv;
        /// <summary>
        /// Holders are the objects the player is parented to. The Camera objects are children of
        /// those holders, except the car and death cameras, which stand on their own.
        /// </summary>
        public GameObject playerCameraThird, playerCameraFirst, cameraThird, cameraFirst, cameraScope, cameraCar, cameraDie;
        public Camera cameraHud;
        /// <summary>
        /// Both water objects come from BuildLevelWorld; underWater is the tint image from
        /// BuildLevelHud. GameManager gets all three.
        /// </summary>
        public GameObject waterLQ, waterHQ, underWater;
        public PlaceItem placeItem;
        public GameManager game;
    }
    /// <summary>
    /// Replaced by a fresh LevelParts at the start of each BuildLevel, so it only holds the objects
    /// of the latest build.
    /// </summary>
    public static LevelParts Level { get; private set; }

    /// <summary>
    /// Each step reads what earlier ones stored in Level. The HUD parents its controls to
    /// Level.playerHud, the managers read Level.hud, the inventory reads Level.inv, and GameManager
    /// reads the cameras, the water and every HUD button, so it comes last.
    /// </summary>
    static void BuildLevel()
    {
        Level = new LevelParts();
        Events();
        BuildLevelUI();
        BuildLevelHud();
        BuildLevelManagers();
        BuildLevelInventory();
        BuildLevelWorld();
        BuildLevelCameras();
        BuildLevelShop();
        BuildLevelCrafting();
        BuildLevelCreatures();
        BuildLevelCars();
        BuildLevelChat();
        BuildLevelAreas();
        BuildLevelCombat();
        BuildLevelGameManager();
    }

    // The parts each job adds, each in its own file (Shop.cs, Crafting.cs, Creatures.cs, Cars.cs, Chat.cs, Areas.cs).
    static partial void BuildLevelShop();
    /// <summary>
    /// A partial method with no implementing declaration is compiled away together with its call in
    /// BuildLevel, so a part whose file is absent adds nothing.
    /// </summary>
    static partial void BuildLevelCrafting();
    static partial void BuildLevelCreatures();
    static partial void BuildLevelCars();
    static partial void BuildLevelChat();
    static partial void BuildLevelAreas();
    static partial void BuildLevelCombat();   // Combat.cs: punch, melee, guns, damage and death
    /// <summary>
    /// Called from BuildLevelGameManager with the new GameManager, because those buttons can only
    /// be wired once it exists.
    /// </summary>
    static partial void WireLevelChat(GameManager gm);   // the chat and talk panels' buttons that call GameManager

    #region UI and its menus (HUD, inventory, pause; crafting adds its menu here)
    static void BuildLevelUI()
    {
        // The UI root sits at the top of the hierarchy (null parent), with the menus canvas and
        // the popup background as its children.
        var root = Make("UI", null, "UI");
        var ui = root.AddComponent<UI>();
        // No menu is set as the one to start with, so nothing opens here; GameManager's Awake
        // shows the loading screen instead.
        ui.StartingMenu = UI_Menu.MenuType.None;
        var menus = Make<CanvasGroup>("Menus", root.transform);
        ui.menusCanvas = menus;
        var popupBackground = Make<Image>("PopupBackground", root.transform).gameObject;
        // The popup background starts hidden and is handed to UI, which owns showing it.
        popupBackground.SetActive(false);
        ui.PopupBackground = popupBackground;
        Level.ui = ui;
        Level.menus = menus.gameObject;

        // Each menu carries its MenuType, so the three menus are told apart by type rather than by
        // object name.
        var hudMenu = Make<UI_PlayerHUD>("PlayerHUD", menus.transform);
        hudMenu.Type = UI_Menu.MenuType.PlayerHUD;
        // The PlayerHUD object receives the HUD's controls in BuildLevelHud and the no-ping icon
        // in BuildLevelManagers.
        Level.playerHud = hudMenu.gameObject;

        var pause = Make<UI_PauseMenu>("PauseMenu", menus.transform);
        pause.Type = UI_Menu.MenuType.Pause;
        // The pause menu is later shared with hud.PauseMenu and receives GameManager's Continue,
        // Main Menu and Exit buttons.
        Level.pause = pause.gameObject;

        var inv = Make<UI_Inventory>("InventoryMenu", menus.transform);
        inv.Type = UI_Menu.MenuType.Inventory;
        Level.inventory = inv.gameObject;
    }
    #endregion

    #region HUD (start, moving, survival, the HUD): hud's screens, controls, bars and readouts
    static void BuildLevelHud()
    {
        var root = Make("hud", null, "hud");
        var h = root.AddComponent<hud>();
        Level.hud = h;
        h.redColour = Color.red;
        // Orange is full red with half green, between the red and green used for the same
        // readouts.
        h.orangeColour = new Color(1f, 0.5f, 0f);
        h.greenColour = Color.green;

        // shown while loading: the loading screen, its message and a tip
        h.hudLoading = Make("LoadingScreen", root.transform);
        h.hudLoadingMessage = Make<TextMesh>("LoadingMessage", h.hudLoading.transform);
        h.tipObject = Make("Tip", h.hudLoading.transform);
        h.tipText = Label("TipText", h.tipObject.transform);

        h.alertMessage = Make<TextMesh>("AlertMessage", root.transform).gameObject;
        h.hudBloodFrame = Make<Image>("BloodFrame", root.transform).gameObject;
        h.hudDead = Make("DeadScreen", root.transform);
        h.dieMessage = Make<TextMesh>("DieMessage", h.hudDead.transform);
        h.hudScope = Make("ScopeScreen", root.transform);
        Level.underWater = Make<Image>("UnderWater", root.transform).gameObject;   // the view tinted while under water
        Make<hint>("hint", root.transform);   // the controls, listed in a corner while playing
        // A root object of its own, not under the hud.
        Make<TouchHandler>("TouchHandler");

        // the player model of the inventory screen, dressed as the player is
        var hp = Make<hudPlayer>("HudPlayer", root.transform);
        var model = Make<Animation>("model", hp.transform);
        hp.playerModel = model.transform;
        hp.topSpineBone = Make("spine", model.transform).transform;
        // Adds one MeshRenderer child of the model for each ItemTable entry whose group IsWearable
        // accepts, named by that group. A group listed twice in the table gets two children.
        foreach (var group in ItemTable.Select(i => i.group).Where(IsWearable)) Make<MeshRenderer>(group, model.transform);
        // Groups starting "hand-" also get renderers on the model. They are gathered into
        // handItems in ItemTable order, whether or not IsWearable also passed them.
        hp.handItems = ItemTable.Select(i => i.group).Where(g => g.StartsWith("hand-"))
            .Select(g => Make<MeshRenderer>(g, hp.playerModel).gameObject).ToArray();
        h.hudPlayer = hp.gameObject;

        // the controls, on the PlayerHUD menu: GameManager's handlers are wired in BuildLevelGameManager
        var t = Level.playerHud.transform;
        // A null target and method leave onClick empty, so these buttons do nothing until
        // BuildLevelGameManager adds GameManager's handlers.
        h.BtnMenu = Button("BtnMenu", t, null, null).gameObject;
        h.BtnInventory = Button("BtnInventory", t, null, null).gameObject;
        h.BtnCraft = Button("BtnCraft", t, null, null).gameObject;
        h.BtnShop = Button("BtnShop", t, null, null).gameObject;
        h.BtnChat = Button("BtnChat", t, null, null).gameObject;
        h.BtnJump = Button("BtnJump", t, null, null).gameObject;
        h.BtnCam = Button("BtnCam", t, null, null).gameObject;
        h.BtnScope = Button("BtnScope", t, null, null).gameObject;
        h.BtnVehicle = Button("BtnVehicle", t, null, null).gameObject;
        // The vehicle button starts disabled; nothing here enables it.
        h.BtnVehicle.GetComponent<Button>().interactable = false;
        h.BtnHeadLights = Button("BtnHeadLights", t, null, null).gameObject;
        // BtnFire is a plain holder for the four fire buttons, one per way of attacking.
        h.BtnFire = Make("BtnFire", t);
        h.BtnFire_punch = Button("BtnFire_punch", h.BtnFire.transform, null, null).gameObject;
        h.BtnFire_melee = Button("BtnFire_melee", h.BtnFire.transform, null, null).gameObject;
        h.BtnFire_gun = Button("BtnFire_gun", h.BtnFire.transform, null, null).gameObject;
        h.BtnFire_placeItem = Button("BtnFire_placeItem", h.BtnFire.transform, null, null).gameObject;
        // Kept as a Button rather than a GameObject; talk is wired to the press and the release
        // instead of onClick.
        h.BtnTalk = Button("BtnTalk", t, null, null);
        PointerTrigger(h.BtnTalk.gameObject, EventTriggerType.PointerDown, h, "OnTalkButtonDown");
        PointerTrigger(h.BtnTalk.gameObject, EventTriggerType.PointerUp, h, "OnTalkButtonRelease");
        h.toggleRunWalk = Toggle("ToggleRun", t);
        // The listener is wired by method name, so renaming OnRunToggleChange in hud breaks this
        // wiring.
        h.toggleRunWalk.onValueChanged.AddPersistentListener(h, "OnRunToggleChange");
        h.runImage = Make<Image>("RunImage", h.toggleRunWalk.transform);
        h.walkImage = Make<Image>("WalkImage", h.toggleRunWalk.transform);

        var health = Bar("HealthBar", t, 1f, 1f);
        // Stored as a GameObject; PlayerManager later takes the Slider from it.
        h.hudHealthBar = health.gameObject;
        h.foodSlider = Bar("FoodBar", t, 100f, 100f);
        h.energySlider = Bar("EnergyBar", t, 50f, 50f);
        var recovering = h.energySlider.gameObject.AddComponent<AudioSource>();   // plays while "not enough energy" shows
        // Off at load, so the clip sounds only when something starts it.
        recovering.playOnAwake = false;
        // The clip holds 3 × 44100 samples at 44100 Hz on one channel, which is three seconds,
        // created without streaming.
        recovering.clip = AudioClip.Create("notEnoughEnergy", 3 * 44100, 1, 44100, false);
        h.notEnoughEnergy = Label("NotEnoughEnergy", t, "NOT ENOUGH ENERGY").gameObject;
        h.starvingText = Label("StarvingText", t, "YOU ARE STARVING");
        h.voiceStateText = Label("VoiceState", t);
        h.lastChatMessage = Label("LastChatMessage", t).gameObject;
        h.hudAmmo = Make("Ammo", t);
        h.ammoText = Label("AmmoText", h.hudAmmo.transform);
        h.hudGas = Make("Gas", t);
        h.gasText = Label("GasText", h.hudGas.transform);
        h.hudZcoins = Make("ZCoins", t);
        h.zcoinsText = Make<TextMesh>("ZCoinsText", h.hudZcoins.transform);
        h.zcoinsTextShadow = Make<TextMesh>("ZCoinsShadow", h.hudZcoins.transform);
        h.hudReticle = Make<Image>("Reticle", t).gameObject;
        h.Minimap = Make("Minimap", t);
        h.hudMasterIcon = Make<Image>("MasterIcon", t).gameObject;
        h.hudPlayerIcon = Make<Image>("MultiPlayerIcon", t).gameObject;
        // The same pause menu object that BuildLevelUI made and stored in Level.pause.
        h.PauseMenu = Level.pause;
    }

    /// <summary>An EventTrigger entry on go calling target's method with the event data, as the inspector wires one.</summary>
    static void PointerTrigger(GameObject go, EventTriggerType type, Object target, string method)
    {
        // Looks for an existing EventTrigger before adding one. Both BtnTalk and BtnFire_gun pass
        // through here twice, once for PointerDown and once for PointerUp.
        var trigger = go.GetComponent<EventTrigger>() ?? go.AddComponent<EventTrigger>();
        var entry = new EventTrigger.Entry { eventID = type };
        // The entry's callback is a UnityEvent of BaseEventData, so the method named here is
        // called by name with the pointer's event data.
        entry.callback.AddPersistentListener(target, method);
        // Each entry is matched by its eventID, so a down and an up entry on one trigger fire
        // separately.
        trigger.triggers.Add(entry);
    }
    #endregion

    #region Managers (start; zombies, wildlife, crafting, shop, damage and the rest add theirs here)
    static void BuildLevelManagers()
    {
        // The scene's AudioListener sits on the SoundManager object rather than on any camera made
        // here.
        Make<SoundManager>("SoundManager").gameObject.AddComponent<AudioListener>();
        Make<SpawnMan>("SpawnMan");

        var inv = Make<InvManager>("InvManager");
        // This manager and the seven after it that also get a PhotonView (PlayerManager,
        // MasterManager, DayNightMan, VehicleMan, DamageMan, RDMan, ChatMan) are the networked
        // ones. SoundManager, SpawnMan, FocusMan and PlaceItem get none.
        inv.gameObject.AddComponent<PhotonView>();
        // Needs BuildLevelHud to have run, since it reads the hud's player model.
        inv.hudPlayer = Level.hud.hudPlayer;
        // Joins the hand groups that are not guns with commas. For example, groups "hand-axe",
        // "hand-gun-pistol" and "hand-bat" give "hand-axe,hand-bat". Repeated groups are repeated
        // here too.
        inv.meleeWeapons = string.Join(",", ItemTable.Select(i => i.group).Where(g => g.StartsWith("hand-") && !g.StartsWith("hand-gun")));
        Level.inv = inv;

        var pm = Make<PlayerManager>("PlayerManager");
        pm.gameObject.AddComponent<PhotonView>();
        // The health bar is stored on the hud as a GameObject, so its Slider is fetched here.
        pm.hudHealthBar = Level.hud.hudHealthBar.GetComponent<Slider>();
        pm.bloodFrame = Level.hud.hudBloodFrame;

        var master = Make<MasterManager>("MasterManager");
        master.gameObject.AddComponent<PhotonView>();
        master.hudimageMasterClient = Level.hud.hudMasterIcon;
        master.hudimageMultiPlayer = Level.hud.hudPlayerIcon;
        // The no-ping icon is made here rather than in BuildLevelHud, but it is parented to the
        // same PlayerHUD menu as the other icons.
        master.hudimageNotResponding = Make<Image>("NoPingIcon", Level.playerHud.transform).gameObject;

        var day = Make<DayNightMan>("DayNightMan");
        day.gameObject.AddComponent<PhotonView>();
        // The sky manager is a root object of its own; DayNightMan holds the reference to it.
        day.m_uSkyManager = Make<uSkyManager>("uSky");
        // The three phase multipliers come from the rate values Scenes holds, so the pace of day,
        // sunset and night is changed there, not here.
        day.dayMultiplier = DayRate;
        day.sunsetMultiplier = SunsetRate;
        day.nightMultiplier = NightRate;

        Make<VehicleMan>("VehicleMan").gameObject.AddComponent<PhotonView>();
        Make<DamageMan>("DamageMan").gameObject.AddComponent<PhotonView>();
        Make<RDMan>("RDMan").gameObject.AddComponent<PhotonView>();
        Make<ChatMan>("ChatMan").gameObject.AddComponent<PhotonView>();
        Make<FocusMan>("FocusMan");
        var place = Make<PlaceItem>("PlaceItem");
        place.Rendering = Make("Rendering", place.transform);
        // GetMask ORs one bit per named layer and skips any name not defined in the project.
        // "terrain" is the same name the ground below is made with.
        place.mask = LayerMask.GetMask("Default", "terrain", "staticobjects");
        Level.placeItem = place;
    }
    #endregion

    #region World (start, the water): the ground, the water and the spawn markers of GameData
    static void BuildLevelWorld()
    {
        // a deep block, so whatever sinks into it is pushed back out at the top
        var ground = Make<BoxCollider>("Ground", null, "terrain");
        // With its centre at y = -50 and a height of 100, the box runs from y = -100 to y = 0. Its
        // top face is therefore the ground level at 0, and it spans x and z from -500 to 500.
        ground.size = new Vector3(1000f, 100f, 1000f);
        ground.transform.position = new Vector3(0f, -50f, 0f);
        ground.gameObject.AddComponent<Terrain>();
        // the water, low and high quality (the quality setting shows one), on layers 3 and 4: a lake's surface, a thin
        // sheet 3 above the ground over 20 x 20 (a trigger: nothing stands on it), so whoever walks in is under it
        var water = new[] { ("WaterLQ", "water"), ("WaterHQ", "Water") }.Select(w =>
        {
            // Both water objects are built alike and differ only in name and the third Make
            // argument ("water" or "Water").
            var surface = Make<BoxCollider>(w.Item1, null, w.Item2);
            surface.isTrigger = true;
            surface.size = new Vector3(20f, 0.1f, 20f);
            // The sheet is 0.1 thick and centred at y = 3, so it covers y 2.95 to 3.05, x 20 to 40
            // and z -40 to -20.
            surface.transform.position = new Vector3(30f, 3f, -30f);
            // The GameObject is returned rather than the collider, so GameManager can show or hide
            // whole objects.
            return surface.gameObject.AddComponent<MeshRenderer>().gameObject;
        }).ToArray();
        // Index 0 is the low-quality water and index 1 the high-quality one, following the order
        // of the tuple list above.
        Level.waterLQ = water[0];
        Level.waterHQ = water[1];
        // Player, item and car spawn positions each get their own marker name and tag.
        SpawnMarkers("SpawnPlayer", "spawnPlayer", PlayerSpawns);
        SpawnMarkers("SpawnInventory", "spawnInventory", ItemSpawns);
        SpawnMarkers("SpawnCar", "spawnCar", CarSpawns);
    }

    /// <summary>
    /// Makes one root object per position, all with the same name, so an empty array makes none.
    /// Each tag must be defined in the project's tags, or setting it throws.
    /// </summary>
    static void SpawnMarkers(string name, string tag, Vector3[] places)
    {
        foreach (var p in places)
        {
            var m = Make(name);
            m.tag = tag;
            m.transform.position = p;
        }
    }
    #endregion

    #region Inventory screen: three backpacks of slots (toggle "invBtnN" holding its "Item" image; 16, 8 and 8
    // as savePlayerItems keeps them), the body slots, the action buttons and the backpack tabs
    static void BuildLevelInventory()
    {
        var inv = Level.inv;
        var menu = Level.inventory.GetComponent<UI_Inventory>();
        var t = menu.transform;
        var slots = Make<ToggleGroup>("Slots", t);
        // With switch-off allowed, every slot can be off at once, so there can be no selection at
        // all.
        slots.allowSwitchOff = true;
        inv.allBackpacksToggleGroup = slots;
        Toggle Slot(string name, Transform parent, string image)
        {
            // Every slot, in all three backpacks and the body, shares the one Slots group, so
            // turning one slot on turns off whichever slot was on in any of them.
            var slot = Toggle(name, parent, false, slots);
            Make<Image>(image, slot.transform);
            // processBtn receives the slot's own GameObject, which is how InvManager tells the
            // slots apart.
            slot.onValueChanged.AddPersistentListener(inv, "processBtn", slot.gameObject);
            return slot;
        }
        GameObject Backpack(string name, int count)
        {
            var pack = Make(name, t);
            // Names run from 1, so a count of 16 gives invBtn1 to invBtn16. The second and third
            // packs reuse the names invBtn1 to invBtn8 under their own parents.
            for (int i = 1; i <= count; i++) Slot("invBtn" + i, pack.transform, "Item");
            return pack;
        }
        inv.mainBackpack = Backpack("Backpack1", 16);
        inv.secondBackpack = Backpack("Backpack2", 8);
        inv.thirdBackpack = Backpack("Backpack3", 8);
        // Only the main backpack shows at first, matching BackpackTab1 being the only tab that
        // starts on.
        inv.secondBackpack.SetActive(false);
        inv.thirdBackpack.SetActive(false);

        var tabs = Make<ToggleGroup>("Tabs", t);
        inv.mainBackpackToggle = Toggle("BackpackTab1", t, true, tabs);
        // The second and third tabs are also handed to UI_Inventory, so both the menu and
        // InvManager hold the same toggles.
        inv.secondBackpackToggle = menu.secondBackpack = Toggle("BackpackTab2", t, false, tabs);
        inv.thirdBackpackToggle = menu.thirdBackpack = Toggle("BackpackTab3", t, false, tabs);
        inv.mainBackpackToggle.onValueChanged.AddPersistentListener(inv, "OnMainBackpackToggleChange");
        inv.secondBackpackToggle.onValueChanged.AddPersistentListener(inv, "OnSecondBackpackToggleChange");
        inv.thirdBackpackToggle.onValueChanged.AddPersistentListener(inv, "OnThirdBackpackToggleChange");

        // The body slots are Slot toggles with an "Icon" child instead of "Item". The Icon image
        // is found again by name so InvManager can set the worn item's picture.
        Image Body(string name) => Slot(name, t, "Icon").transform.Find("Icon").GetComponent<Image>();
        inv.imgHead = Body("btnHead");
        inv.imgFace = Body("btnFace");
        inv.imgTops = Body("btnTops");
        inv.imgLegs = Body("btnLegs");
        inv.imgFeet = Body("btnFeet");
        inv.imgHand = Body("btnHand");
        // The action buttons call the same processBtn as the slots, each passing its own
        // GameObject, so one handler serves both slots and actions.
        Button Action(string name)
        {
            var b = Button(name, t, null, null);
            b.onClick.AddPersistentListener(inv, "processBtn", b.gameObject);
            return b;
        }
        inv.hudconUseItem = Action("useItemBtn");
        inv.hudconPutAwayItem = Action("putAwayItemBtn");
        inv.hudconDropItem = Action("dropItemBtn");
        // Both bars sit on the inventory menu and belong to UI_Inventory, not to InvManager.
        menu.armourSlider = Bar("ArmourBar", t, 100f, 0f);
        menu.damageSlider = Bar("DamageBar", t, 500f, 100f);
    }
    #endregion

    #region Cameras (start; first/third person, scope, death, car; the minimap adds its own)
    // The player's camera holders are parented to the player as it spawns; the third-person camera looks over the
    // right shoulder, so the view's centre ray misses the player's own body. The HUD camera stands far below the world,
    // so the taps its ray tests meet only HUD objects placed before it.
    static void BuildLevelCameras()
    {
        var hudCam = Make<Camera>("CameraHud", null, "hud");
        // An orthographic camera, placed 1000 below the origin, far under the ground box that
        // reaches down only to -100.
        hudCam.orthographic = true;
        hudCam.transform.position = new Vector3(0f, -1000f, 0f);
        Level.cameraHud = hudCam;

        Level.playerCameraThird = Make("PlayerCameraThirdPerson");
        Level.cameraThird = Make<Camera>("CameraThirdPerson", Level.playerCameraThird.transform).gameObject;
        // The third-person camera sits 0.7 to the right of its holder, 0.3 up and 2.5 behind.
        Level.cameraThird.transform.localPosition = new Vector3(0.7f, 0.3f, -2.5f);
        Level.cameraThird.AddComponent<ProtectCameraFromWallClip>();
        Level.playerCameraFirst = Make("PlayerCameraFirstPerson");
        Level.cameraFirst = Make<Camera>("CameraFirstPerson", Level.playerCameraFirst.transform).gameObject;
        // The scope camera shares the first-person holder. Its field of view of 15 is much
        // narrower than Unity's default of 60, which zooms the view in.
        Level.cameraScope = Make<Camera>("CameraScope", Level.playerCameraFirst.transform).gameObject;
        Level.cameraScope.GetComponent<Camera>().fieldOfView = 15f;
        // The car and death cameras have no holder; their own components move them.
        Level.cameraCar = Make<Camera>("CameraCar").gameObject;
        Level.cameraCar.AddComponent<SmoothFollowCar>();
        Level.cameraDie = Make<Camera>("CameraDie").gameObject;
        Level.cameraDie.AddComponent<RotateAndOrbit>();
    }
    #endregion

    #region GameManager (start): the game's state, its cameras and guns, and the handlers the HUD's buttons call
    static void BuildLevelGameManager()
    {
        var gm = Make<GameManager>("GameManager");
        Level.game = gm;
        gm.GunProps = GunTable;
        gm.waitforinvMax = 20;
        gm.cameraHud = Level.cameraHud;
        // The third-person camera is the one given as GameManager's main camera.
        gm.cameraMain = Level.cameraThird.GetComponent<Camera>();
        gm.playerCameraThirdPerson = Level.playerCameraThird;
        gm.playerCameraFirstPerson = Level.playerCameraFirst;
        gm.cameraThirdPerson = Level.cameraThird;
        gm.cameraFirstPerson = Level.cameraFirst;
        gm.cameraScope = Level.cameraScope;
        gm.cameraCar = Level.cameraCar;
        gm.cameraDie = Level.cameraDie;
        gm.waterLQ = Level.waterLQ;
        gm.waterHQ = Level.waterHQ;
        // An array holding the single underwater tint image from BuildLevelHud.
        gm.underWaterEffects = new[] { Level.underWater };
        gm.hudScope = Level.hud.hudScope;
        gm.loliteButtonColor = Color.grey;

        var h = Level.hud;
        // Adds a listener by method name to the Button component on the GameObject the hud holds.
        void Click(GameObject button, Object target, string method) => button.GetComponent<Button>().onClick.AddPersistentListener(target, method);
        Click(h.BtnMenu, gm, "OnButtonMenuClick");
        Click(h.BtnInventory, gm, "OnButtonInventoryClick");
        Click(h.BtnCraft, gm, "OnButtonCraftClick");
        Click(h.BtnShop, gm, "OnButtonShopClick");
        Click(h.BtnChat, gm, "OnButtonChatClick");
        Click(h.BtnJump, gm, "OnButtonJumpClick");
        Click(h.BtnCam, gm, "OnButtonCameraClick");
        Click(h.BtnScope, gm, "OnButtonScopeClick");
        Click(h.BtnVehicle, gm, "OnButtonVehicleClick");
        Click(h.BtnHeadLights, gm, "OnButtonHeadlightsClick");
        // All three fire buttons share one click handler.
        Click(h.BtnFire_punch, gm, "OnButtonFireClick");
        Click(h.BtnFire_melee, gm, "OnButtonFireClick");
        Click(h.BtnFire_gun, gm, "OnButtonFireClick");
        // The gun button alone also reports its press and release, on top of its click, so
        // GameManager can tell when a hold starts and ends.
        PointerTrigger(h.BtnFire_gun, EventTriggerType.PointerDown, gm, "OnButtonFireDown");
        PointerTrigger(h.BtnFire_gun, EventTriggerType.PointerUp, gm, "OnButtonFireUp");
        // The place-item button goes to PlaceItem, not to GameManager.
        Click(h.BtnFire_placeItem, Level.placeItem, "OnPlaceItemClick");

        var p = Level.pause.transform;
        // Button with a target and a method makes the button and wires it in one call. Continue
        // and the inventory's close button both call OnButtonCloseClick.
        Button("BtnContinue", p, gm, "OnButtonCloseClick");
        Button("BtnMainMenu", p, gm, "OnButtonMainMenuClick");
        Button("BtnExit", p, gm, "OnButtonExitClick");
        Button("closeInventoryBtn", Level.inventory.transform, gm, "OnButtonCloseClick");
        WireLevelChat(gm);
    }
    #endregion
}
