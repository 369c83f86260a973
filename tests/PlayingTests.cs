// Moving, survival, pause, exit and return, the HUD: each job through the example's scenes (a solo game
// started from the menu, commands typed), then the rules they rest on.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Most tests start a game from the menu and drive it with the same text commands a player session
/// would use (click, wait, axis, key, tap, look). They then read the results from the game's
/// singletons.
/// </summary>
public class PlayingTests : World
{
    /// <summary>
    /// These expression-bodied shortcuts are evaluated on every access, so after a return to the
    /// menu and a new start they give the new level's instances.
    /// </summary>
    static PlayerManager Pm => PlayerManager.instance;
    static LocalPlayerMove Move => LocalPlayerMove.Instance;
    static Transform Player => LocalPlayerMove.Instance.transform;
    static hud Hud => hud.instance;

    /// <summary>A solo game started from the menu as a player starts it, the level loaded. The world's items are put
    /// away but those within `keep` of the player: their ~190 bodies slow every physics step, and their piles block walks.</summary>
    static void Start(float keep = 0f)
    {
        Boot();
        Do("wait 0.1");
        Do("click btnMenuSolo");
        Do("click btnSolo");
        Do("wait 0.05");
        // Items are cleared after the level has loaded, because the world's items exist only then.
        ClearItems(keep);
    }

    static void ClearItems(float keep = 0f)
    {
        // Distance to keep is measured in full 3D from the player, height included.
        var player = GameManager.instance.player.transform;
        foreach (var item in InvManager.instance.GetComponentsInChildren<ItemProps>())
            if ((item.transform.position - player.position).magnitude > keep) Object.Destroy(item.gameObject);
    }

    /// <summary>As Start, and past the intro.</summary>
    static void Play(float keep = 0f)
    {
        Start(keep);
        // 2.2 s is enough to pass the 2 s intro, after which the player must be walking.
        Do("wait 2.2");
        Assert.Equal("walking", Move.playerState);
    }

    /// <summary>How far the player goes along its own forward and right axes while the commands run.</summary>
    static (float forward, float right) Moved(params string[] commands)
    {
        var from = Player.position;
        // The axes are captured before the commands run, so a turn during them does not change the
        // frame of the result.
        var (forward, right) = (Player.forward, Player.right);
        foreach (var c in commands) Do(c);
        var d = Player.position - from;
        // Projecting the displacement onto the starting axes splits it into forward and sideways
        // parts. For example, walking for 0.5 s at 4 a second gives about (2, 0).
        return (Vector3.Dot(d, forward), Vector3.Dot(d, right));
    }

    /// <summary>
    /// A name that Program.Find does not resolve fails the type pattern, so it counts as not shown.
    /// </summary>
    static bool Shown(string name) => Program.Find(name) is GameObject go && go.activeInHierarchy;
    static Color Fill(Slider bar) => bar.fillRect.GetComponent<Image>().color;

    [Fact]
    public void G3_WalkRunBackStrafeTurnLookJumpAndSwitchCamera()
    {
        Play();
        // 0.5 s at 4 a second is 2.0; the band allows for the frames at the start and the end.
        var (f, r) = Moved("axis Vertical 1", "wait 0.5", "axis Vertical 0");
        Assert.InRange(f, 1.85f, 2.1f);                // walking: 4 a second
        Assert.InRange(r, -0.1f, 0.1f);
        // The run toggle stays on for the backing-up and strafing moves below, which still cover
        // about 1 unit in 0.5 s each.
        Do("click ToggleRun");
        (f, _) = Moved("axis Vertical 1", "wait 0.5", "axis Vertical 0");
        Assert.InRange(f, 2.8f, 3.1f);                 // running: 6
        (f, _) = Moved("axis Vertical -1", "wait 0.5", "axis Vertical 0");
        Assert.InRange(f, -1.1f, -0.9f);               // backing up: 2
        (f, r) = Moved("axis Horizontal 1", "wait 0.5", "axis Horizontal 0");
        Assert.InRange(r, 0.9f, 1.1f);                 // strafing: 2
        Assert.InRange(f, -0.1f, 0.1f);

        var yaw = Player.eulerAngles.y;
        Do("axis TurnLeftRight 1"); Do("wait 0.5"); Do("axis TurnLeftRight 0");
        // 90 degrees a second for 0.5 s is 45 degrees.
        Assert.InRange(Mathf.DeltaAngle(yaw, Player.eulerAngles.y), 43f, 47f);   // 90 degrees a second (sensitivity 2)
        Do("axis LookUpDown 1"); Do("wait 1"); Do("axis LookUpDown 0");
        Assert.Equal(-70f, Move.xRotation);            // looks up as far as the spine turns
        // localEulerAngles reports a -70 tilt as 290, hence the subtraction of 360.
        Assert.Equal(-70f, GameManager.instance.playerCameraThirdPerson.transform.localEulerAngles.x - 360f, 1);

        Do("click BtnJump");
        Do("wait 0.25");
        Assert.True(Player.position.y > 1.8f);
        Do("wait 0.5");
        Assert.Equal(1f, Player.position.y, 1);        // landed; a second jump waits for the delay
        Do("click BtnJump");
        Do("wait 0.1");
        // This second jump comes 0.75 s after the first, and the player stays on the ground.
        Assert.Equal(1f, Player.position.y, 1);

        // Each pass checks the camera's name before clicking, so three clicks show the cycle third
        // person, first person, third person.
        foreach (var view in new[] { "CameraThirdPerson", "CameraFirstPerson", "CameraThirdPerson" })
        {
            Assert.Equal(view, Camera.main.name);
            Do("click BtnCam");
        }
    }

