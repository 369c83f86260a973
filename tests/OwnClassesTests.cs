// The rules the game's own added classes carry: aa's reset, RadioButtons' value,
// AbilityArea's abilities and meleeTrigger's hits, each in a small scene built here.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test builds a small scene from bare GameObjects that carry only the components the class
/// under test reads. It then runs frames through Engine and checks the class's public state or the
/// Log.
/// </summary>
public class OwnClassesTests : World
{
    /// <summary>
    /// Offline mode lets CreateRoom succeed without a server, so the melee test has a room to play
    /// in.
    /// </summary>
    static void OfflineRoom()
    {
        PhotonNetwork.offlineMode = true;
        PhotonNetwork.CreateRoom("solo");
    }

    /// <summary>
    /// The position is set after SetParent(parent, false), so pos is always a world position and
    /// never an offset from the parent.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, Vector3 pos = default)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.position = pos;
        return go;
    }

    [Fact]
    public void ResetItemsEmptiesWhatIsCarriedAndKeepsCoinsAmmoAndFuel()
    {
        var a = aa.instance;
        // Each kept value is set to a different number, so the tuple comparison below catches any
        // one of them being cleared or swapped.
        a.ppzcoins = 7; a.ppammo = 30; a.ppfuel = 5; a.ppzkills = 3;
        a.ppbackpack1 = a.ppbackpack2 = true;
        a.resetItems();   // (the slots it empties: CombatTests' death)
        Assert.False(a.ppbackpack1 || a.ppbackpack2);
        Assert.Equal((7, 30, 5, 3), (a.ppzcoins, a.ppammo, a.ppfuel, a.ppzkills));
    }

    [Fact]
    public void RadioButtonsHoldTheDefaultThenTheClickedChildOrTheForcedValue()
    {
        // Button clicks go through an EventSystem, so one is made before any click.
        Make("EventSystem").AddComponent<EventSystem>();
        var panel = Make("panelSettingsSens");
        var radio = panel.AddComponent<RadioButtons>();
        radio.defaultValue = "btnSens2";
        Button button = null;
        // When the loop ends, button refers to the last child, btnSens3, which the listener and
        // the later clicks use.
        foreach (var n in new[] { "btnSens1", "btnSens2", "btnSens3" })
        {
            button = Make(n, panel.transform).AddComponent<Button>();
            button.gameObject.AddComponent<Image>();
        }
        string seenByHandler = null;
        // The handler reads currentValue during the click; the assertion that it sees btnSens3
        // shows RadioButtons has already taken the clicked child's name when other onClick
        // listeners run.
        button.onClick.AddListener(() => seenByHandler = radio.currentValue);
        // The default value is checked only after a frame has run.
        Engine.Step();
        Assert.Equal("btnSens2", radio.currentValue);

        UIInput.Click(button.gameObject);
        Assert.Equal("btnSens3", radio.currentValue);
        Assert.Equal("btnSens3", seenByHandler);
        // ForceToValue changes the value without a click; the two clicks that follow show clicks
        // still switch it afterwards, to btnSens3 and then back to btnSens1.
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
        // With owner 2 the view ID is 2001, our player's copy. Player 1's copy (1001) stands
        // inside the box from the start, yet the ability must stay off.
        var me = Player("playerID2", 2, Vector3.zero);
        Player("playerID1", 1, new Vector3(20, 0, 0));
        Engine.Run(0.1f);
        Assert.False(AbilityArea.HasAbility(AbilityArea.Ability.Fire));

        // The 4-unit box centred at x 20 spans x 18 to 22 and z -2 to 2. So x 21 is inside, x -10
        // is outside, and (20, 0, 1) is inside again.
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
        // No frame runs between deactivating the area and this check, so the ability must be gone
        // the moment the area is switched off.
        Assert.False(AbilityArea.HasAbility(AbilityArea.Ability.Fire));
    }

    /// <summary>
    /// Gives the fields a player needs here: the Player tag, layer 13, a CharacterController and a
    /// view ID of owner × 1000 + 1, for example 3001 for owner 3.
    /// </summary>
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
        // This names layer 13, the layer that Player puts every player on.
        LayerMask.SetLayerName(13, "player");
        var dm = Make("DamageMan");
        dm.AddComponent<PhotonView>();
        var damage = dm.AddComponent<DamageMan>();
        damage.PSbloodSpurt = Make("blood", dm.transform).AddComponent<ParticleSystem>();
        Make("PlayerManager").AddComponent<PhotonView>().gameObject.AddComponent<PlayerManager>();

        var me = Player("playerID1", 1, Vector3.zero);
        me.AddComponent<PhotonVoiceRecorder>();
        var lmove = me.AddComponent<LocalPlayerMove>();
        // Through Make's world-position rule, the tool sits at x 0.6, halfway to player 2 at x
        // 1.2, so it overlaps that player from the start.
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
        // The tool already overlaps player 2, but nothing is logged before startedMeleeAttack is
        // set.
        Assert.DoesNotContain(Log, l => l.Contains("hit player id"));
        lmove.startedMeleeAttack = true;
        Engine.Run(0.5f);
        // Exactly one hit is logged in the first half second of the swing; the number after "="
        // then goes from 1 to 2 within the next 0.4 s.
        Assert.Single(Log, l => l.Contains("hit player id"));
        Assert.Contains("start>>> hit player id 2 =1", Log);
        Engine.Run(0.4f);
        Assert.Contains("hit player id 2 =2", Log);
        lmove.startedMeleeAttack = false;
        // A whole second after the swing ends adds no hit.
        Engine.Run(1f);
        Assert.Equal(2, Log.Count(l => l.Contains("hit player id")));
        // SetParent with false keeps the tool's local offset, so under player 3 at the origin it
        // stays at x 0.6. The swing that follows still logs no hit, because the tool is no longer
        // in the local player's hierarchy.
        tool.transform.SetParent(Player("playerID3", 3, Vector3.zero).transform, false);   // in another's hand
        lmove.startedMeleeAttack = true;
        Engine.Run(1f);
        Assert.Equal(2, Log.Count(l => l.Contains("hit player id")));
    }
}
