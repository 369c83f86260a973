// Combat: punch, melee, guns, damage and death, through the level as the example builds it. The other player is
// the host of a room this client joins: the test plays the host's part (its hello, its inventory and its Player copy,
// instantiated as player 1's), so hits on that copy go out as DamageMan's hits for player 1 ("hit player id 1").
using System.Linq;
using UnityEngine;
using Xunit;

public class CombatTests : World
{
    /// <summary>A solo game from the menu, past its intro: the local player.</summary>
    static GameObject Solo(params (string, object)[] prefs)
    {
        Prefs(prefs);
        Boot();
        Do("wait 0.1");
        Do("click btnMenuSolo");
        Do("click btnSolo");
        Do("wait 2.6");
        return Turned(GameObject.Find("playerID1"));
    }

    /// <summary>A multiplayer game joined from the active games list, its host (player 1) answering: the local player 2.</summary>
    static GameObject Joined(params (string, object)[] prefs)
    {
        Prefs(prefs);
        JoinFromTheList();
        Engine.Call(MasterManager.instance, "rpc_sayHelloFromMaster", 2);
        Engine.Call(InvManager.instance, "rpc_sendFullInventory", 2, "");
        Do("wait 3.2");   // past the intro
        return Turned(GameObject.Find("playerID2"));
    }

    static GameObject Turned(GameObject player)
    {
        player.transform.rotation = Quaternion.identity;   // facing +z
        Do("wait 0.1");
        return player;
    }

    /// <summary>The host's Player, as its instantiation arrives here, standing at pos facing +z like the local player.</summary>
    static GameObject Host(Vector3 pos)
    {
        var host = Engine.Instantiate((GameObject)Resources.Load("Player"), pos, Quaternion.identity, c => c.GetComponent<PhotonView>().viewID = 1001);
        host.name = "playerID1";
        return host;
    }

    static Vector3 Ahead(GameObject me, float distance) => me.transform.position + Vector3.forward * distance;

    /// <summary>The solo level's creatures once the zone's first two zombies have risen (2 s apart, each in about
    /// 2.3 s), the world's items cleared (they play no part here and slow the physics).</summary>
    static Zombie[] Risen()
    {
        ClearWorldItems();
        Do("wait 4");
        return Object.FindObjectsOfType<Zombie>().Where(z => z.agent.enabled).ToArray();
    }

    /// <summary>The player put where a walk would bring him: `distance` from the target, facing it.</summary>
    static void Facing(GameObject me, Transform target, float distance)
    {
        var away = Vector3.Scale(me.transform.position - target.position, new Vector3(1f, 0f, 1f)).normalized;
        me.transform.position = new Vector3(target.position.x, me.transform.position.y, target.position.z) + away * distance;
        me.transform.rotation = Quaternion.LookRotation(-away);
    }

    /// <summary>Then turned until the view (over his shoulder) is on the target, and looking down a little as typed
    /// (about 3 degrees), onto a body standing there.</summary>
    static void Aiming(GameObject me, Transform target)
    {
        LocalPlayerMove.Instance.xRotation = 0f;
        for (int i = 0; i < 3; i++)
        {
            Do("wait 0.05");
            var view = Camera.main.transform;
            var to = target.position - view.position;
            me.transform.Rotate(0f, (Mathf.Atan2(to.x, to.z) - Mathf.Atan2(view.forward.x, view.forward.z)) * Mathf.Rad2Deg, 0f);
        }
        Do("axis LookUpDown -1"); Do("wait 0.03"); Do("axis LookUpDown 0");
    }

    static float Damage(Zombie[] zombies) => zombies.Sum(z => 300f - z.currentHealth);

    static void Click(string name) => Assert.Empty(Do("click " + name));
    int Count(string line) => Log.Count(l => l == line);
    static bool Shown(string name) => Do("look").Any(l => l.Contains(" " + name));

