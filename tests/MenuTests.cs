// The menu's jobs (free prize, panels, solo and online starts, shop, coupons, settings, friends, leaders, reward video,
// exit) through the menu scene as the example builds it.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WebServices;
using Xunit;

public class MenuTests : World
{
    /// <summary>
    /// Order matters here: M2 joins the shown panels in this array's order, so each expected string
    /// such as "panelMulti panelCreateGame" must list its panels in the order they appear here.
    /// </summary>
    static readonly string[] Panels = { "panelFrontPage", "panelMulti", "panelActiveGames", "panelCreateGame", "panelJoinRandom",
        "panelSolo", "panelSettings", "panelShop", "panelShopItems", "panelShopCoupon", "panelFriends", "panelReward", "panelFree", "panelLeaders" };

    /// <summary>
    /// A name counts as shown when Program.Find returns an object for it. Text therefore assumes
    /// the named object exists and carries a Text component.
    /// </summary>
    static bool Shown(string name) => Program.Find(name) != null;
    static string Text(string name) => Program.Find(name).GetComponent<Text>().text;
    /// <summary>
    /// Counts every AudioSource in the scene whose clip has that name. The tests read this as how
    /// often a sound played: eight failed shop purchases give 8.
    /// </summary>
    static int Sounds(string clip) => Object.FindObjectsOfType<AudioSource>().Count(a => a.clip != null && a.clip.name == clip);

    /// <summary>Boots the menu and waits until the lobby is joined.</summary>
    static void Start(params string[] commands)
    {
        // M1 shows btnMenuMulti is still off right after Boot. The 0.1 s wait lets it turn on
        // before any command runs.
        Boot();
        Do("wait 0.1");
        foreach (var c in commands) Do(c);
    }

    /// <summary>The web services stand-in serving the given data.</summary>
    static WebServer Serve(string json)
    {
        // A Guid in the name gives each call its own file in the temp folder.
        var file = Path.Combine(Path.GetTempPath(), "menu-web-" + System.Guid.NewGuid() + ".json");
        File.WriteAllText(file, json);
        // The finally deletes the file as soon as WebServer.Start returns, and also when it
        // throws. So the server must read the data before Start returns.
        try { return WebServer.Start(0, file); }
        finally { File.Delete(file); }
    }

    [Fact]
    public void M1_BootShowsTheSavedPlayerOnTheFrontPageAndJoinsTheLobbyWithoutNews()
    {
        // These preferences are saved before Boot, so the menu reads them at startup.
        PlayerPrefs.SetString("ppplayerName", "Ann");
        PlayerPrefs.SetInt("ppzcoins", 75);
        PlayerPrefs.SetInt("ppsens", 3);
        PlayerPrefs.SetInt("ppsessions", 4);
        Boot();
        // Before any time passes, the multiplayer button is shown disabled.
        Assert.Contains("button btnMenuMulti (off)", Do("look"));
        Do("wait 0.1");
        var screen = Do("look");
        Assert.Contains("input txtPlayerName: Ann", screen);
        Assert.Contains("text txtZcoinBalance: You have 75 z coins", screen);
        Assert.Contains("button btnMenuMulti", screen);
        // No rooms are registered, so the game total starts at zero.
        Assert.Contains("text txtTotGames: 0", screen);
        Assert.False(Shown("networkSpinner"));
        Assert.True(Shown("panelFrontPage"));
        Assert.Equal("btnSens3", menu.instance.panelSettingsSens.GetComponent<RadioButtons>().currentValue);
        // Each boot counts a session: the preset 4 becomes 5.
        Assert.Equal(5, PlayerPrefs.GetInt("ppsessions"));
        // No news server runs in this test, so the news request fails and is only logged. The menu
        // still works, as the solo click below shows.
        Assert.Contains("Error: Unable to get news: Cannot resolve destination host", Log);
        // A click that succeeds returns no output lines.
        Assert.Empty(Do("click btnMenuSolo"));
        Assert.True(Shown("panelSolo"));
    }

