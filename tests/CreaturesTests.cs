// Zombies and wildlife through the level as the example builds it (the zombie zone north-east of the spawn,
// the wildlife area south-west), then the rules they rest on: sight and range, speed by day and night, losing the
// target, the kill's coin, death and waking by the time of day, the animals' caps and the stag's meat. The player is
// put where a walk would bring him; the world's items are cleared first (they play no part here and slow the physics).
using System.Linq;
using UnityEngine;
using Xunit;

public class CreaturesTests : World
{
    static GameObject Player => LocalPlayerMove.Instance.gameObject;
    static float Health => PlayerManager.instance.health;
    static ZombieAreaManager Zone => GameObject.Find("ZombieZone").GetComponent<ZombieAreaManager>();
    static WildlifeManager Area => GameObject.Find("WildlifeArea").GetComponent<WildlifeManager>();
    static int Meat => InvManager.instance.GetComponentsInChildren<ItemProps>().Count(i => i.name.StartsWith("food-meatsm"));

    /// <summary>A zombie of the zone, as the zone's master spawns one, at a waypoint.</summary>
    static Zombie SpawnZombie(int waypoint = 0) =>
        PhotonNetwork.InstantiateSceneObject("Zombie", Zone.WaypointsContainer.GetChild(waypoint).position, Quaternion.identity, 0,
            new object[] { Zone.PView.viewID }).GetComponent<Zombie>();

    static void Hit(Zombie z, int damage) => z.TakeHitFromLocalPlayer(damage, PhotonNetwork.player.ID, z.transform.position);

    [Fact]
    public void G11_ZombiesRiseInTheZonePatrolItAndHuntAndHitAPlayerWhoComesNear()
    {
        StartSoloWithoutItems();
        Do("wait 2.3");   // the zone's first spawn, 2 s in: it rises out of the ground at a waypoint
        var z = Zone.ZombiesContainer.GetComponentsInChildren<Zombie>().Single();
        Assert.True(z.transform.position.y < -1f && !z.agent.enabled);
        Assert.Contains(Zone.WaypointsContainer.Cast<Transform>(), w => Vector3.Distance(w.position, z.transform.position + Vector3.up * (1f - z.transform.position.y)) < 0.01f);
        Do("wait 2");
        Assert.Equal(1f, z.transform.position.y, 3);
        Assert.True(z.agent.enabled);
        Assert.Contains(z.currentState, new[] { Zombie.ZombieState.Patrolling, Zombie.ZombieState.Idle });
        Assert.Equal(1000f, Health);
        Do("wait 2");   // the zone has spawned its count of 3 (one each 2 s)
        Assert.Equal(3, Zone.ZombiesContainer.GetComponentsInChildren<Zombie>().Length);

        // the player runs there from the spawn, turned toward the zone as typed (about 100 degrees a second): a
        // zombie notices him, turns to him, chases at run speed and hits him about once a second
        var to = Zone.transform.position - Player.transform.position;
        float turn = Mathf.DeltaAngle(Player.transform.eulerAngles.y, Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg);
        Do("axis TurnLeftRight " + Mathf.Sign(turn)); Do(System.FormattableString.Invariant($"wait {Mathf.Abs(turn) / 100f:0.00}")); Do("axis TurnLeftRight 0");
        Do("click ToggleRun");
        Do("axis Vertical 1");
        for (int i = 0; i < 60 && !Zone.ZombiesContainer.GetComponentsInChildren<Zombie>().Any(q => q.currentState == Zombie.ZombieState.HuntingPlayer); i++)
            Do("wait 0.25");
        Do("axis Vertical 0");
        z = Zone.ZombiesContainer.GetComponentsInChildren<Zombie>().Single(q => q.currentState == Zombie.ZombieState.HuntingPlayer);
        Assert.Equal(Player.GetComponent<PhotonView>().viewID, z.TargetPlayerId);
        Assert.Equal(5f, z.agent.speed);
        for (int i = 0; i < 40 && Vector3.Distance(z.transform.position, Player.transform.position) > 1.01f; i++) Do("wait 0.25");
        Assert.True(Vector3.Distance(z.transform.position, Player.transform.position) <= 1.01f);
        Do("wait 2");
        Assert.InRange(Health, 500f, 901f);
        Assert.Equal(3, Zone.ZombiesContainer.childCount);   // and no more
    }

