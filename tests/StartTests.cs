// The solo start of the game level: the start itself through the example's scenes, then the rules it rests on
// (saved progress restored or a fresh start, the settings applied).
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test either plays the real menu flow or starts the level directly from set prefs, then
/// checks what the level set up in its first frames.
/// </summary>
public class StartTests : World
{
    /// <summary>A solo game started as btnSolo starts it (menu.startGameSolo's settings, then the level), without the
    /// menu; one frame run.</summary>
    static GameObject StartSolo()
    {
        // StartSolo fills the same photonVars fields the menu sets, loads main and runs one frame,
        // so the first frame's setup has already run.
        Scenes.Register();
        photonVars.instance.gameMode = "SinglePlayer";
        photonVars.instance.photonIntent = "solo";
        photonVars.instance.photonRoomName = "Solo Explore";
        Engine.LoadScene("main");
        Engine.Step();
        // The local player is found by its name, playerID1.
        return GameObject.Find("playerID1");
    }

    [Fact]
    public void G1_SoloStartFromTheMenuReachesPlayingWithThePlayerSpawnedAndTheHudShown()
    {
        Boot();
        Do("wait 0.1");
        Do("click btnMenuSolo");
        Do("click btnSolo");
        Do("wait 0.05");
        var player = GameObject.Find("playerID1");
        Assert.Equal("playing", GameManager.instance.state);
        Assert.True(PhotonNetwork.offlineMode && PhotonNetwork.inRoom && PhotonNetwork.isMasterClient);
        Assert.Contains(Do("look"), l => l.StartsWith("text TipText: TIP: "));
        Assert.DoesNotContain("button BtnMenu", Do("look"));

        // the player, at a spawn point, with the cameras on it and three starting items around it
        Assert.Equal("Player", player.tag);
        Assert.Same(player.GetComponent<LocalPlayerMove>(), LocalPlayerMove.Instance);
        // Flat ignores height, so spawn markers and items are compared on the ground plane only.
        Assert.Contains(GameObject.FindGameObjectsWithTag("spawnPlayer"), m => Flat(m.transform.position - player.transform.position) < 4f);
        // The main camera's grandparent is the player, so the cameras follow it.
        Assert.Same(player.transform, Camera.main.transform.parent.parent);
        var items = InvManager.instance.GetComponentsInChildren<ItemProps>();
        var near = items.Where(i => Flat(i.transform.position - player.transform.position) < 1.5f).ToList();
        // Exactly three items lie within 1.5 units, each one from the food and drink list.
        Assert.Equal(3, near.Count);
        Assert.All(near, i => Assert.Contains(i.name.Split(':')[0], new[] { "food-chips", "food-soup", "food-orange", "drnk-water" }));
        // the master's world items, each at an item marker
        var markers = GameObject.FindGameObjectsWithTag("spawnInventory");
        Assert.True(items.Length > 150);
        // Except removes the three starting items; every other item must lie within 1 unit of a
        // spawnInventory marker.
        Assert.All(items.Except(near), i => Assert.Contains(markers, m => Flat(m.transform.position - i.transform.position) < 1f));
        Assert.Equal(12f, DayNightMan.instance.tod, 1);

        // after the intro: the HUD's controls and bars; the player walks on the ground
        Do("wait 2.5");
        var look = Do("look");
        foreach (var shown in new[] { "button BtnMenu", "button BtnInventory", "button BtnJump", "button BtnCam", "button BtnFire_punch",
                     "button BtnVehicle (off)", "toggle ToggleRun: off", "slider HealthBar: 1", "slider EnergyBar: 50" })
            Assert.Contains(shown, look);
        // Food reads a little under 100 after the intro's drain.
        Assert.Contains(look, l => l.StartsWith("slider FoodBar: 99.9"));
        Assert.DoesNotContain(look, l => l.StartsWith("text TipText"));
        Assert.Equal("walking", LocalPlayerMove.Instance.playerState);
        Assert.True(player.GetComponent<CharacterController>().isGrounded);
        // The player stands on the ground with its centre at height 1.
        Assert.Equal(1f, player.transform.position.y, 2);
    }

    static float Flat(Vector3 v) => new Vector2(v.x, v.z).magnitude;

    /// <summary>Health, food and energy, rounded (the first frame's survival loop has already run).</summary>
    static (float, float, float) Survival() =>
        (Mathf.Round(PlayerManager.instance.health), Mathf.Round(PlayerManager.instance.food), Mathf.Round(PlayerManager.instance.energy));