    [Theory]
    [InlineData("1.0", true)]
    [InlineData("3", false)]
    public void M1_MessageOfTheDayShowsTheNewsAndAsksForAnUpdateOnlyWhenTheVersionDiffers(string version, bool popup)
    {
        // The served message carries a version. With "1.0" the popup appears and with "3" it does
        // not, so "3" is the version the menu compares equal.
        using var web = Serve("{\"motd\":{\"msg\":\"Stay alive\",\"version\":\"" + version + "\"}}");
        Boot();
        Assert.Equal("Stay alive", Text("txtNews"));
        Assert.Equal(popup, Shown("popupVersionUpdate"));
        // OK dismisses the popup. In the "3" case the next assertion only confirms it never
        // appeared.
        if (popup) Do("click btnUpdateOk");
        Assert.False(Shown("popupVersionUpdate"));
    }

    [Theory]
    [InlineData(0, 1)]
    [InlineData(4, 0)]
    public void M1_EachSessionMovesTheFreePrizeCounter(int before, int after)
    {
        // Each boot moves the counter once: 0 goes to 1, and 4 goes back to 0.
        PlayerPrefs.SetInt("ppprizecounter", before);
        Boot();
        Assert.Equal(after, PlayerPrefs.GetInt("ppprizecounter"));
    }

    [Fact]
    public void M2_EachMenuButtonShowsItsPanelsOnly()
    {
        Start();
        // Each pair is a button and exactly the panels it must leave visible. Both shop tabs, for
        // example, show panelShop plus one sub-panel.
        foreach (var (button, shown) in new[] {
            ("btnMenuMulti", "panelMulti panelCreateGame"), ("btnMenuActiveGames", "panelMulti panelActiveGames"),
            ("btnMenuJoinRandom", "panelMulti panelJoinRandom"), ("btnMenuCreateGame", "panelMulti panelCreateGame"),
            ("btnMenuShop", "panelShop panelShopItems"), ("btnMenuShopCoupon", "panelShop panelShopCoupon"),
            ("btnMenuShopItems", "panelShop panelShopItems"), ("btnMenuSolo", "panelSolo"), ("btnMenuSettings", "panelSettings"),
            ("btnFriends", "panelFriends"), ("btnMenuReward", "panelReward"), ("btnMenuFree", "panelFree"),
            ("btnMenuLeaders", "panelLeaders"), ("btnMenuFrontPage", "panelFrontPage") })
        {
            Do("click " + button);
            // Panels.Where keeps the array's order. Any panel still visible from an earlier click
            // adds a name and makes the strings differ.
            Assert.Equal(shown, string.Join(" ", Panels.Where(Shown)));
        }
    }

    [Fact]
    public void M3_SoloLeavesPhotonShowsAHintAndLoadsTheLevel()
    {
        Start();
        // The hint's Text component is taken from the menu before the click starts the level.
        var hint = menu.instance.hintText.GetComponent<Text>();
        Do("click btnMenuSolo");
        Do("click btnSolo");
        // The short wait lets the scene switch to "main" finish.
        Do("wait 0.05");
        Assert.Equal("main", Engine.CurrentScene);
        Assert.StartsWith("Hint: ", hint.text);
        Assert.True(PhotonNetwork.offlineMode);   // off the server: the level plays in the offline room
        Assert.Equal(("SinglePlayer", "solo", "Solo Explore"), (photonVars.instance.gameMode, photonVars.instance.photonIntent, photonVars.instance.photonRoomName));
        // Solo play is stored under the same room name that photonVars carries.
        Assert.Equal("Solo Explore", Singleton<pubs>.Instance.lastRoomName);
        Assert.Equal(1, Singleton<pubs>.Instance.sessions);
    }