    [Fact]
    public void EachMoveCostsItsEnergyAndLowEnergyStopsRunningAndJumping()
    {
        Play();
        foreach (var (commands, perSecond) in new[] {
                     ("", 0.03f),                                      // standing: the base drain
                     ("axis Vertical 1", 0.11f),                       // walking: 0.08 more
                     ("axis Vertical -1", 0.13f),                      // backing up: 0.1
                     ("axis Horizontal -1", 0.13f),                    // strafing: 0.1
                     ("click ToggleRun|axis Vertical 1", 0.63f) })     // running: 0.6
        {
            (Pm.food, Pm.energy, Pm.health) = (0f, 40f, 1000f);   // nothing refills the energy
            // '|' joins several commands in one case; RemoveEmptyEntries turns "" into no
            // commands, so the standing case runs only the wait.
            foreach (var c in commands.Split('|', System.StringSplitOptions.RemoveEmptyEntries)) Do(c);
            Do("wait 1");
            // Both axes are zeroed after every case, so the next case starts from standing. The
            // last case leaves the run toggle on, which the look below relies on.
            Do("axis Vertical 0"); Do("axis Horizontal 0");
            Assert.InRange(40f - Pm.energy, perSecond - 0.02f, perSecond + 0.02f);
        }
        (Pm.food, Pm.energy) = (50f, 20f);
        Do("click BtnJump");                           // a jump: 0.5
        // 20 minus the 0.5 a jump costs gives 19.5.
        Assert.Equal(19.5f, Pm.energy, 1);
        Do("wait 1");

        // too little energy to run: walking instead, the toggle off, "not enough energy" flashing for a while
        Assert.Contains("toggle ToggleRun: on", Do("look"));
        (Pm.food, Pm.energy) = (0f, 1.5f);
        var (f, _) = Moved("axis Vertical 1", "wait 0.5", "axis Vertical 0");
        // This is the walking band from the first test, 4 a second × 0.5 s, not running's 3.
        Assert.InRange(f, 1.8f, 2.1f);
        Assert.Contains("toggle ToggleRun: off", Do("look"));
        Assert.Contains("text NotEnoughEnergy: NOT ENOUGH ENERGY", Do("look"));
        // The message is off at 0.6 s and on again by 0.9 s.
        Do("wait 0.6");
        Assert.DoesNotContain("text NotEnoughEnergy: NOT ENOUGH ENERGY", Do("look"));
        Do("wait 0.3");
        Assert.Contains("text NotEnoughEnergy: NOT ENOUGH ENERGY", Do("look"));
        Pm.energy = 40f;                               // recovering while it shows: no jump
        Do("click BtnJump");
        Do("wait 0.2");
        Assert.Equal(1f, Player.position.y, 1);
        // After 2.5 s more, the same jump leaves the ground.
        Do("wait 2.5");
        Do("click BtnJump");
        Do("wait 0.2");
        Assert.True(Player.position.y > 1.5f);
    }