    [Fact]
    public void AZombieSeesAPlayerInFrontWithin30ButNotBehindLosesHimOutOfRangeAndNoticesHimWithin10()
    {
        StartSoloWithoutItems();
        var z = SpawnZombie(0);
        Do("wait 2.1");
        z.PView.RPC("ChangeZombieState", PhotonTargets.All, 1, 2, 0f);   // patrolling toward the far corner
        Do("wait 0.6");
        var ahead = (Zone.WaypointsContainer.GetChild(2).position - z.transform.position).normalized;
        Player.transform.position = z.transform.position - ahead * 20f;
        Do("wait 1.2");
        Assert.Equal(Zombie.ZombieState.Patrolling, z.currentState);
        Player.transform.position = z.transform.position + ahead * 20f;
        Do("wait 1.2");
        Assert.Equal(Zombie.ZombieState.HuntingPlayer, z.currentState);   // seen: it is 20 away, out of the always-noticed 10

        // more than about 65 away, after 4 s of hunting: back to patrolling
        Player.transform.position = z.transform.position + ahead * 80f;
        Do("wait 4.2");
        Assert.Contains("Target lost - moved out of range", Log);
        Assert.Equal(Zombie.ZombieState.Patrolling, z.currentState);
        Assert.Equal(2f, z.agent.speed);

        // within 10 it notices him whichever way it faces
        Player.transform.position = z.transform.position - z.transform.forward * 8f;
        Do("wait 1.2");
        Assert.Contains("Target acquired - within minimum range", Log);
        Assert.Equal(Zombie.ZombieState.HuntingPlayer, z.currentState);
    }

    [Fact]
    public void AHuntingZombieGivesUpMoreThan60FromItsZone()
    {
        StartSoloWithoutItems();
        var z = SpawnZombie(0);
        Do("wait 2.1");
        var away = (z.transform.position - Zone.transform.position).normalized;
        Player.transform.position = z.transform.position + away * 55f;   // within its range, out of the zone
        z.PView.RPC("ChangeZombieState", PhotonTargets.All, 2, Player.GetComponent<PhotonView>().viewID, 0f);
        for (int i = 0; i < 60 && z.currentState == Zombie.ZombieState.HuntingPlayer; i++) Do("wait 0.25");
        Assert.Contains("Target lost - moved out of area of interest", Log);
        Assert.Equal(Zombie.ZombieState.Patrolling, z.currentState);
        Assert.InRange(Vector3.Distance(z.transform.position, Zone.WaypointsContainer.position), 59f, 62f);
    }

    [Fact]
    public void AHitZombieHuntsItsAttackerFasterAtNight()
    {
        StartSoloWithoutItems();
        var z = SpawnZombie(1);
        Do("wait 2.1");
        DayNightMan.instance.tod = 22f;
        Hit(z, 100);
        Assert.Equal(200f, z.currentHealth);
        Assert.Equal(Zombie.ZombieState.HuntingPlayer, z.currentState);
        Assert.Equal(Player.GetComponent<PhotonView>().viewID, z.TargetPlayerId);
        Assert.Equal(7.5f, z.agent.speed);
        Do("wait 0.1");
        Assert.Equal(Zombie.ZombieState.HuntingPlayer, z.currentState);
    }

    [Theory]
    [InlineData(12f, 13f, 15f)]     // by day it wakes 1 to 3 hours later
    [InlineData(22f, 22.25f, 22.75f)]   // at night a quarter to three quarters of an hour later
    [InlineData(23.8f, 0.25f, 0.75f)]   // past midnight
    public void AKilledZombiePaysOneCoinLiesDeadAndWakesByTheTimeOfDay(float tod, float earliest, float latest)
    {
        StartSoloWithoutItems();
        var z = SpawnZombie(3);
        Do("wait 2.1");
        DayNightMan.instance.tod = tod;
        int coins = aa.instance.ppzcoins;
        Hit(z, 120);
        Hit(z, 120);   // 60 left: no coin yet
        Assert.Equal(coins, aa.instance.ppzcoins);
        Hit(z, 120);
        Assert.Equal(coins + 1, aa.instance.ppzcoins);
        Do("wait 0.1");
        Assert.Equal(Zombie.ZombieState.Dead, z.currentState);
        Assert.False(z.agent.enabled);
        Assert.True(z.Animator.GetCurrentAnimatorStateInfo(0).IsName("Dead"));
        Hit(z, 120);   // a dead zombie takes no more hits and pays nothing
        Assert.Equal((coins + 1, -60f), (aa.instance.ppzcoins, z.currentHealth));

        DayNightMan.instance.tod = earliest - 0.01f;
        Do("wait 0.1");
        Assert.Equal(Zombie.ZombieState.Dead, z.currentState);
        DayNightMan.instance.tod = latest + 0.01f;
        Do("wait 0.1");
        Assert.Equal(Zombie.ZombieState.Idle, z.currentState);
        Assert.Equal((300f, true), (z.currentHealth, z.agent.enabled));
    }