    [Fact]
    public void G7_AFistHitsAnotherPlayerOncePerPunchAndCostsEnergy()
    {
        var me = Joined();
        Host(Ahead(me, 0.9f));   // within a hand's reach, both of its colliders (body and remoteCollider)
        PlayerManager.instance.food = 0;   // no food tops the energy back up
        float energy = PlayerManager.instance.energy;
        Click("BtnFire_punch");
        var move = LocalPlayerMove.Instance;
        Do("wait 0.1");
        Assert.True(move.isPlayingPunchLeft() || move.isPlayingPunchRight());
        var anims = me.GetComponent<PlayerAnimations>();
        Assert.Equal((move.isPlayingPunchLeft(), move.isPlayingPunchRight()), (anims.isAnimPlaying("punchLeft"), anims.isAnimPlaying("punchRight")));
        Do("wait 1.1");
        Assert.InRange(energy - PlayerManager.instance.energy, 0.4f, 0.5f);   // the punch, and a second's drain
        Assert.Equal(1, Count("start>>> hit player id 1 =1"));   // one hit though two colliders are in reach
        Assert.False(move.attacking || move.isPlayingPunchLeft() || move.isPlayingPunchRight());
        Click("BtnFire_punch");
        Do("wait 1.1");
        Assert.Equal(1, Count("hit player id 1 =2"));
        Do("wait 1.1");
        Assert.Single(Log, l => l.StartsWith("hit player id 1"));   // no punch, no more hits
    }

    [Fact]
    public void G7_AFistHitsAZombieThatComesForThePlayerOncePerPunch()
    {
        var me = Solo();
        var risen = Risen();
        var z = risen[0];
        Facing(me, z.transform, 3f);
        z.PView.RPC("ChangeZombieState", PhotonTargets.All, 2, me.GetComponent<PhotonView>().viewID, 0f);   // it notices him
        Do("wait 1.6");   // it turns to him, then comes within reach
        Click("BtnFire_punch");
        Do("wait 1");
        Assert.Equal(150f, Damage(risen));   // once, though the hand stays in contact
        Click("BtnFire_punch");
        Do("wait 1");
        Assert.Equal(300f, Damage(risen));   // (on whichever zombie is in reach: the other one comes too)
    }

    [Fact]
    public void G7_TooLittleEnergyThrowsNoPunchAndFlashesNotEnoughEnergy()
    {
        var me = Joined();
        Host(Ahead(me, 0.9f));
        PlayerManager.instance.food = 0;
        PlayerManager.instance.energy = 1.5f;
        Click("BtnFire_punch");
        Assert.True(Shown("NotEnoughEnergy"));
        Do("wait 1");
        Assert.False(LocalPlayerMove.Instance.attacking);
        Assert.DoesNotContain(Log, l => l.Contains("hit player id"));
        Assert.True(PlayerManager.instance.energy > 1.4f);
    }

    [Fact]
    public void G8_AMeleeToolSwingsAndItsTriggerHitsWhatItTouches()
    {
        var me = Joined(("ppinvHand", "hand-pipe:e5f6"));
        Host(Ahead(me, 0.9f));
        PlayerManager.instance.food = 0;
        float energy = PlayerManager.instance.energy;
        Assert.True(Shown("BtnFire_melee"));
        Click("BtnFire_melee");
        Do("wait 0.5");
        Assert.InRange(energy - PlayerManager.instance.energy, 1.5f, 1.6f);   // 0.8 on the click, 0.7 as the swing starts
        Assert.Equal(1, Count("start>>> hit player id 1 =1"));   // once per 0.7 s while the swing lasts
        Assert.Equal(1, Count("Melee.. damageman, about to do playermanager call..."));
        Do("wait 0.8");
        Assert.False(LocalPlayerMove.Instance.attacking);
        int hits = Log.Count(l => l.Contains("hit player id 1"));
        Do("wait 1");
        Assert.Equal(hits, Log.Count(l => l.Contains("hit player id 1")));   // no swing, no hit
    }