    [Fact]
    public void SavedProgressIsRestoredButASoloGameStartsAtASpawnPoint()
    {
        // The saved position (300, 5, 300) is far from the spawn points, so the check below shows
        // a solo start ignores it.
        Prefs(("ppgopos", 1), ("ppgophealth", 400), ("ppgofood", 30f), ("ppgoenergy", 20f), ("ppgopx", 300f), ("ppgopy", 5f), ("ppgopz", 300f),
              ("ppinvs0", "food-soup:a1b2"), ("ppinvHead", "head-armyhelmet:c3d4"), ("ppinvHand", "hand-pipe:e5f6"));
        var player = StartSolo();
        Assert.Equal((400f, 30f, 20f), Survival());
        // Saved health of 400 out of 1000 fills 0.4 of the bar.
        Assert.Equal(0.4f, PlayerManager.instance.hudHealthBar.value, 2);
        Assert.True(Flat(player.transform.position) < 20f);
        var inv = InvManager.instance;
        // The three backpacks hold 16, 8 and 8 slots.
        Assert.Equal(new[] { 16, 8, 8 }, inv.bpack.Select(b => b.Length));
        Assert.Equal("food-soup:a1b2", inv.bpack[0][0].itemName);
        Assert.Equal("head-armyhelmet:c3d4", inv.bbody[0].itemName);
        Assert.True(player.transform.Find("model/head-armyhelmet").GetComponent<Renderer>().enabled);
        // Only the worn hat's renderer is enabled; the other head model stays hidden.
        Assert.False(player.transform.Find("model/head-booniehat").GetComponent<Renderer>().enabled);
        Assert.Equal("hand-pipe:e5f6", inv.currentHandItem.name);
        // The restored hand item is parented under the networked model's weapon bone.
        Assert.Same(player.GetComponent<NetworkPlayerMove>().weaponBone.transform, inv.currentHandItem.transform.parent);
        // A pipe in the hand sets the melee attack type and, after the intro, the melee fire
        // button.
        Assert.Equal("melee", LocalPlayerMove.Instance.attackType);
        Do("wait 2.5");
        Assert.Contains("button BtnFire_melee", Do("look"));
    }

    [Theory]
    [InlineData(0, 400, 30f, 20f, 1000f, 100f, 50f)]   // no saved game: a fresh start
    [InlineData(1, 0, 0f, 0f, 1000f, 100f, 50f)]       // saved, but nothing left: fresh values
    [InlineData(1, 5000, 80f, 45f, 1000f, 80f, 45f)]   // health above 1000 is cut
    public void HealthFoodAndEnergyAtTheStart(int saved, int health, float food, float energy, float startHealth, float startFood, float startEnergy)
    {
        Prefs(("ppgopos", saved), ("ppgophealth", health), ("ppgofood", food), ("ppgoenergy", energy));
        StartSolo();
        // ppgopos 0 ignores the saved numbers; saved zeros give fresh values; 5000 health is cut
        // to 1000 while food 80 and energy 45 are kept.
        Assert.Equal((startHealth, startFood, startEnergy), Survival());
    }

    [Theory]
    [InlineData(1, 1, 0, 300, QualityLevel.Fastest, 0f, 50f, 50f)]
    [InlineData(3, 3, 1, 800, QualityLevel.Simple, 0.7f, 170f, 150f)]
    public void TheSettingsAreAppliedAtTheStart(int quality, int sens, int noclip, int drawdist, QualityLevel level, float density, float turn, float look)
    {
        Prefs(("ppgraphicsQuality", quality), ("ppsens", sens), ("ppnoclip", noclip), ("ppdrawdist", drawdist));
        var player = StartSolo();
        // The rows map quality 1 and sens 1 to Fastest, density 0 and 50/50, and quality 3 and
        // sens 3 to Simple, 0.7 and 170/150.
        Assert.Equal(level, QualitySettings.currentLevel);
        Assert.Equal(density, Terrain.activeTerrain.detailObjectDensity);
        // Only quality 3 turns on the high-quality water; every other level uses the low-quality
        // one.
        Assert.Equal(quality == 3, GameManager.instance.waterHQ.activeSelf);
        Assert.Equal(quality != 3, GameManager.instance.waterLQ.activeSelf);
        var move = player.GetComponent<LocalPlayerMove>();
        Assert.Equal((turn, look), (move.turnSpeed, move.lookSpeed));
        var cam = GameManager.instance.cameraThirdPerson;
        Assert.Equal(drawdist, cam.GetComponent<Camera>().farClipPlane);
        var clip = cam.GetComponent<ProtectCameraFromWallClip>();
        Assert.Equal(noclip == 1, clip.enabled);
        // The pivot is checked only when noclip is on, because that is when the wall-clip
        // component is enabled.
        if (noclip == 1) Assert.Same(player.transform.Find("CamFocus"), clip.pivot);
    }
}