    [Fact]
    public void G12_AnimalsRoamTheirAreaGetNervousAndFleeAsThePlayerComesNearAndAKilledRabbitLeavesMeatAndSinks()
    {
        StartSoloWithoutItems();
        Do("wait 1.2");
        var animals = Area.GetComponentsInChildren<Wildlife>();
        Assert.Equal(new[] { Wildlife.AnimalType.Rabbit, Wildlife.AnimalType.Stag }, animals.Select(a => a.Type).OrderBy(t => t));
        var bounds = Area.GetComponent<BoxCollider>().bounds;
        Assert.All(animals, a => Assert.True(bounds.Contains(a.transform.position) && Mathf.Abs(a.transform.position.y) < 0.01f));
        var rabbit = animals.Single(a => a.Type == Wildlife.AnimalType.Rabbit);
        Assert.Equal(Wildlife.MentalState.Calm, rabbit.CurrentState);

        Player.transform.position = rabbit.transform.position + new Vector3(15f, 1f, 0f);
        Do("wait 0.6");
        Assert.Equal(Wildlife.MentalState.Nervous, rabbit.CurrentState);
        Assert.Contains("Rabbit(Clone) to state -> Nervous", Log);
        Player.transform.position = rabbit.transform.position + new Vector3(5f, 1f, 0f);
        Do("wait 0.6");
        Assert.Equal(Wildlife.MentalState.Fleeing, rabbit.CurrentState);
        var from = rabbit.transform.position;
        Do("wait 1");
        Assert.InRange(Vector3.Distance(from, rabbit.transform.position), 1f, 6.1f);   // running (at 6) to a point 30-150 away

        // a melee hit kills it: it dies, lies 5 s, leaves one meat, sinks 5 s and is gone
        DamageMan.instance.hit("meleeHit", "hand-machete", 220, rabbit.transform.position, PhotonNetwork.player.ID, "player", rabbit.gameObject, rabbit.transform.position, Vector3.zero, 0f);
        Assert.Equal(Wildlife.MentalState.Dying, rabbit.CurrentState);
        var corpse = rabbit.transform.position;
        Do("wait 6.5");
        Assert.Equal(1, Meat);
        Assert.InRange(rabbit.transform.position.y, -1.5f, -0.01f);
        Do("wait 5");
        Assert.True(rabbit == null);
        Assert.Single(InvManager.instance.GetComponentsInChildren<ItemProps>(), m => Vector3.Distance(m.transform.position, corpse) < 1f);
    }

    [Fact]
    public void TheAreaSpawnsUpToMaxAnimalsOfEachKindAndAStagLeavesFourMeats()
    {
        StartSoloWithoutItems();
        Area.MinRespawnTime = Area.MaxRespawnTime = 0.5f;
        Do("wait 4.2");
        int Count(Wildlife.AnimalType t) => Area.GetComponentsInChildren<Wildlife>().Count(a => a.Type == t);
        Assert.Equal((3, 2), (Count(Wildlife.AnimalType.Rabbit), Count(Wildlife.AnimalType.Stag)));
        var stag = Area.GetComponentsInChildren<Wildlife>().First(a => a.Type == Wildlife.AnimalType.Stag);
        stag.PView.RPC("RegisterHit", PhotonTargets.MasterClient, 150);   // 200 health: not yet
        Assert.NotEqual(Wildlife.MentalState.Dying, stag.CurrentState);
        stag.PView.RPC("RegisterHit", PhotonTargets.MasterClient, 150);
        Assert.Equal(Wildlife.MentalState.Dying, stag.CurrentState);
        stag.PView.RPC("RegisterHit", PhotonTargets.MasterClient, 150);   // a dying stag dies once
        Do("wait 6.5");
        Assert.Equal(4, Meat);
        Assert.Equal((3, 2), (Count(Wildlife.AnimalType.Rabbit), Count(Wildlife.AnimalType.Stag)));
    }

    [Fact]
    public void OnAJoinedClientAFleeingAnimalAtItsTargetLeavesTheNextToTheMaster()
    {
        JoinFromTheList();
        var zone = Area.GetComponent<PhotonView>().viewID;
        var rabbit = Engine.Instantiate((GameObject)Resources.Load("Rabbit"), Area.transform.position, Quaternion.identity, c =>
            { var v = c.GetComponent<PhotonView>(); v.viewID = 990; v.instantiationData = new object[] { zone }; }).GetComponent<Wildlife>();   // the master's
        Do("wait 0.1");
        Engine.Call(rabbit, "ChangeAnimalState", (int)Wildlife.MentalState.Fleeing);
        Engine.Call(rabbit, "SetMovementTarget", null);
        Assert.DoesNotContain(PhotonServer.Sent, s => s.method == "SetMovementTarget");
    }
}
