// The menu scene "testmenu", as the scene file would hold it.
using System;
using UnityEngine;
using UnityEngine.UI;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static partial class Scenes
{
    static void BuildMenu()
    {
        Events();
        Make<aa>("aa");
        Make<photonVars>("photonVars");
        Make<SoundManager>("SoundManager");
        // The camera is tagged before Camera.main is read two lines down; Camera.main only finds
        // cameras tagged MainCamera.
        Make<Camera>("Main Camera").tag = "MainCamera";
        var m = Make<menu>("menu");
        // The menu is given "main" as its level name, the same name as the level that BuildLevel
        // builds.
        m.loadLev = "main";
        m.cameraHud = Camera.main;
        m.geoLocate = Make<geolocate>("geolocate");

        // Buttons as the scene wires them: tapUIbutton with their own name, the others to their handlers.
        Button Tap(string name, Transform parent) => Button(name, parent, m, "tapUIbutton", name);
        // With a null title the panel gets no title label. Panels start active unless told
        // otherwise, and the sub-panels below pass false.
        GameObject Panel(string name, Transform parent, string title, bool active = true)
        {
            var p = Make(name, parent);
            if (title != null) Label("txtTitle", p.transform, title);
            p.SetActive(active);
            return p;
        }
        // A Text with an InputField on the same object (the menu reads the field through the Text).
        Text Entry(string name, Transform parent, string text = "")
        {
            // Field returns an input field; the Text added to the same object is what the menu's
            // field points to.
            var f = Field(name, parent, text);
            return f.gameObject.AddComponent<Text>();
        }
        // Icons start hidden unless asked otherwise; the two "loading..." rotaters and the network
        // spinner start shown.
        GameObject Icon(string name, Transform parent, string word, bool active = false)
        {
            var i = Label(name, parent, word).gameObject;
            i.SetActive(active);
            return i;
        }
        // The default value names one of the buttons, for example "btnQuality2".
        RadioButtons Radio(string name, Transform parent, string defaultValue, string method, params string[] buttons)
        {
            var r = Make<RadioButtons>(name, parent);
            r.defaultValue = defaultValue;
            // With no method, each button becomes a Tap that sends its own name to tapUIbutton.
            // Otherwise each button calls the given method with no argument.
            foreach (var b in buttons) if (method == null) Tap(b, r.transform); else Button(b, r.transform, m, method);
            return r;
        }

        // top bar: navigation, player name, coins, network state
        var ui = Make("menuUI").transform;
        m.menuUI = ui.gameObject;
        var bar = Make("topBar", ui).transform;
        Tap("btnMenuFrontPage", bar);
        m.btnMenuMulti = Tap("btnMenuMulti", bar).gameObject;
        // Multiplayer starts disabled while the spinner shows "connecting...".
        m.btnMenuMulti.GetComponent<Button>().interactable = false;
        m.networkSpinner = Icon("networkSpinner", bar, "connecting...", true);
        Tap("btnMenuSolo", bar);
        Tap("btnMenuSettings", bar);
        Tap("btnMenuShop", bar);
        Tap("btnFriends", bar);
        Tap("btnMenuReward", bar);
        m.btnMenuFree = Tap("btnMenuFree", bar).gameObject;
        Tap("btnMenuLeaders", bar);
        m.txtPlayerName = Entry("txtPlayerName", bar);
        m.txtZcoinBalance = Label("txtZcoinBalance", bar);

        var front = Panel("panelFrontPage", ui, "News").transform;
        m.panelFrontPage = front.gameObject;
        m.txtNews = Label("txtNews", front);
        m.txtTotGames = Label("txtTotGames", front);
        m.txtTotPlayers = Label("txtTotPlayers", front);

        // multiplayer: active games, create game, join random
        var multi = Panel("panelMulti", ui, "Multiplayer").transform;
        m.panelMulti = multi.gameObject;
        Tap("btnMenuActiveGames", multi);
        Tap("btnMenuCreateGame", multi);
        Tap("btnMenuJoinRandom", multi);
        var games = Panel("panelActiveGames", multi, "Active games", false).transform;
        m.panelActiveGames = games.gameObject;
        m.activeGamesContainer = Make("activeGamesList", games).transform;
        // The game-list button is built as a prefab, not a scene object; each row carries name,
        // count and country labels plus the lock and pvp marks.
        m.btnActiveGame = Engine.BuildPrefab("btnActiveGame", b =>
        {
            // The "activegame" tag must be defined in the project's tags, or setting it throws.
            b.tag = "activegame";
            b.AddComponent<Image>();
            b.AddComponent<Button>();
            foreach (var t in new[] { "txtGameName", "txtPlayerCount", "txtHostCountry" }) Label(t, b.transform);
            Label("imgLock", b.transform, "locked");
            Label("imgpvp", b.transform, "pvp");
        });
        var create = Panel("panelCreateGame", multi, "Create game", false).transform;
        m.panelCreateGame = create.gameObject;
        m.txtNewGameName = Entry("txtNewGameName", create);
        // The max-players field starts at "8", the same form the rooms in Servers use for mp.
        m.txtroom_mp = Entry("txtroom_mp", create, "8");
        m.panelPublicPrivate = Radio("panelPublicPrivate", create, "btnPublic", "clickPublicPrivate", "btnPublic", "btnPrivate").gameObject;
        // The password box starts hidden inside the create panel.
        m.panelPasswordCon = Panel("panelPasswordCon", create, null, false);
        m.txtroom_ps = Entry("txtroom_ps", m.panelPasswordCon.transform);
        // The default is btnServerUSA, though the buttons are listed ASIA, USA, EUROPE.
        m.panelServer = Radio("panelServer", create, "btnServerUSA", "clickServer", "btnServerASIA", "btnServerUSA", "btnServerEUROPE").gameObject;
        m.txtroom_pv = Toggle("txtroom_pv", create);
        Tap("btnCreateGame", create);
        m.panelJoinRandom = Panel("panelJoinRandom", multi, "Join a random game", false);
        Tap("btnJoinRandom", m.panelJoinRandom.transform);

        // a private game's password, and the yes/no dialog
        var password = Panel("panelPassword", ui, null, false).transform;
        m.panelPassword = password.gameObject;
        m.txtPasswordMsg = Label("txtPasswordMsg", password);
        // Unlike Entry, this keeps the input field's own text component.
        m.txtPassword = Field("inputPassword", password).textComponent;
        m.imgpassFail = Icon("imgpassFail", password, "wrong password");
        m.imgpassSuccess = Icon("imgpassSuccess", password, "password ok");
        // One handler serves both buttons, told apart by "ok" or "cancel"; the dialog's buttons
        // below send "yes" or "no" the same way.
        Button("btnPasswordOk", password, m, "clickPassword", "ok");
        Button("btnPasswordCancel", password, m, "clickPassword", "cancel");
        var dialog = Panel("panelDialog", ui, null, false).transform;
        m.panelDialog = dialog.gameObject;
        m.txtDialog = Label("txtDialog", dialog).gameObject;
        Button("btnDialogYes", dialog, m, "clickDialog", "yes");
        Button("btnDialogNo", dialog, m, "clickDialog", "no");

        var solo = Panel("panelSolo", ui, "Solo explore").transform;
        m.panelSolo = solo.gameObject;
        Tap("btnSolo", solo);

        // settings
        var settings = Panel("panelSettings", ui, "Settings").transform;
        m.panelSettings = settings.gameObject;
        m.panelSettingsQuality = Radio("panelSettingsQuality", settings, "btnQuality2", null, "btnQuality1", "btnQuality2", "btnQuality3").gameObject;
        m.panelSettingsSens = Radio("panelSettingsSens", settings, "btnSens2", null, "btnSens1", "btnSens2", "btnSens3").gameObject;
        m.panelSettingsNoclip = Radio("panelSettingsNoclip", settings, "btnNoclipOn", null, "btnNoclipOff", "btnNoclipOn").gameObject;
        m.drawDistance = Bar("sldDrawDistance", settings, 1000f, 500f);
        // The minimum is set after Bar builds the slider, and only whole numbers are allowed.
        m.drawDistance.minValue = 100f;
        m.drawDistance.wholeNumbers = true;
        m.voiceChatToggle = Toggle("voiceChatToggle", settings);
        m.voiceChatToggle.onValueChanged.AddPersistentListener(m, "OnVoiceToggle");
        Tap("btnSaveName", settings);

        // shop: items (billing) and coupons
        var shop = Panel("panelShop", ui, "Shop").transform;
        m.panelShop = shop.gameObject;
        Tap("btnMenuShopItems", shop);
        Tap("btnMenuShopCoupon", shop);
        var items = Panel("panelShopItems", shop, null, false).transform;
        m.panelShopItems = items.gameObject;
        var shopButtons = new[] { "btnShopBuy1000", "btnShopBuy5000", "btnShopNoAds", "btnShopSpecial1", "btnShopSpecial2", "btnShopSpecial3", "btnShopSpecial4", "btnShopSpecial5" };
        // Each of the eight shop buttons gets a hidden "bought" icon inside it, so
        // shopCheckMarks[i] belongs to shopButtons[i].
        m.shopCheckMarks = Array.ConvertAll(shopButtons, b => Icon("bought", Tap(b, items).transform, "bought"));
        Tap("btnRestorePurchases", items);
        var coupon = Panel("panelShopCoupon", shop, null, false).transform;
        m.panelShopCoupon = coupon.gameObject;
        m.txtCouponCode = Entry("txtCouponCode", coupon);
        Tap("btnRedeemCoupon", coupon);
        m.txtCouponMessage = Label("txtCouponMessage", coupon);
        m.chkCouponVerified = Icon("chkCouponVerified", coupon, "verified");

        // reward video, free stuff, friends
        var reward = Panel("panelReward", ui, "Watch a video for 20 Z coins").transform;
        m.panelReward = reward.gameObject;
        Tap("btnWatchReward", reward);
        // Active by default, unlike the hidden sub-panels, but it lies inside the reward panel.
        m.panelEarnedZcoins = Panel("panelEarnedZcoins", reward, null);
        m.txtEarnedZcoins = Label("txtEarnedZcoins", m.panelEarnedZcoins.transform).gameObject;
        m.panelFree = Panel("panelFree", ui, "Free stuff");
        m.friendsListObject = Panel("panelFriends", ui, "Friends");

        // leaderboards
        var leaders = Panel("panelLeaders", ui, "Leaderboards").transform;
        m.panelLeaders = leaders.gameObject;
        m.txtzkills = Entry("txtzkills", leaders);
        m.txtpkills = Entry("txtpkills", leaders);
        m.zkillsRotater = Icon("zkillsRotater", leaders, "loading...", true);
        m.pkillsRotater = Icon("pkillsRotater", leaders, "loading...", true);
        m.top50zkillsContainer = Make("zkillsList", leaders).transform;
        m.top50pkillsContainer = Make("pkillsList", leaders).transform;
        m.btnTop50 = Engine.BuildPrefab("btnTop50", b =>
        {
            b.AddComponent<Image>();
            b.AddComponent<Button>();
            Label("txtPlayerName", b.transform);
            Label("txtPlayerScore", b.transform);
        });

        // the player model beside the menu (clothes from the saved items)
        m.menuplayer = Make("menuplayer");
        var model = Make<Animation>("model", m.menuplayer.transform).transform;
        foreach (var part in new[] { "tops-tshirt", "legs-jeans", "feet-runners" }) Make<MeshRenderer>(part, model);
        var hud = m.menuplayer.AddComponent<hudPlayer>();
        // With no spine object of its own, this menu model serves as both the model and the top
        // spine bone.
        hud.playerModel = hud.topSpineBone = model;

        // loading screen: shown while the level loads
        m.loadingScreen = Panel("loadingScreen", null, "Loading...", false);
        m.hintText = Icon("hintText", m.loadingScreen.transform, "");
        VersionPopup();
    }

    // The message-of-the-day popup (UI's VersionUpdate popup).
    static void VersionPopup()
    {
        // A separate UI root for the popup, apart from the menuUI tree.
        var ui = Make<UI>("UI");
        ui.PopupBackground = Make<Image>("PopupBackground", ui.transform).gameObject;
        var popup = Make<UI_Popup>("popupVersionUpdate", ui.transform);
        popup.Type = UI_Popup.PopupType.VersionUpdate;
        popup.PopupTitle = Label("txtPopupTitle", popup.transform, "A new version is out");
        popup.PopupSubtitle = Label("txtPopupSubtitle", popup.transform, "Please update the game.");
        // The OK button calls the popup's own OnOk, not the menu's handler.
        Button("btnUpdateOk", popup.transform, popup, "OnOk");
    }

    /// <summary>The world the example runs in: the game's web services (unless WEB_HOST already points somewhere) and
    /// the rooms other players hold on the Photon stand-in.</summary>
    public static void Servers()
    {
        // The local web server starts only when the host variable is unset or empty; any value
        // there leaves it off.
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(WebServices.WebServer.HostVariable))) WebServices.WebServer.Start();
        Room("Zombie Island", 3, "16", "0", "", "0", "US");
        // The only private room, with a password and pv set to 1.
        Room("Night Raid", 2, "8", "1", "SECRET", "1", "DE");
        // Four players with a maximum of 4, so this room is full.
        Room("Full House", 4, "4", "0", "", "0", "GB");
    }

    /// <summary>A room other players hold, with the properties a game's creator gives it (mp max players, pp 1 private,
    /// ps password, pv 1 no pvp, cc country).</summary>
    public static RoomInfo Room(string name, int players, string mp, string pp, string ps, string pv, string cc)
    {
        // sv, sd and td are the same in every room; only the arguments vary.
        var props = new Hashtable { ["mp"] = mp, ["pp"] = pp, ["sv"] = "1", ["pv"] = pv, ["ps"] = ps, ["sd"] = "", ["td"] = "0", ["cc"] = cc };
        // mp is parsed as a number for the room's maximum, so a non-numeric mp throws
        // FormatException. The final array names all eight property keys.
        return PhotonServer.AddRoom(name, players, int.Parse(mp), props, new[] { "mp", "pp", "sv", "pv", "ps", "sd", "td", "cc" });
    }
}