    [Fact]
    public void G9_AGunShootsAlongTheViewCentreWithCooldownRecoilAndSavedAmmo()
    {
        var me = Joined(("ppammo", 3), ("ppinvHand", "hand-gunm24:e5f6"));
        var cam = Camera.main.transform;
        Host(cam.position + cam.forward * 10f - Vector3.up * 0.5f);   // where the view's centre points
        Assert.Equal("text AmmoText: 3", Do("look AmmoText").Single());
        float pitch = LocalPlayerMove.Instance.currentXRotation;
        Click("BtnFire_gun");
        Assert.Contains(Log, l => l.StartsWith("Gun Hit collider="));
        Assert.Equal(1, Count("start>>> hit player id 1 =1"));
        Assert.InRange(pitch - LocalPlayerMove.Instance.currentXRotation, 4f, 8f);   // the m24's recoil of 8, half to all of it
        Assert.Equal(2, PlayerPrefs.GetInt("ppammo"));
        Assert.Equal("text AmmoText: 2", Do("look AmmoText").Single());
        Do("wait 1");
        Click("BtnFire_gun");   // the m24 fires every 1.5 s
        Assert.Equal(2, aa.instance.ppammo);
        Do("wait 0.6");
        Click("BtnFire_gun");
        Assert.Equal(1, aa.instance.ppammo);   // (the recoil has thrown the aim off the host)
    }

    [Fact]
    public void G9_AShotIsHeardWithin75AndKillsTheZombieItHitsForACoin()
    {
        var me = Solo(("ppammo", 5), ("ppinvHand", "hand-gunautosniper:e5f6"));
        var risen = Risen();
        Facing(me, risen[0].transform, 80f);   // out of the zone's hearing: no one comes
        Do("wait 0.05");
        Click("BtnFire_gun");
        Assert.DoesNotContain(risen, z => z.currentState == Zombie.ZombieState.HuntingPlayer);

        Do("wait 1");   // the auto sniper's cooldown, 0.8 s
        Facing(me, risen[0].transform, 10f);
        Aiming(me, risen[0].transform);
        int coins = aa.instance.ppzcoins;
        Click("BtnFire_gun");
        Assert.Contains("Gun Hit collider=Zombie(Clone) tag=zombie", Log.Select(l => l.Split(" hit distance")[0]));
        Assert.Equal((-50f, coins + 1), (risen[0].currentHealth, aa.instance.ppzcoins));   // 350 of its 300
        Assert.Equal(Zombie.ZombieState.HuntingPlayer, risen[1].currentState);   // the other one heard it
        Assert.Equal(me.GetComponent<PhotonView>().viewID, risen[1].TargetPlayerId);
        Do("wait 0.1");
        Assert.Equal(Zombie.ZombieState.Dead, risen[0].currentState);
        // the kill counts among his own on the menu's leaders panel, once he is back there
        Do("click BtnMenu");
        Do("click BtnMainMenu");
        Do("wait 0.5");
        Do("click btnMenuLeaders");
        Assert.Contains("input txtzkills: 1", Do("look panelLeaders"));
    }

    [Fact]
    public void G9_AShotKillsAnAnimal()
    {
        var me = Solo(("ppammo", 5), ("ppinvHand", "hand-gunautosniper:e5f6"));
        Risen();
        var stag = Object.FindObjectsOfType<Wildlife>().First(a => a.Type == Wildlife.AnimalType.Stag);
        Facing(me, stag.transform, 10f);
        Aiming(me, stag.transform);
        Click("BtnFire_gun");
        Assert.Contains("Gun Hit collider=Stag(Clone) tag=Untagged", Log.Select(l => l.Split(" hit distance")[0]));
        Assert.Equal(Wildlife.MentalState.Dying, stag.CurrentState);   // 350 of its 200
    }

    [Fact]
    public void G9_TheScopeIsOfferedForTheM24AndAutosniperOnly()
    {
        Joined(("ppinvHand", "hand-gunautosniper:e5f6"));
        Click("BtnScope");
        Assert.Equal("CameraScope", Camera.main.name);
        Assert.True(GameManager.instance.hudScope.activeInHierarchy);
        Click("BtnScope");
        Assert.Equal("CameraFirstPerson", Camera.main.name);
        Assert.False(GameManager.instance.hudScope.activeInHierarchy);
        GameManager.instance.setHoldItem("hand-gunak47:a1b2", "hand-gunak47");
        Assert.False(Shown("BtnScope"));
    }