    [Fact]
    public void OnAPhoneTheLeftPadWalksAndTheRightPadTurns()
    {
        Play();
        // The platform is switched after Play, so the touch pads are read from here on.
        aa.instance.platform = "android";
        Touch Finger(int id, float x, float y, TouchPhase phase) => new Touch { fingerId = id, position = new Vector2(x, y), phase = phase };
        // Finger 1 at x 200 and finger 2 at x 1000 both begin, and one frame registers them before
        // they move.
        Input.SetTouches(Finger(1, 200, 200, TouchPhase.Began), Finger(2, 1000, 200, TouchPhase.Began));
        Engine.Step();
        var yaw = Player.eulerAngles.y;
        // Finger 1 moves 200 pixels up and finger 2 moves 200 pixels right; both are held for the
        // second that Moved waits.
        Input.SetTouches(Finger(1, 200, 400, TouchPhase.Moved), Finger(2, 1200, 200, TouchPhase.Moved));
        var (f, _) = Moved("wait 1");
        // Calling SetTouches with no touches lifts both fingers.
        Input.SetTouches();
        Assert.True(f > 1f, "walked " + f);
        Assert.True(Mathf.DeltaAngle(yaw, Player.eulerAngles.y) > 10f);
    }

    [Fact]
    public void G4_FoodRefillsEnergyAndHealthTheBarsChangeColourWaterDrainsAndHungerKills()
    {
        Play();
        (Pm.health, Pm.food, Pm.energy) = (500f, 60f, 20f);
        Do("wait 1");
        Assert.Equal(20.47f, Pm.energy, 1);            // +0.5 from food, -0.03 drain
        Assert.Equal(501f, Pm.health, 0);              // +1 from food
        // Food falls by 0.175 over the second.
        Assert.Equal(60f - 0.125f - 0.05f, Pm.food, 2);
        var bars = (health: Pm.hudHealthBar, food: Hud.foodSlider, energy: Hud.energySlider);
        // The middle values give orange on all three bars; the loop then checks red at 300/20/5
        // and green at 800/90/45.
        Assert.Equal((Hud.orangeColour, Hud.orangeColour, Hud.orangeColour), (Fill(bars.health), Fill(bars.food), Fill(bars.energy)));
        foreach (var (health, food, energy, colour) in new[] { (300f, 20f, 5f, Hud.redColour), (800f, 90f, 45f, Hud.greenColour) })
        {
            (Pm.health, Pm.food, Pm.energy) = (health, food, energy);
            Do("wait 0.02");
            Assert.Equal((colour, colour, colour), (Fill(bars.health), Fill(bars.food), Fill(bars.energy)));
        }

        // under the lake's water: the view tinted, energy drains by 1.5 more a second
        var lake = GameManager.instance.waterLQ.transform.position;
        // The player is put at the lake's x and z, at height 1.
        Player.position = new Vector3(lake.x, 1f, lake.z);
        Pm.energy = 40f;
        Do("wait 1");
        Assert.True(Shown("UnderWater"));
        // 40 - 1.53 + 0.5 is 38.97: the 1.5 water drain plus the 0.03 base drain, less the food's
        // 0.5 refill.
        Assert.Equal(40f - 1.53f + 0.5f, Pm.energy, 1);
        Player.position = new Vector3(0f, 1f, 0f);
        Do("wait 0.05");
        Assert.False(Shown("UnderWater"));

        // no food: 5 health a second lost, then a hunger death, its screen, and the menu again
        (Pm.health, Pm.food) = (4f, 0f);
        Do("wait 0.5");
        // Half a second at 5 a second takes 4 down to 1.5.
        Assert.Equal(1.5f, Pm.health, 1);
        Assert.Contains("text StarvingText: YOU ARE STARVING", Do("look"));
        Do("wait 0.5");
        Assert.Equal("dead", GameManager.instance.state);
        Assert.True(Shown("DeadScreen"));
        Do("wait 7");
        Assert.Contains("text DieMessage: KILLED BY HUNGER", Do("look"));
        // After a death ppgopos is 0, which the StartTests theory shows leads to fresh values on
        // the next start.
        Assert.Equal(0, PlayerPrefs.GetInt("ppgopos"));
        Do("wait 3.5");
        // About 11 s after the death, the menu is back.
        Assert.Contains("button btnMenuSolo", Do("look"));
    }

