// The creatures (zombies, wildlife): the zombie zone with its waypoints and the wildlife area, in the level as
// the scene holds them, and the "Zombie", "Rabbit" and "Stag" prefabs the master instantiates into them. Both lie a
// short walk from the player's spawn (zombies north-east, animals south-west), far enough that a player standing at
// the spawn is not noticed: zombies see 30 and always notice at 10, animals get nervous at 20 (rabbit) or 25 (stag).
using UnityEngine;

public static partial class Scenes
{
    #region Zombie zone: waypoints around its centre, the container its zombies join, its count
    static readonly Vector3 ZombieZoneCentre = new Vector3(50f, 1f, 50f);
    // at body height (the zombie's pivot is its body's centre, like the player's)
    static readonly Vector3[] ZombieWaypoints = { new Vector3(40, 1, 40), new Vector3(60, 1, 40), new Vector3(60, 1, 60), new Vector3(40, 1, 60) };
    const int ZombieCount = 3;

    #endregion

    #region Wildlife area: the box the animals spawn and roam in, how many of each and their respawn times
    static readonly Vector3 WildlifeCentre = new Vector3(-50f, 0f, -50f);
    static readonly Vector3 WildlifeSize = new Vector3(60f, 20f, 60f);
    static readonly int[] MaxAnimals = { 3, 2 };   // rabbits, stags (Wildlife.AnimalType)
    const float AnimalRespawnMin = 10f, AnimalRespawnMax = 20f;
    #endregion

    static partial void BuildLevelCreatures()
    {
        var zone = Make<ZombieAreaManager>("ZombieZone");
        zone.transform.position = ZombieZoneCentre;
        zone.PView = zone.gameObject.AddComponent<PhotonView>();
        zone.ZombiePrefabName = "Zombie";
        zone.ZombieCount = ZombieCount;
        zone.WaypointsContainer = Make("Waypoints", zone.transform).transform;
        for (int i = 0; i < ZombieWaypoints.Length; i++)
            Make("Waypoint" + (i + 1), zone.WaypointsContainer).transform.position = ZombieWaypoints[i];
        zone.ZombiesContainer = Make("Zombies", zone.transform).transform;

        // the area is a trigger box out of the rays' way; GetPointWithin casts down from its top onto "terrain"
        var wild = Make<WildlifeManager>("WildlifeArea", null, "Ignore Raycast");
        wild.transform.position = WildlifeCentre;
        var area = wild.GetComponent<BoxCollider>();
        area.size = WildlifeSize;
        area.isTrigger = true;
        wild.MaxAnimals = MaxAnimals;
        wild.MinRespawnTime = AnimalRespawnMin;
        wild.MaxRespawnTime = AnimalRespawnMax;
    }

    static partial void RegisterCreaturePrefabs()
    {
        Resources.Register("Zombie", Engine.BuildPrefab("Zombie", BuildZombiePrefab));
        Resources.Register("Rabbit", Engine.BuildPrefab("Rabbit", root => BuildAnimalPrefab(root, Wildlife.AnimalType.Rabbit, 0.5f, 20, 10, 50, 1.5f, 6f)));
        Resources.Register("Stag", Engine.BuildPrefab("Stag", root => BuildAnimalPrefab(root, Wildlife.AnimalType.Stag, 1.6f, 25, 12, 200, 2f, 8f)));
    }

    #region Zombie prefab: body, agent, animator states (ZombieSpawn on "Spawn"), weapon and network view
    static void BuildZombiePrefab(GameObject root)
    {
        root.layer = LayerMask.NameToLayer("zombie");
        root.tag = "zombie";
        var body = root.AddComponent<CapsuleCollider>();   // what guns and fists hit
        body.radius = 0.5f;
        var agent = root.AddComponent<NavMeshAgent>();
        var view = root.AddComponent<PhotonView>();

        // The states follow the "state" parameter (Zombie.ZombieState: 0 idle, 1 patrol, 2 hunt, 3 dead). A new zombie
        // rises in "Spawn" (it leaves at its end); a hunt starts "Alerted" (the zombie turns to its target), then chases,
        // and attacks within reach; a dead one lies until woken (state 0).
        var anim = root.AddComponent<Animator>();
        anim.AddState("Spawn", 2f, new ZombieSpawn());
        anim.AddState("Idle");
        anim.AddState("Walk");
        anim.AddState("Alerted", 1f);
        anim.AddState("Chase");
        anim.AddState("Attack");
        anim.AddState("Dead", 2f);
        anim.AddTransition("Spawn", "Idle");
        System.Func<Animator, bool> State(int s) => a => a.GetInteger("state") == s;
        foreach (var from in new[] { "Idle", "Walk", "Alerted", "Chase", "Attack" })
        {
            anim.AddTransition(from, "Dead", State(3));
            if (from != "Idle") anim.AddTransition(from, "Idle", State(0));
            if (from != "Walk") anim.AddTransition(from, "Walk", State(1));
            if (from == "Idle" || from == "Walk") anim.AddTransition(from, "Alerted", State(2));
        }
        anim.AddTransition("Alerted", "Chase");
        anim.AddTransition("Chase", "Attack", a => a.GetFloat("distanceToTarget") < 1.5f);
        anim.AddTransition("Attack", "Chase", a => a.GetFloat("distanceToTarget") >= 1.5f);
        anim.AddTransition("Dead", "Idle", State(0));

        var z = root.AddComponent<Zombie>();
        z.agent = agent;
        z.PView = view;
        z.Animator = anim;
        z.Type = Zombie.ZombieType.Infected;
        z.MaxHealth = 300;
        z.currentHealth = 300;
        z.TargetGainAlwaysDistanceSqr = 10 * 10;
        z.TargetGainMaxDistanceSqr = 30 * 30;
        z.TargetMaxDistanceFromPatrolAreaSqr = 60 * 60;

        // the hands' reach in front of the body, out of the rays' way
        var weapon = Make<SphereCollider>("ZombieWeapon", root.transform, "Ignore Raycast");
        weapon.isTrigger = true;
        weapon.radius = 0.5f;
        weapon.center = new Vector3(0f, 0f, 0.6f);
        var w = weapon.gameObject.AddComponent<ZombieWeapon>();
        w.collider = weapon;
        w.parentZombie = z;
    }
    #endregion

    #region Animal prefabs: a controller standing on the ground, animator states, Wildlife's distances and speeds
    static void BuildAnimalPrefab(GameObject root, Wildlife.AnimalType type, float height, int nervous, int fleeing, int health, float walk, float run)
    {
        root.layer = LayerMask.NameToLayer("animal");
        root.AddComponent<PhotonView>();
        var cc = root.AddComponent<CharacterController>();   // pivot at the feet
        cc.height = height;
        cc.radius = height / 2f;
        cc.center = new Vector3(0f, height / 2f, 0f);
        var anim = root.AddComponent<Animator>();
        foreach (var state in new[] { "Idle", "Walk", "Run", "Nervous", "Death" }) anim.AddState(state);
        var life = root.AddComponent<Wildlife>();
        life.Type = type;
        life.NervousDistance = nervous;
        life.FleeingDistance = fleeing;
        life.Health = health;
        life.StateRetainTimer = 5f;
        life.WalkSpeed = walk;
        life.RunSpeed = run;
    }
    #endregion
}