    [Fact]
    public void G9_NoAmmoPlaysNoammoAndShootsNothing()
    {
        var me = Joined(("ppammo", 0), ("ppinvHand", "hand-gunm24:e5f6"));
        var cam = Camera.main.transform;
        Host(cam.position + cam.forward * 10f - Vector3.up * 0.5f);
        float pitch = LocalPlayerMove.Instance.currentXRotation;
        Click("BtnFire_gun");
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.clip != null && a.clip.name == "noammo");
        Assert.DoesNotContain(Log, l => l.StartsWith("Gun Hit"));
        Assert.Equal(pitch, LocalPlayerMove.Instance.currentXRotation);
        Assert.Equal(0, aa.instance.ppammo);
    }

    [Fact]
    public void G10_HitsLessArmourThenDeathDropsEverythingAndReturnsToTheMenu()
    {
        var me = Joined(("ppinvHead", "head-armyhelmet:c3d4"), ("ppinvTops", "tops-heavygear:a1b2"), ("ppinvHand", "hand-pipe:e5f6"), ("ppinvs0", "food-soup:a1b2"));
        var at = me.transform.position;
        void Bite(int power) => DamageMan.instance.hit("zombie", "hand", power, at, 0, "zombie", me, at, Vector3.zero, 0f);
        Bite(400);   // armour 50 of 100 counts half: 300 taken
        Assert.Equal(700f, PlayerManager.instance.health);
        Assert.Equal("slider HealthBar: 0.7", Do("look HealthBar").Single());
        var blood = PlayerManager.instance.bloodFrame.GetComponent<UnityEngine.UI.Image>();
        Do("wait 0.05");
        Assert.True(blood.color.a > 0.9f);   // the blood frame shows, then fades over a second
        Do("wait 1.5");
        Assert.Equal(0f, blood.color.a, 2);

        Bite(1000);
        Assert.Equal("dead", GameManager.instance.state);
        Assert.Contains(Log, l => l.StartsWith("DDNA event playerDeath") && l.Contains("killer: zombie"));
        Assert.Equal("CameraDie", Camera.main.name);
        Assert.NotNull(GameObject.Find("ragdoll2"));
        var dropped = InvManager.instance.GetComponentsInChildren<ItemProps>(true).Concat(Object.FindObjectsOfType<ItemProps>())
            .Where(i => (i.transform.position - at).magnitude < 2f && i.gameObject.layer == LayerMask.NameToLayer("inventory")).Select(i => i.name).ToList();
        Assert.Contains("head-armyhelmet:c3d4", dropped);
        Assert.Contains("hand-pipe:e5f6", dropped);
        Assert.Contains("food-soup:a1b2", dropped);
        Assert.Equal(("", "", 0), (PlayerPrefs.GetString("ppinvHead"), PlayerPrefs.GetString("ppinvs0"), PlayerPrefs.GetInt("ppgopos")));
        Do("wait 8");
        Assert.Contains("text DieMessage: EATEN BY ZOMBIES.", Do("look"));
        Do("wait 3");
        Assert.Equal("testmenu", Engine.CurrentScene);
    }

    [Fact]
    public void G10_TheDeathCameraOrbitsAnotherPlayerComingNear()
    {
        var me = Joined();
        DamageMan.instance.hit("zombie", "hand", 2000, me.transform.position, 0, "zombie", me, me.transform.position, Vector3.zero, 0f);
        var die = GameManager.instance.cameraDie.transform;
        var still = die.position;
        Do("wait 0.5");
        Assert.Equal(still, die.position);
        var host = Host(Ahead(me, 5f));
        Do("wait 1");
        Assert.NotEqual(still, die.position);
        Assert.Equal((host.transform.position - still).magnitude, (host.transform.position - die.position).magnitude, 1);
    }
}