    [Fact]
    public void G19_PauseByButtonOrEscapeThenMainMenuSavesAndTheNextStartRestores()
    {
        // keep: 2 leaves the items next to the player, so First finds one within reach of a tap.
        Play(keep: 2f);
        var item = InvManager.instance.GetComponentsInChildren<ItemProps>().First().name;
        Do("tap " + item);
        // Tapping a nearby item puts it in the first slot of the first backpack.
        Assert.Equal(item, InvManager.instance.bpack[0][0].itemName);

        Do("click BtnMenu");
        var look = Do("look");
        Assert.Equal("pause", GameManager.instance.state);
        Assert.Contains("button BtnContinue", look);
        // BtnMenu is hidden while the pause screen shows.
        Assert.DoesNotContain("button BtnMenu", look);
        Do("click BtnContinue");
        Assert.Equal("playing", GameManager.instance.state);
        Assert.Contains("button BtnMenu", Do("look"));
        Do("key Escape down"); Do("wait 0.1"); Do("key Escape up");
        Assert.Contains("Pause: press escape", Log);
        Assert.Contains("button BtnMainMenu", Do("look"));

        (Pm.health, Pm.food, Pm.energy) = (640f, 70f, 30f);
        var at = Player.position;
        Assert.Empty(Do("click BtnMainMenu"));
        Do("wait 0.1");
        Assert.Contains("button btnMenuSolo", Do("look"));
        // Health is saved as an int and food and energy as floats; ppgopos 1 marks that a game was
        // saved.
        Assert.Equal((1, 640), (PlayerPrefs.GetInt("ppgopos"), PlayerPrefs.GetInt("ppgophealth")));
        Assert.Equal(70f, PlayerPrefs.GetFloat("ppgofood"), 0);
        Assert.Equal(30f, PlayerPrefs.GetFloat("ppgoenergy"), 0);
        Assert.Equal(at, new Vector3(PlayerPrefs.GetFloat("ppgopx"), PlayerPrefs.GetFloat("ppgopy"), PlayerPrefs.GetFloat("ppgopz")));
        // ppinvs0 holds the name of the item in the first backpack slot.
        Assert.Equal(item, PlayerPrefs.GetString("ppinvs0"));

        // The second start reads the prefs saved above, and survival values and inventory come
        // back.
        Do("click btnMenuSolo");
        Do("click btnSolo");
        Do("wait 0.05");
        Assert.Equal(640f, Pm.health, 0);
        Assert.Equal(70f, Pm.food, 0);
        Assert.Equal(30f, Pm.energy, 0);
        Assert.Equal(item, InvManager.instance.bpack[0][0].itemName);
    }

    [Fact]
    public void G19_ExitSavesAndQuitsThroughTheAd()
    {
        Play();
        (Pm.food, Pm.energy) = (55f, 25f);
        Do("click BtnMenu");
        Do("click BtnExit");
        Assert.True(Application.isQuitting);
        Assert.Equal("exit", GameManager.instance.state);
        // Reading the file checks that the prefs reached disk, not only memory.
        Assert.Contains("ppgoenergy", File.ReadAllText(PlayerPrefs.FilePath));   // saved to disk
        Assert.Equal(25f, PlayerPrefs.GetFloat("ppgoenergy"), 1);
        Assert.Equal(55f, PlayerPrefs.GetFloat("ppgofood"), 1);
    }

