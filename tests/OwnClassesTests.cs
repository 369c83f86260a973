// The rules the game's own added classes carry: aa's saved prefs, VehicleMan's seats, RadioButtons' value,
// AbilityArea's abilities and meleeTrigger's hits, each in a small scene built here.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class OwnClassesTests : World
{
    static void OfflineRoom()
    {
        PhotonNetwork.offlineMode = true;
        PhotonNetwork.CreateRoom("solo");
    }

    static GameObject Make(string name, Transform parent = null, Vector3 pos = default)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.position = pos;
        return go;
    }

    [Fact]
    public void PrefsSavedByAaAreReadBackByTheNextProcess()
    {
        var a = aa.instance;
        Assert.Equal(1, a.bootsequence);
        Assert.Equal(2, a.ppsens);
        Assert.Equal(500, a.ppdrawdist);
        Assert.StartsWith("Player", a.ppplayerName);
        a.ppzcoins = 42; a.ppsens = 3; a.ppbackpack2 = true; a.ppgopx = 12.5f;
        a.ppplayerName = "Zed"; a.ppinvHand = "hand-pipe:k3x9"; a.ppinvs[31] = "food-chips:aaaa";
        a.savePlayerPrefs();

        Engine.Reset();
        var b = aa.instance;
        Assert.NotSame(a, b);
        Assert.Equal(1, b.bootsequence);
        Assert.Equal((42, 3, true, 12.5f, "Zed"), (b.ppzcoins, b.ppsens, b.ppbackpack2, b.ppgopx, b.ppplayerName));
        Assert.Equal("hand-pipe:k3x9", b.ppinvHand);
        Assert.Equal("food-chips:aaaa", b.ppinvs[31]);
        Assert.Equal(1, b.ppnoclip);
    }

    [Fact]
    public void ResetItemsEmptiesWhatIsCarriedAndKeepsCoinsAmmoAndFuel()
    {
        var a = aa.instance;
        a.ppzcoins = 7; a.ppammo = 30; a.ppfuel = 5; a.ppzkills = 3;
        a.ppinvs[0] = "food-chips:aaaa"; a.ppinvs[20] = "drnk-water:bbbb";
        a.ppinvHead = "head-cap:cccc"; a.ppinvHand = "hand-pipe:dddd"; a.ppinvTops = "tops-hoodie:eeee";
        a.ppbackpack1 = a.ppbackpack2 = true;
        a.resetItems();
        Assert.All(a.ppinvs, s => Assert.Equal("", s));
        Assert.Equal(32, a.ppinvs.Length);
        Assert.All(new[] { a.ppinvHead, a.ppinvFace, a.ppinvTops, a.ppinvLegs, a.ppinvFeet, a.ppinvHand }, s => Assert.Equal("", s));
        Assert.False(a.ppbackpack1 || a.ppbackpack2);
        Assert.Equal((7, 30, 5, 3), (a.ppzcoins, a.ppammo, a.ppfuel, a.ppzkills));
    }

    [Fact]
    public void MasterGivesDriverThenPassengerThenFullAndLeavingFreesTheSeat()
    {
        VehicleMan man = null;
        Engine.RegisterScene("cars", () =>
        {
            // what GameManager's Awake reaches; no frame is run, so the game itself never starts
            new GameObject("UI").AddComponent<UI>();
            new GameObject("hud").AddComponent<hud>();
            new GameObject("GameManager").AddComponent<GameManager>();
            var vm = Make("VehicleMan");
            vm.AddComponent<PhotonView>();
            man = vm.AddComponent<VehicleMan>();
            var car = Make("car0", null, new Vector3(10, 0, 0));
            man.cars = new[] { car.transform };
            man.carDriverSeats = new[] { Make("driverSeat", car.transform).transform };
            man.carPassengerSeats = new[] { Make("passengerSeat", car.transform).transform };
            man.carsFocusTP = new[] { Make("focus", car.transform).transform };
        });
        OfflineRoom();
        Engine.LoadScene("cars");
        (int, int) Seats() => (man.getPlayerIDdriver(0), man.getPlayerIDpassenger(0));

        Engine.Call(man, "rpc_requestSeat", 2, 0);      // player 2's request, arriving at the master
        Assert.Equal((2, -1), Seats());
        Engine.Call(man, "rpc_requestSeat", 3, 0);
        Assert.Equal((2, 3), Seats());
        man.requestSeat(PhotonNetwork.player.ID, 0);    // the master's own request: full
        Assert.Equal((2, 3), Seats());
        Assert.Equal("", man.localDriverState);
        Assert.False(GameManager.instance.incar);

        Engine.Call(man, "rpc_requestLeaveSeat", 2, 0, "driving");
        Assert.Equal((-1, 3), Seats());
        Engine.Call(man, "rpc_requestSeat", 4, 0);
        Assert.Equal((4, 3), Seats());
        Engine.Call(man, "rpc_requestLeaveSeat", 3, 0, "passenger");
        Assert.Equal((4, -1), Seats());
        Assert.DoesNotContain(Log, l => l.StartsWith("Exception") || l.StartsWith("Error"));
    }

    [Fact]
    public void RadioButtonsHoldTheDefaultThenTheClickedChildOrTheForcedValue()
    {
        Make("EventSystem").AddComponent<EventSystem>();
        var panel = Make("panelSettingsSens");
        var radio = panel.AddComponent<RadioButtons>();
        radio.defaultValue = "btnSens2";
        Button button = null;
        foreach (var n in new[] { "btnSens1", "btnSens2", "btnSens3" })
        {
            button = Make(n, panel.transform).AddComponent<Button>();
            button.gameObject.AddComponent<Image>();
        }
        string seenByHandler = null;
        button.onClick.AddListener(() => seenByHandler = radio.currentValue);
        Engine.Step();
        Assert.Equal("btnSens2", radio.currentValue);

        UIInput.Click(button.gameObject);
        Assert.Equal("btnSens3", radio.currentValue);
        Assert.Equal("btnSens3", seenByHandler);
        radio.ForceToValue("btnSens1");
        Assert.Equal("btnSens1", radio.currentValue);
        UIInput.Click(button.gameObject);
        Assert.Equal("btnSens3", radio.currentValue);
        UIInput.Click(panel.transform.Find("btnSens1").gameObject);
        Assert.Equal("btnSens1", radio.currentValue);
    }

    [Fact]
    public void AbilityAreaGivesItsAbilityOnlyWhileTheLocalPlayerIsInside()
    {
        PhotonNetwork.ConnectUsingSettings("1");        // a room player 1 holds, so player 1's copy is not ours
        Engine.Run(0.1f);
        PhotonServer.AddRoom("island", 1, 8);
        PhotonNetwork.JoinRandomRoom();
        Engine.Step();
        var fire = Make("campfire", null, new Vector3(20, 0, 0));
        var box = fire.AddComponent<BoxCollider>();
        box.isTrigger = true; box.size = new Vector3(4, 4, 4);
        fire.AddComponent<AbilityArea>().ability = AbilityArea.Ability.Fire;
        var me = Player("playerID2", 2, Vector3.zero);
        Player("playerID1", 1, new Vector3(20, 0, 0));
        Engine.Run(0.1f);
        Assert.False(AbilityArea.HasAbility(AbilityArea.Ability.Fire));

        me.transform.position = new Vector3(21, 0, 0);
        Engine.Run(0.1f);
        Assert.True(AbilityArea.HasAbility(AbilityArea.Ability.Fire));
        Assert.False(AbilityArea.HasAbility(AbilityArea.Ability.Water));
        me.transform.position = new Vector3(-10, 0, 0);
        Engine.Run(0.1f);
        Assert.False(AbilityArea.HasAbility(AbilityArea.Ability.Fire));

        me.transform.position = new Vector3(20, 0, 1);
        Engine.Run(0.1f);
        Assert.True(AbilityArea.HasAbility(AbilityArea.Ability.Fire));
        fire.SetActive(false);                          // the fire burns out with the player still there
        Assert.False(AbilityArea.HasAbility(AbilityArea.Ability.Fire));
    }

    static GameObject Player(string name, int owner, Vector3 pos)
    {
        var p = Make(name, null, pos);
        p.tag = "Player";
        p.layer = 13;
        p.AddComponent<CharacterController>();
        p.AddComponent<PhotonView>().viewID = owner * 1000 + 1;
        return p;
    }

    [Fact]
    public void MeleeToolHitsOnlyDuringTheSwingAndAtMostOnceADelay()
    {
        OfflineRoom();
        LayerMask.SetLayerName(13, "player");
        var dm = Make("DamageMan");
        dm.AddComponent<PhotonView>();
        var damage = dm.AddComponent<DamageMan>();
        damage.PSbloodSpurt = Make("blood", dm.transform).AddComponent<ParticleSystem>();
        Make("PlayerManager").AddComponent<PhotonView>().gameObject.AddComponent<PlayerManager>();

        var me = Player("playerID1", 1, Vector3.zero);
        me.AddComponent<PhotonVoiceRecorder>();
        var lmove = me.AddComponent<LocalPlayerMove>();
        var tool = Make("hand-pipe:k3x9", Make("weapon", me.transform).transform, new Vector3(0.6f, 0, 0));
        tool.AddComponent<BoxCollider>().isTrigger = true;
        tool.AddComponent<Rigidbody>().isKinematic = true;
        tool.AddComponent<ItemProps>().damageDone = 25;
        tool.AddComponent<meleeTrigger>();
        Player("playerID2", 2, new Vector3(1.2f, 0, 0));
        lmove.enabled = false;          // its Update needs the whole game; its Start makes it LocalPlayerMove.Instance
        Engine.Call(lmove, "Start");
        lmove.attackType = "melee";

        Engine.Run(0.5f);
        Assert.DoesNotContain(Log, l => l.Contains("hit player id"));
        lmove.startedMeleeAttack = true;
        Engine.Run(0.5f);
        Assert.Single(Log, l => l.Contains("hit player id"));
        Assert.Contains("start>>> hit player id 2 =1", Log);
        Engine.Run(0.4f);
        Assert.Contains("hit player id 2 =2", Log);
        lmove.startedMeleeAttack = false;
        Engine.Run(1f);
        Assert.Equal(2, Log.Count(l => l.Contains("hit player id")));
        tool.transform.SetParent(Player("playerID3", 3, Vector3.zero).transform, false);   // in another's hand
        lmove.startedMeleeAttack = true;
        Engine.Run(1f);
        Assert.Equal(2, Log.Count(l => l.Contains("hit player id")));
    }
}
