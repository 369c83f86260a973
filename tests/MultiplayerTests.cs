// The multiplayer start on the Photon stand-in, and the paths between players. One client runs: what it sends
// others is read from PhotonServer.Sent; what others send it is delivered by calling the receiving [PunRPC] method as
// their message would arrive; other players' copies are the Player prefab instantiated under their view ids.
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class MultiplayerTests : World
{
    /// <summary>
    /// Each test reads the current game's state through GameManager.instance.
    /// </summary>
    static GameManager Game => GameManager.instance;
    static string Loading => Scenes.Level.hud.hudLoadingMessage.text;
    static bool Shown(GameObject go) => go.activeSelf;

    /// <summary>A message from another client arriving at component <paramref name="to"/>.</summary>
    static void Receive(Component to, string method, params object[] args) =>
        to.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(to, args);

    /// <summary>The arguments of the last RPC this client sent by that name.</summary>
    static object[] Sent(string method) => PhotonServer.Sent.Last(s => s.method == method).args;

    /// <summary>A multiplayer game started as the menu leaves it (pubs and photonVars set, Photon disconnected).</summary>
    static void StartMulti(string intent, string room)
    {
        Scenes.Register();
        var p = Singleton<pubs>.Instance;
        (p.room_mp, p.room_pp, p.room_sv, p.room_pv, p.room_ps, p.room_sd, p.room_td, p.room_cc) = ("8", "0", "1", "1", "", "", "0", "NZ");
        (photonVars.instance.gameMode, photonVars.instance.photonIntent, photonVars.instance.photonRoomName) = ("MultiPlayer", intent, room);
        // The level loads directly, with the values the menu would have left, so no menu clicks
        // are needed.
        Engine.LoadScene("main");
        // 0.2 s lets the connection and room join run before the test checks them.
        Engine.Run(0.2f);
    }

    /// <summary>Another player's copy of the Player, as PUN instantiates it on this client.</summary>
    static GameObject Remote(int owner)
    {
        // View ids are owner × 1000 plus a running number from 500, so player 3's views get 3500,
        // 3501 and so on. They are set in the callback given to Engine.Instantiate.
        int n = 500;
        var go = Engine.Instantiate((GameObject)Resources.Load("Player"), new Vector3(3, 1, 3), Quaternion.identity,
            clone => { foreach (var pv in clone.GetComponentsInChildren<PhotonView>(true)) pv.viewID = owner * 1000 + n++; });
        // The name only tells remote copies apart in the scene.
        go.name = "remote" + owner;
        return go;
    }

    /// <summary>This client joins a room where player 1 is master: hello and the world's items arrive, the game starts.</summary>
    static void JoinAndStart(string items = "")
    {
        // Dawn already has one player, so this client joins as player 2.
        Scenes.Room("Dawn", 1, "8", "0", "", "0", "US");
        StartMulti("join game", "Dawn");
        // The hello and the items are both addressed to player 2. The 1.1 s run then lets the game
        // reach "playing".
        Receive(MasterManager.instance, "rpc_sayHelloFromMaster", 2);
        Receive(InvManager.instance, "rpc_sendFullInventory", 2, items);
        Engine.Run(1.1f);
    }

    [Fact]
    public void G2_ACreatedGameIsHostedWithTheMenusSettingsAndItsMasterPings()
    {
        Boot();
        Do("wait 0.1");
        foreach (var c in new[] { "click btnMenuMulti", "click btnMenuCreateGame", "type txtNewGameName Dusk", "type txtroom_mp 6", "click btnCreateGame", "wait 0.2" })
            Do(c);
        // The creator plays at once, with no wait for a host.
        Assert.Equal("playing", Game.state);
        Assert.True(PhotonNetwork.inRoom && !PhotonNetwork.offlineMode && PhotonNetwork.isMasterClient);
        Assert.NotNull(GameObject.Find("playerID1"));
        var room = PhotonServer.Rooms.Single();
        Assert.Equal(("Dusk", 6, 1), (room.name, room.maxPlayers, room.playerCount));
        // Room settings travel as string properties; the max players "6" matches maxPlayers 6.
        Assert.Equal(("6", "0", "0", "0"), (room.customProperties["mp"], room.customProperties["pp"], room.customProperties["pv"], room.customProperties["td"]));
        Assert.Equal(Singleton<pubs>.Instance.room_cc, room.customProperties["cc"]);

        var master = MasterManager.instance;
        Assert.True(Shown(master.hudimageMasterClient));
        Assert.False(Shown(master.hudimageMultiPlayer) || Shown(master.hudimageNotResponding));
        // The master records itself as player 1 and uses view group 101.
        Assert.Equal((1, 101), (master.masterID, master.PView.group));
        // The master's ping goes to every client, itself included, so its own text already shows a
        // received ping.
        Assert.Contains(PhotonServer.Sent, s => s.method == "rpc_sendping" && (PhotonTargets)s.target == PhotonTargets.All);
        Assert.StartsWith("got ping from master at ", master.guimsg.text);

        foreach (var c in new[] { "wait 2", "click BtnMenu", "click BtnExit", "wait 0.1" }) Do(c);   // the exit leaves the server, then quits through the ad
        Assert.True(Application.isQuitting);
    }

    [Fact]
    public void G2_JoiningAGameWaitsForTheMastersHelloThenForItsItems()
    {
        Scenes.Room("Dawn", 1, "8", "0", "", "0", "US");
        Boot();
        Do("wait 0.1");
        Do("click btnMenuMulti");
        Do("click btnActiveGame(Clone)");
        Do("wait 0.2");
        // The joiner is player 2 and stays in "start" until the master answers.
        Assert.Equal((2, false, "start"), (PhotonNetwork.player.ID, PhotonNetwork.isMasterClient, Game.state));
        // The trailing number counts attempts. It is 1 now and becomes 2 after another 0.9 s.
        Assert.Equal("Trying to contact host player...1", Loading);
        var master = MasterManager.instance;
        Receive(master, "rpc_sayHelloFromMaster", 3);   // a hello for someone else
        Do("wait 0.9");
        Assert.Equal("Trying to contact host player...2", Loading);

        // A hello for this client's own id connects it and moves it on to waiting for items.
        Receive(master, "rpc_sayHelloFromMaster", 2);
        Assert.True(Game.connectedWithMaster);
        Assert.Equal("waiting for inventory...1", Loading);
        Assert.True(Shown(master.hudimageMultiPlayer) && !Shown(master.hudimageMasterClient));
        var host = Remote(1);
        const string q = "(0.00, 0.00, 0.00, 1.00)", o = "(0.00, 0.00, 0.00)";
        // Entries are split by '~' and fields by ';': name, state, position, rotation, owner. Here
        // state 1 lies in the world, 2 is in a backpack, 3 is in a hand and 4 is already taken.
        Receive(InvManager.instance, "rpc_sendFullInventory", 2, $"food-soup:ab12;1;(5.00, 0.50, -4.25);{q};0~meds-bandage:cd34;2;{o};{q};1~"
            + $"hand-pipe:ef56;3;{o};{q};1~food-chips:gh78;4;{o};{q};0~");
        Do("wait 1");
        Assert.Equal("playing", Game.state);
        Assert.NotNull(GameObject.Find("playerID2"));

        var soup = GameObject.Find("food-soup:ab12");   // lying in the world, kept under InvManager
        Assert.Equal((5f, -4.25f), (soup.transform.position.x, soup.transform.position.z));
        Assert.Equal(("inventory", true), (LayerMask.LayerToName(soup.layer), soup.GetComponent<Renderer>().enabled));
        Assert.Same(InvManager.instance.transform, soup.transform.parent);
        var bandage = GameObject.Find("meds-bandage:cd34");   // in the master's backpack
        Assert.Equal(("inventoryhidden", false), (LayerMask.LayerToName(bandage.layer), bandage.GetComponent<Renderer>().enabled));
        var pipe = GameObject.Find("hand-pipe:ef56");   // in the master's hand
        Assert.Same(host.GetComponent<NetworkPlayerMove>().weaponBone.transform, pipe.transform.parent);
        Assert.Null(GameObject.Find("food-chips:gh78"));   // taken already
        // the new player asks everyone for their clothes and shows its own
        Assert.Equal(2, Sent("rpc_sendBodyItems")[0]);
        Assert.DoesNotContain(Log, l => l.StartsWith("Exception"));

        // no ping from the master for longer than allowed: the warning; a ping clears it
        master.maxAllowedDelayFromMaster = 1f;
        // With the allowed delay lowered to 1 s, 0.2 s more is enough to raise the warning.
        Do("wait 0.2");
        Assert.True(Shown(master.hudimageNotResponding));
        Receive(master, "rpc_sendping", 1);
        Assert.False(Shown(master.hudimageNotResponding));
    }

    [Theory]
    [InlineData("new game", "Dawn", true, 2)]   // a room by that name: joined
    [InlineData("join random", "", true, 2)]
    [InlineData("join random", "", false, 1)]   // no room to join: one is made, named and set up as the menu left it
    public void TheIntentPicksTheRoom(string intent, string name, bool roomThere, int id)
    {
        // Each case sets whether a room exists and the id this client must end up with.
        if (roomThere) Scenes.Room("Dawn", 1, "8", "0", "", "0", "US");
        StartMulti(intent, name);
        var room = PhotonServer.Rooms.Single();
        Assert.Equal((id, id), (PhotonNetwork.player.ID, room.playerCount));
        // Player 1 created the room and plays at once. Player 2 joined and waits for the master.
        Assert.Equal(id == 1 ? "playing" : "start", Game.state);
        if (roomThere) Assert.Equal("Dawn", room.name);
        else Assert.Equal((8, "8", "NZ"), (room.maxPlayers, room.customProperties["mp"], room.customProperties["cc"]));
        // A made-up name is "Game-" followed by four letters or digits.
        if (!roomThere) Assert.Matches("^Game-[A-Za-z0-9]{4}$", room.name);
    }

    [Theory]
    [InlineData("join game", "Full House")]
    [InlineData("join random", "")]   // rooms there, but every one full
    public void AFailedJoinReturnsToTheMenu(string intent, string room)
    {
        // The room is full at 4 of 4, so neither a named nor a random join can enter it.
        PhotonServer.AddRoom("Full House", 4, 4);
        StartMulti(intent, room);
        Assert.Equal("testmenu", Engine.CurrentScene);
        // Only the named join logs Photon's "Game full" error.
        if (room != "") Assert.Contains("Join Room Failed (32765) : Game full", Log);
        Assert.False(PhotonNetwork.connected && PhotonNetwork.inRoom);
    }

    [Fact]
    public void TheMasterGreetsANewcomerWithTheWorldAndForgetsWhatALeaverHeld()
    {
        StartMulti("new game", "Dusk");
        // One ragdoll and the time of day are set so a newcomer must be sent them.
        RDMan.instance.requestRagdoll(1, new Vector3(2, 0, 3), Quaternion.identity);
        DayNightMan.instance.tod = 20f;
        Engine.Step();
        // The first newcomer gets id 2, and every greeting below is addressed to it.
        Assert.Equal(2, PhotonServer.PlayerEnters().ID);
        Assert.Equal(2, Sent("rpc_sayHelloFromMaster")[0]);
        Assert.Contains(Log, l => l.StartsWith("Error: ") && l.Contains("has no method \"rtLastID\""));   // nothing receives it, as PUN reports
        // The ragdoll goes to player 2 as "ragdoll1" at the place it was requested.
        Assert.Equal(new object[] { 2, "ragdoll1", new Vector3(2, 0, 3), Quaternion.identity }, Sent("rpc_sendRagDollPosition"));
        Assert.Equal(20f, (float)Sent("rpc_syncDayNight")[0], 2);
        // One car position message goes to player 2 for each car.
        Assert.Equal(VehicleMan.instance.cars.Length, PhotonServer.Sent.Count(s => s.method == "rpc_sendCarPosition" && (int)s.args[0] == 2));

        // the world's items: name; 1 lying about; place; rotation; owner 0
        var inv = InvManager.instance;
        // The second argument is the item string, split into one entry per item.
        var all = ((string)Sent("rpc_sendFullInventory")[1]).Split('~', System.StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(inv.hitems.Count, all.Length);
        // At start every item lies in the world with state 1 and owner 0.
        Assert.All(all, e => Assert.Matches(@"^[a-z]+-[a-z0-9]+:\w+;1;\(.+, .+, .+\);\(.+, .+, .+, .+\);0$", e));
        var taken = inv.GetComponentsInChildren<ItemProps>().First().gameObject;
        // Positions and rotations are written with two decimals, as in (5.00, 0.50, -4.25).
        Assert.Contains($"{taken.name};1;{taken.transform.position.ToString("F2")};{taken.transform.rotation.ToString("F2")};0", all);

        // the newcomer picks it up and leaves: its items are gone for the next newcomer
        Receive(inv, "rpc_updateRemoteInventory", taken.name, "inventoryhidden", 2, Vector3.zero, Quaternion.identity);
        PhotonServer.PlayerLeaves(2);
        Assert.Equal(3, PhotonServer.PlayerEnters().ID);
        // After the owner leaves, the item is listed for player 3 with state 4 and a zero place,
        // so it is not recreated.
        Assert.Contains($"{taken.name};4;(0.00, 0.00, 0.00);(0.00, 0.00, 0.00, 1.00);0~", (string)Sent("rpc_sendFullInventory")[1]);
    }

    [Fact]
    public void OthersClothesHandItemsRagdollsAndTimeOfDayArrive()
    {
        JoinAndStart();
        var other = Remote(3);
        // Body items come as comma-separated slots, where an empty slot has nothing after its '-'.
        // A hand item follows the slots.
        Receive(InvManager.instance, "rpc_sendBodyItems", 3, "head-armyhelmet,face-,tops-hoodie,legs-,feet-,", "hand-machete:zz99", 1);
        // A part counts as worn when its renderer under "model" is enabled.
        bool Worn(string part) => other.transform.Find("model/" + part).GetComponent<Renderer>().enabled;
        Assert.Equal((true, true, true), (Worn("head-armyhelmet"), Worn("tops-hoodie"), Worn("turd")));
        Assert.Equal((false, false), (Worn("head-booniehat"), Worn("legs-bluejeans")));
        Assert.Same(other.GetComponent<NetworkPlayerMove>().weaponBone.transform, GameObject.Find("hand-machete:zz99").transform.parent);

        // A ragdoll addressed to player 5 is ignored. Only the one for this client (2) is placed.
        Receive(RDMan.instance, "rpc_sendRagDollPosition", 5, "ragdoll4", new Vector3(4, 0, 4), Quaternion.identity);   // for another newcomer
        Receive(RDMan.instance, "rpc_sendRagDollPosition", 2, "ragdoll3", new Vector3(4, 0, 4), Quaternion.identity);
        Assert.Null(GameObject.Find("ragdoll4"));
        Assert.Equal(4f, GameObject.Find("ragdoll3").transform.position.x);

        Receive(DayNightMan.instance, "rpc_syncDayNight", 21.5f);
        Engine.Step();
        // The time of day and the sky's timeline both take the received 21.5, rounded to one
        // decimal.
        Assert.Equal((21.5f, 21.5f), (Mathf.Round(DayNightMan.instance.tod * 10) / 10, Mathf.Round(DayNightMan.instance.m_uSkyManager.Timeline * 10) / 10));
    }

    [Fact]
    public void WhenTheMasterLeavesTheNextPlayerTakesOver()
    {
        // The master (owner 1) holds the pipe in its hand (state 3).
        JoinAndStart("hand-pipe:ef56;3;(0.00, 0.00, 0.00);(0.00, 0.00, 0.00, 1.00);1~");
        var master = MasterManager.instance;
        Assert.False(Shown(master.hudimageMasterClient));
        // When player 1 leaves, this client becomes master, takes masterID 2 and starts pinging.
        PhotonServer.PlayerLeaves(1);
        Assert.True(PhotonNetwork.isMasterClient && Game.wasMasterClient);
        Assert.Equal(2, master.masterID);
        Assert.True(Shown(master.hudimageMasterClient) && !Shown(master.hudimageMultiPlayer));
        Assert.Contains(PhotonServer.Sent, s => s.method == "rpc_sendping");
        PhotonServer.PlayerEnters();
        // The leaver's pipe is now listed to the next newcomer with state 4.
        Assert.Contains("hand-pipe:ef56;4;", (string)Sent("rpc_sendFullInventory")[1]);
    }

    [Fact]
    public void CarPlacesArriveAndOthersGetInAndOutOfCars()
    {
        JoinAndStart();
        var vm = VehicleMan.instance;
        // The driver copy belongs to player 1. The rider is the next player to enter, player 3.
        var (driver, rider) = (Remote(1), Remote(PhotonServer.PlayerEnters().ID));   // player 3
        // The arguments are target player, car index, place, rotation, driver id and passenger id,
        // where -1 means an empty seat.
        Receive(vm, "rpc_sendCarPosition", 2, 0, new Vector3(20, 2, 20), Quaternion.identity, 1, -1);   // the master drives car 0
        Receive(vm, "rpc_sendCarPosition", 4, 1, new Vector3(30, 2, 30), Quaternion.identity, -1, -1);  // for another newcomer
        Assert.Equal((20f, 1, -1), (vm.cars[0].position.x, vm.getPlayerIDdriver(0), vm.getPlayerIDpassenger(0)));
        Assert.NotEqual(30f, vm.cars[1].position.x);
        Assert.True(Game.haveVehicles);
        Assert.Same(vm.carDriverSeats[0], driver.transform.parent);
        // While seated, a remote player's collider is switched off.
        Assert.False(driver.GetComponent<NetworkPlayerMove>().remoteCollider.activeSelf);

        // Player 3 is granted the passenger seat of car 0.
        Receive(vm, "rpc_resultRequestSeat", 3, 0, "passenger");
        Assert.Equal((vm.carPassengerSeats[0], 3), (rider.transform.parent, vm.getPlayerIDpassenger(0)));
        Assert.Equal(vm.getPassengerSeatPosition(0), rider.transform.position);
        Engine.Step();
        // The rider's CharacterController is gone only after a step, as Unity's Destroy takes
        // effect at frame end.
        Assert.Null(rider.GetComponent<CharacterController>());

        // The driver leaving unparents it, frees the seat, places it at the driver's exit point
        // and turns its collider back on.
        Receive(vm, "rpc_resultRequestLeaveSeat", 1, 0, "driving");
        Assert.Equal((null, -1), (driver.transform.parent, vm.getPlayerIDdriver(0)));
        Assert.Equal(vm.getOutPositionDriver(0), driver.transform.position);
        Assert.True(driver.GetComponent<NetworkPlayerMove>().remoteCollider.activeSelf);
        PhotonServer.PlayerLeaves(3);   // a leaver's seat is freed
        Assert.Equal(-1, vm.getPlayerIDpassenger(0));
    }
}