    [Fact]
    public void G22_IntroRunWalkImageFireButtonsByHeldItemReadoutsAndAlerts()
    {
        Start();
        Do("wait 1");                                  // the intro: the loading screen and its tip fade out in 2 s
        // Halfway through a 2 s fade the alpha should be near 0.5.
        Assert.InRange(Program.Find("TipText").GetComponent<Text>().color.a, 0.3f, 0.7f);
        Assert.DoesNotContain("button BtnMenu", Do("look"));
        Do("wait 1.05");
        Assert.False(Shown("LoadingScreen"));
        Assert.Contains("button BtnMenu", Do("look"));
        Assert.Contains(Do("look"), l => l.StartsWith("label ----CONTROLS---- / W, S, A, D"));   // the hint in a corner

        Assert.True(Shown("WalkImage"));
        Do("click ToggleRun");
        Assert.False(Shown("WalkImage"));
        Assert.True(Shown("RunImage"));
        Do("click ToggleRun");
        Assert.True(Shown("WalkImage"));

        // the fire button and readouts follow the held item
        aa.instance.ppammo = 12;
        // Each row names a held group and the fire buttons and readouts the look must list for it,
        // in look order; "" is an empty hand.
        foreach (var (group, shown) in new[] { ("", "BtnFire_punch"), ("hand-gunm24", "BtnScope BtnFire_gun AmmoText: 12"),
                     ("hand-gunak47", "BtnFire_gun AmmoText: 12"), ("hand-pipe", "BtnFire_melee"), ("reso-campfire", "BtnFire_placeItem") })
        {
            Move.setHoldItem(group == "" ? "" : group + ":a1b2", group, "");
            // Split(' ', 2)[1] drops the leading kind word such as "button" or "text", leaving the
            // name and any value.
            var look = Do("look").Select(l => l.Split(' ', 2)[1]).Where(l => l.StartsWith("BtnFire_") || l == "BtnScope" || l.StartsWith("AmmoText"));
            Assert.Equal(shown, string.Join(" ", look));
        }

        // gas shows only while driving, with the headlights button
        aa.instance.ppfuel = 40;
        GameManager.instance.currentDriveState = "driving";
        // showgas is called directly after each change of drive state, so the HUD is checked
        // without a frame.
        Hud.showgas();
        Assert.Contains("text GasText: 40", Do("look"));
        Assert.Contains("button BtnHeadLights", Do("look"));
        GameManager.instance.currentDriveState = "";
        Hud.showgas();
        Assert.False(Shown("GasText"));

        // another player reports our kill: a red alert that fades out over 8 s (a quarter gone after 2)
        Pm.photonView.RPC("rpc_allocateKills", PhotonTargets.All, PhotonNetwork.player.ID, "Bob");
        Assert.Contains("text AlertMessage: You killed Bob", Do("look"));
        var alert = Program.Find("AlertMessage").GetComponent<Renderer>().material;
        Assert.Equal((1f, 0f, 0f), (alert.color.r, alert.color.g, alert.color.b));
        Do("wait 2");
        // Over 8 s a quarter of the alpha fades every 2 s, which leaves about 0.75 after 2 s.
        Assert.InRange(alert.color.a, 0.65f, 0.85f);
        Assert.Equal(1, aa.instance.pppkills);
    }

    [Fact]
    public void MultiplayerOnOwnGameShowsTheMasterIconAndSavedPositionIsUsed()
    {
        Boot();
        // The saved position is set on aa before the menu, so the multiplayer start can read it.
        aa.instance.ppgopos = 1;
        (aa.instance.ppgopx, aa.instance.ppgopy, aa.instance.ppgopz) = (20f, 1f, 20f);
        Do("wait 0.1");
        Do("click btnMenuMulti");
        Do("click btnCreateGame");
        Do("wait 0.5");
        Assert.True(PhotonNetwork.isMasterClient && !PhotonNetwork.offlineMode);
        ClearItems();
        Do("wait 2.2");
        Assert.True(Shown("MasterIcon"));
        Assert.False(Shown("MultiPlayerIcon"));
        // Unlike a solo start, which uses a spawn point, the player stands at the saved (20, 1,
        // 20).
        Assert.True((Player.position - new Vector3(20f, 1f, 20f)).magnitude < 0.05f);   // a multiplayer game starts where it was left
    }

    [Fact]
    public void JoiningAnothersGameShowsTheMultiplayerIconAndWarnsWhenTheMasterGoesQuiet()
    {
        Scenes.Room("Zombie Island", 3, "16", "0", "", "0", "US");
        Boot();
        Do("wait 0.1");
        Do("click btnMenuMulti");
        Do("click btnActiveGame(Clone)");
        Do("wait 0.5");
        Assert.True(PhotonNetwork.inRoom && !PhotonNetwork.isMasterClient);   // (the HUD waits for the master's items)
        // Engine.Call invokes the RPC method directly, as if the master's message had arrived.
        Engine.Call(MasterManager.instance, "rpc_sayHelloFromMaster", PhotonNetwork.player.ID);   // the master's hello
        Do("wait 0.05");
        Assert.True(MasterManager.instance.hudimageMultiPlayer.activeSelf);
        Assert.False(MasterManager.instance.hudimageNotResponding.activeSelf);
        // After 7.1 s with no ping, the not-responding image shows and the warning is logged.
        Do("wait 7.1");
        Assert.True(MasterManager.instance.hudimageNotResponding.activeSelf);
        Assert.Contains("WARNING: PlayerID" + PhotonNetwork.player.ID + " got no ping from master!!!", Log);
        Engine.Call(MasterManager.instance, "rpc_sendping", 1);
        // One ping from the master hides the warning at once.
        Assert.False(MasterManager.instance.hudimageNotResponding.activeSelf);
    }
}