    [Fact]
    public void M4_CreateGameStoresTheRoomSettingsAndLoadsTheLevel()
    {
        Start("click btnMenuMulti");
        // The menu fills in a game name by itself before anything is typed.
        Assert.NotEqual("", Program.Find("txtNewGameName").GetComponent<InputField>().text);
        // The stored room name drops spaces, punctuation, hyphen and '#' and keeps 30 characters:
        // "NightRaidthe1gameonthewholeisland" becomes "NightRaidthe1gameonthewholeisl".
        Do("type txtNewGameName Night-Raid: the #1 game, on the whole island");
        // 40 is over the limit and is stored as "16".
        Do("type txtroom_mp 40");
        Do("click btnPrivate");
        // The password " secret " with spaces around it is stored trimmed and upper-cased as
        // "SECRET".
        Do("type txtroom_ps  secret ");
        Do("click btnServerEUROPE");
        Do("click txtroom_pv");
        // The country is read before the level loads, because the created room's room_cc must
        // equal it.
        var country = menu.instance.geoLocate.countryCode;
        Do("click btnCreateGame");
        Do("wait 0.05");
        var p = Singleton<pubs>.Instance;
        Assert.Equal("main", Engine.CurrentScene);
        Assert.Equal(("MultiPlayer", "new game", "NightRaidthe1gameonthewholeisl"), (photonVars.instance.gameMode, photonVars.instance.photonIntent, photonVars.instance.photonRoomName));
        // The tuple is max players, private flag, password, server, the value set by the
        // txtroom_pv click, and room_td.
        Assert.Equal(("16", "1", "SECRET", "2", "1", "0"), (p.room_mp, p.room_pp, p.room_ps, p.room_sv, p.room_pv, p.room_td));
        Assert.Equal(country, p.room_cc);
    }

    [Theory]
    [InlineData("1", "2")]
    [InlineData("9", "9")]
    [InlineData("40", "16")]
    [InlineData("", "2")]
    public void M4_MaxPlayersAreClampedAndAPublicGameNeedsNoPassword(string typed, string kept)
    {
        // Choosing private reveals the password field, and choosing public hides it again.
        Start("click btnMenuMulti", "click btnPrivate");
        Assert.True(Shown("txtroom_ps"));
        Do("click btnPublic");
        Assert.False(Shown("txtroom_ps"));
        // The cases are 1 → "2", 9 → "9", 40 → "16" and empty → "2". So the value is kept between
        // 2 and 16, and a blank counts as 2.
        Do("type txtroom_mp " + typed);
        Do("click btnCreateGame");
        // A public game stores room_pp "0", and the untouched server choice stays "1".
        Assert.Equal((kept, "0", "1"), (Singleton<pubs>.Instance.room_mp, Singleton<pubs>.Instance.room_pp, Singleton<pubs>.Instance.room_sv));
    }

    [Fact]
    public void M5_TheActiveGamesListJoinsAPublicGameAtOnce()
    {
        // Two rooms are listed before the menu starts. Crowded is full at 4 of 4.
        Scenes.Room("Dawn", 3, "16", "0", "", "0", "US");
        Scenes.Room("Crowded", 4, "4", "0", "", "1", "GB");
        Start("click btnMenuMulti");
        var list = Do("look activeGamesList");
        // Only Dawn shows the pvp marker. Crowded's button is disabled because the room is full.
        Assert.Equal(new[] { "button btnActiveGame(Clone)", "text txtGameName: Dawn", "text txtPlayerCount: 3/16", "text txtHostCountry: US",
            "text imgpvp: pvp", "button btnActiveGame(Clone) (off)", "text txtGameName: Crowded", "text txtPlayerCount: 4/4", "text txtHostCountry: GB" }, list);
        // The totals count rooms and players: 2 rooms and 3 + 4 = 7 players.
        Assert.Equal(("2", "7"), (menu.instance.txtTotGames.text, menu.instance.txtTotPlayers.text));
        // "#2" clicks the second button, the full room. Nothing happens and the menu state stays
        // "menu".
        Do("click btnActiveGame(Clone)#2");
        Assert.Equal("menu", menu.instance.state);
        Do("click btnActiveGame(Clone)");
        Do("wait 0.05");
        Assert.Equal("main", Engine.CurrentScene);
        // Joining copies the listed room's max players and country into pubs.
        Assert.Equal(("join game", "Dawn", "16", "US"), (photonVars.instance.photonIntent, photonVars.instance.photonRoomName, Singleton<pubs>.Instance.room_mp, Singleton<pubs>.Instance.room_cc));
    }

    [Fact]
    public void M5_APrivateGameAsksItsPassword()
    {
        Scenes.Room("Night Raid", 2, "8", "1", "Secret", "1", "DE");
        Start("click btnMenuMulti");
        Assert.Contains("text imgLock: locked", Do("look activeGamesList"));
        Do("click btnActiveGame(Clone)");
        // A private room opens a password prompt instead of joining.
        Assert.Equal("Night Raid is a private game. Please enter the password.", Text("txtPasswordMsg"));
        Do("type inputPassword nope");
        Do("click btnPasswordOk");
        // A wrong password shows the fail mark and plays the failure sound once.
        Assert.True(Shown("imgpassFail"));
        Assert.Equal(1, Sounds("purchaseFail"));
        Do("click btnPasswordCancel");
        Assert.False(Shown("panelPassword"));
        Do("click btnActiveGame(Clone)");
        // Typed as "secret " with a trailing space, it still matches the room's "Secret". room_ps
        // then keeps the room's own spelling.
        Do("type inputPassword secret ");
        Do("click btnPasswordOk");
        Do("wait 0.05");
        Assert.Equal("main", Engine.CurrentScene);
        Assert.Equal(("join game", "Night Raid", "Secret"), (photonVars.instance.photonIntent, photonVars.instance.photonRoomName, Singleton<pubs>.Instance.room_ps));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void M5_JoinRandomNeedsARoomListed(bool rooms)
    {
        if (rooms) Scenes.Room("Dawn", 3, "16", "0", "", "0", "US");
        // Without a listed room, join random stays in the menu scene and sets the intent to
        // "offline".
        Start("click btnMenuMulti", "click btnMenuJoinRandom", "click btnJoinRandom", "wait 0.05");
        Assert.Equal(rooms ? "main" : "testmenu", Engine.CurrentScene);
        Assert.Equal(rooms ? "join random" : "offline", photonVars.instance.photonIntent);
    }

    [Fact]
    public void M6_SettingsSurviveARestart()
    {
        // Every setting is changed in one visit. btnSaveName stores the typed name.
        Start("click btnMenuSettings", "click btnQuality3", "click btnSens1", "click btnNoclipOff", "type sldDrawDistance 800",
            "type txtPlayerName Bob", "click voiceChatToggle", "click btnSaveName");
        // The quality choice applies at once, before any restart.
        Assert.Equal(QualityLevel.Simple, QualitySettings.currentLevel);
        // M11 also shows that Engine.Reset keeps PlayerPrefs. So whatever reappears after the
        // second Start came from saved preferences.
        Engine.Reset();
        Start("click btnMenuSettings");
        var screen = Do("look");
        Assert.Contains("input txtPlayerName: Bob", screen);
        Assert.Contains("slider sldDrawDistance: 800", screen);
        Assert.Contains("toggle voiceChatToggle: on", screen);
        var m = menu.instance;
        Assert.Equal(("btnQuality3", "btnSens1", "btnNoclipOff"), (m.panelSettingsQuality.GetComponent<RadioButtons>().currentValue,
            m.panelSettingsSens.GetComponent<RadioButtons>().currentValue, m.panelSettingsNoclip.GetComponent<RadioButtons>().currentValue));
        // Quality 3, sensitivity 1, noclip off as 0, draw distance 800, voice chat on as 1, and
        // the saved name also becomes PhotonNetwork.playerName.
        Assert.Equal((3, 1, 0, 800, 1, "Bob"), (aa.instance.ppgraphicsQuality, aa.instance.ppsens, aa.instance.ppnoclip, aa.instance.ppdrawdist, aa.instance.ppvoicechat, PhotonNetwork.playerName));
    }

    [Fact]
    public void M7_EveryShopPurchaseAndRestoreEndsUnpaid()
    {
        Start("click btnMenuShop");
        // These product ids line up one by one with the buttons clicked below.
        var skus = new[] { "zcoins1000", "zcoins5000", "adfree", "special1", "special2", "special3", "special4", "special5" };
        foreach (var b in new[] { "Buy1000", "Buy5000", "NoAds", "Special1", "Special2", "Special3", "Special4", "Special5" }) Do("click btnShop" + b);
        Do("click btnRestorePurchases");
        // Each of the eight clicks starts one purchase, in click order, and each fails because
        // billing is not available.
        Assert.Equal(skus.Select(s => "OpenIAB purchase " + s + ": billing not available"), Log.Where(l => l.StartsWith("OpenIAB purchase")));
        Assert.Equal(8, Sounds("purchaseFail"));
        // Restoring also fails and is logged, and no coins are credited.
        Assert.Contains("menu.OnRestoreCompleteFail...could not restore purchases", Log);
        Assert.Equal(0, aa.instance.ppzcoins);
    }

    [Fact]
    public void M7_SpecialsThatFillTheBackpackAskFirst()
    {
        // Backpack slots 0 and 15 are filled, so the dialog counts 2 items.
        PlayerPrefs.SetString("ppinvs0", "hand-pipe:ab12");
        PlayerPrefs.SetString("ppinvs15", "food-apple:cd34");
        Start("click btnMenuShop", "click btnShopSpecial3");
        Assert.Equal("You already have 2 item(s) in your backpack. Is OK to fill your backpack with 16 random items?", Text("txtDialog"));
        // Saying no plays the failure sound and never starts a purchase.
        Do("click btnDialogNo");
        Assert.Equal((false, 1), (Shown("panelDialog"), Sounds("purchaseFail")));
        Assert.DoesNotContain(Log, l => l.StartsWith("OpenIAB"));
        Do("click btnShopSpecial5");
        Do("click btnDialogYes");
        // Saying yes to special5's dialog lets that purchase start.
        Assert.Contains("OpenIAB purchase special5: billing not available", Log);
    }

    [Fact]
    public void M7_APaidPurchaseDeliversOnceAndMarksTheItemBought()
    {
        Start("click btnMenuShop");
        var shop = GameObject.Find("menu");
        // The success callbacks are sent straight to the menu object, as a completed payment would
        // send them.
        shop.SendMessage("successPurchase_1000zcoins", "paid");
        shop.SendMessage("successPurchase_special3", "paid");
        // A second special3 success adds nothing: the totals below match one delivery of each
        // product.
        shop.SendMessage("successPurchase_special3", "paid");
        Assert.Equal((4000, 1000, 1), (aa.instance.ppzcoins, aa.instance.ppammo, aa.instance.ppnoads));
        Assert.Equal(7, aa.instance.ppinvs.Count(i => i.StartsWith("hand-gun")));
        Assert.Equal("You have 4000 z coins", Text("txtZcoinBalance"));
        // A bought product gets a visible "bought" child.
        Assert.True(Shown("btnShopBuy1000/bought"));
        Do("click btnShopBuy1000");
        // Clicking an item marked bought starts no new purchase.
        Assert.DoesNotContain(Log, l => l.StartsWith("OpenIAB"));
    }

    [Fact]
    public void M8_CouponsAreCheckedByTheCouponServer()
    {
        // The server runs with its default data, in which island500 is a valid coupon.
        using (var web = WebServer.Start())
        {
            Start("click btnMenuShop", "click btnMenuShopCoupon", "type txtCouponCode island500", "click btnRedeemCoupon");
            Assert.Equal(("You got 500 Z coins, 100 ammo and 100 fuel", true), (Text("txtCouponMessage"), Shown("chkCouponVerified")));
            Assert.Equal((500, 100, 100), (PlayerPrefs.GetInt("ppzcoins"), PlayerPrefs.GetInt("ppammo"), PlayerPrefs.GetInt("ppfuel")));
            Assert.Equal("You have 500 z coins", Text("txtZcoinBalance"));
            // Redeeming the same code twice is refused, and the verified tick is hidden again.
            Do("click btnRedeemCoupon");
            Assert.Equal(("Redeemed already!", false), (Text("txtCouponMessage"), Shown("chkCouponVerified")));
            Do("type txtCouponCode nothing");
            Do("click btnRedeemCoupon");
            Assert.Equal("Coupon code not valid :(", Text("txtCouponMessage"));
        }
        // The using block has disposed the server, so the request fails and a general error
        // message is shown.
        Do("click btnRedeemCoupon");
        Assert.Equal("Sorry, not able to redeem coupon now.", Text("txtCouponMessage"));
    }

    [Fact]
    public void M8_EachCouponTypeHasItsReward()
    {
        // Coupon types 2 to 5 are served under the codes T2 to T5.
        using var web = Serve("{\"coupons\":{\"T2\":{\"type\":2},\"T3\":{\"type\":3},\"T4\":{\"type\":4},\"T5\":{\"type\":5}}}");
        Start("click btnMenuShop", "click btnMenuShopCoupon");
        foreach (var (code, message) in new[] { ("T2", "You got 1000 Z coins, 500 ammo and 500 fuel"), ("T3", "You got 5000 Z coins, 2000 ammo and 2000 fuel"),
            ("T4", "You got 10000 Z coins, 5000 ammo and 5000 fuel"), ("T5", "Ads removed.") })
        {
            Do("type txtCouponCode " + code);
            Do("click btnRedeemCoupon");
            Assert.Equal(message, Text("txtCouponMessage"));
        }
        // The sums are 1000 + 5000 + 10000 = 16000 coins and 500 + 2000 + 5000 = 7500 each of ammo
        // and fuel. T5 sets ppnoads to 1.
        Assert.Equal((16000, 7500, 7500, 1), (aa.instance.ppzcoins, aa.instance.ppammo, aa.instance.ppfuel, PlayerPrefs.GetInt("ppnoads")));
    }

    [Fact]
    public void M9_LeaderboardsShowOwnKillsAndTheTopLists()
    {
        // Saved kill counts show in the player's own fields.
        PlayerPrefs.SetInt("ppzkills", 12);
        PlayerPrefs.SetInt("pppkills", 3);
        Start("click btnMenuLeaders");
        // No server is running yet, so both lists keep their loading rotators.
        Assert.Equal((true, true), (Shown("zkillsRotater"), Shown("pkillsRotater")));
        Assert.Contains("input txtzkills: 12", Do("look panelLeaders"));
        // The server is started only now. Leaving and reopening the panel makes it fetch again.
        using var web = WebServer.Start();
        Do("click btnMenuFrontPage");
        Do("click btnMenuLeaders");
        Assert.Equal((false, false), (Shown("zkillsRotater"), Shown("pkillsRotater")));
        Assert.Equal(new[] { "text txtPlayerName: Hunter", "text txtPlayerScore: 1520", "text txtPlayerName: Survivor", "text txtPlayerScore: 980",
            "text txtPlayerName: Castaway", "text txtPlayerScore: 415" }, Do("look zkillsList").Where(l => l.StartsWith("text")));
        // The second top list also arrives, with three rows.
        Assert.Equal(3, Program.Find("pkillsList").transform.childCount);
        Assert.Contains("input txtpkills: 3", Do("look panelLeaders"));
    }

    [Fact]
    public void M10_ARewardVideoPaysTwentyCoinsOnlyWhenWatched()
    {
        // A watched video pays 20 coins, and the balance text follows it.
        Start("click btnMenuReward", "click btnWatchReward");
        Assert.Equal(("20 Z coins earned", "You have 20 z coins", 20), (Text("txtEarnedZcoins"), Text("txtZcoinBalance"), PlayerPrefs.GetInt("ppzcoins")));
        Assert.Equal((1, true), (Sounds("purchaseSuccess"), Shown("panelEarnedZcoins")));
        GameObject.Find("menu").SendMessage("OnFailedRewardVideo"); // the ad network's failure pays nothing
        // Only the failure sound is added, and the balance stays at 20.
        Assert.Equal((1, 20), (Sounds("purchaseFail"), PlayerPrefs.GetInt("ppzcoins")));
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void M11_EscapeSavesAndQuitsThroughTheFinalAdUnlessAdFree(int noads)
    {
        // The cases are 0, where an ad is shown before quitting, and 1, ad-free.
        PlayerPrefs.SetInt("ppnoads", noads);
        Start();
        // The coins are set in memory only, so reading 33 after the reset proves the escape path
        // saved them.
        aa.instance.ppzcoins = 33;
        // An ad-free player quits on the key press itself. Otherwise quitting waits until the 0.3
        // s pass.
        Do("key Escape down");
        Assert.Equal(noads == 1, Application.isQuitting);
        Do("wait 0.3");
        Assert.True(Application.isQuitting);
        Engine.Reset();
        Assert.Equal(33, PlayerPrefs.GetInt("ppzcoins"));
    }
}
