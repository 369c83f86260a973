// The Resources prefabs (Resources.Load by the path the code names) and the game data they carry.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    static void RegisterPrefabs()
    {
        // ---- the player: PhotonNetwork.Instantiate("Player") ----
        Resources.Register("Player", Engine.BuildPrefab("Player", BuildPlayerPrefab));

        // ---- inventory items: "Prefabs Inventory/<group>", one per group of GameData's ItemTable ----
        foreach (var item in ItemTable)
            Resources.Register("Prefabs Inventory/" + item.group, Engine.BuildPrefab(item.group, root => BuildItemPrefab(root, item)));
        RegisterCraftingPrefabs();
        RegisterCreaturePrefabs();
        RegisterCarPrefabs();
        RegisterChatPrefabs();
    }

    // The prefabs each job adds, in its own file (Crafting.cs, Creatures.cs, Cars.cs, Chat.cs).
    static partial void RegisterCraftingPrefabs();
    static partial void RegisterCreaturePrefabs();
    static partial void RegisterCarPrefabs();
    static partial void RegisterChatPrefabs();

    #region Player prefab: the body, its clothes, hands, cameras' focus and the network parts
    // The pivot is the body's centre: the controller spans 1 below and above it, so it stands 1 above the ground.
    static void BuildPlayerPrefab(GameObject root)
    {
        root.layer = LayerMask.NameToLayer("player");
        root.tag = "Player";
        var cc = root.AddComponent<CharacterController>();
        cc.height = 2f;
        cc.radius = 0.4f;
        cc.stepOffset = 0.5f;   // over the items lying about, tilted or two on top of each other
        var body = root.AddComponent<Rigidbody>();
        body.isKinematic = true;
        body.useGravity = false;
        root.AddComponent<CapsuleCollider>();
        root.AddComponent<PhotonView>();
        root.AddComponent<AudioListener>();
        root.AddComponent<PhotonVoiceRecorder>();
        root.AddComponent<PhotonVoiceSpeaker>();

        // the model: the Animation the legacy clips play on, the spine, the hands and one mesh per wearable group
        var model = Make<Animation>("model", root.transform);
        var spine = Make("spine", model.transform);
        spine.transform.localPosition = new Vector3(0, 0.4f, 0);
        Make<MeshRenderer>("BodyHead", spine.transform).transform.localPosition = new Vector3(0, 0.5f, 0);
        var weapon = Make("weapon", spine.transform);
        weapon.transform.localPosition = new Vector3(0.3f, 0, 0.3f);
        var hands = new[] { "leftHandTrigger", "rightHandTrigger" }.Select(name =>
        {
            var hand = Make<SphereCollider>(name, spine.transform, "handtriggers");
            hand.isTrigger = true;
            hand.radius = 0.15f;
            hand.transform.localPosition = new Vector3(name.StartsWith("left") ? -0.2f : 0.2f, 0, 0.6f);   // a punch's reach
            hand.gameObject.AddComponent<punchTrigger>();
            return hand.gameObject;
        }).ToArray();
        foreach (var group in ItemTable.Select(i => i.group).Where(IsWearable).Append("turd"))
            Make<MeshRenderer>(group, model.transform);

        var focus = Make("CamFocus", root.transform);
        focus.transform.localPosition = new Vector3(0, 0.8f, 0);
        var remote = Make<CapsuleCollider>("remoteCollider", root.transform);
        Make<BoxCollider>("playerCarCollider", root.transform, "playercarcollider").isTrigger = true;   // its own layer, as DamageMan reads it
        Make<MeshRenderer>("talkingIcon", root.transform).gameObject.AddComponent<HighlightRecorder>();
        Make<MeshRenderer>("speakingIcon", root.transform).gameObject.AddComponent<HighlightSpeaker>();
        var mapIcon = Make<UnityEngine.UI.Image>("MinimapIcon", root.transform);   // on the minimap: white for oneself, else grey, green for a friend
        mapIcon.gameObject.AddComponent<MinimapIconPlayer>().parentPlayer = root;

        var anims = root.AddComponent<PlayerAnimations>();
        anims.playerModel = model.transform;
        anims.topSpineBone = spine.transform;
        anims.punchLeftAnimation = AnimClip("punchLeft", 0.6f);
        anims.punchRightAnimation = AnimClip("punchRight", 0.6f);
        anims.hitAnimation = AnimClip("hit", 0.8f);
        anims.recoilAnimation = AnimClip("recoil", 0.3f);
        foreach (var clip in new[] { anims.punchLeftAnimation, anims.punchRightAnimation, anims.hitAnimation, anims.recoilAnimation })
            model.AddClip(clip, clip.name);   // the model's Animation holds these clips, so they last their lengths

        var move = root.AddComponent<LocalPlayerMove>();
        move.enabled = false;   // GameManager.initPlayer enables the local player's own; others' copies stay off
        move.jumpSpeed = 12f;   // against moveplayer's gravity of about 50 a second: a jump of about 1.4 up, half a second
        move.campivot = focus;
        move.spineRotateBone = spine;
        move.leftHandTrigger = hands[0];
        move.rightHandTrigger = hands[1];

        var net = root.AddComponent<NetworkPlayerMove>();
        net.remoteCollider = remote.gameObject;
        net.weaponBone = weapon;
        root.AddComponent<playerCollisions>();
        root.AddComponent<playerBounds>();
    }

    static bool IsWearable(string group) => new[] { "head-", "face-", "tops-", "legs-", "feet-" }.Any(group.StartsWith);

    static AnimationClip AnimClip(string name, float length) => new AnimationClip { name = name, length = length };
    #endregion

    #region Inventory item prefab: a small body on layer "inventory" with its ItemProps
    static void BuildItemPrefab(GameObject root, (string group, float armour, float damage, int health, float food, float energy) item)
    {
        root.layer = LayerMask.NameToLayer("inventory");
        root.AddComponent<Rigidbody>();
        root.AddComponent<BoxCollider>().size = new Vector3(0.25f, 0.25f, 0.25f);   // under stepOffset: the player steps over it
        root.AddComponent<MeshRenderer>();
        var props = root.AddComponent<ItemProps>();
        props.icon = new Sprite { name = item.group };
        props.armourProvided = item.armour;
        props.damageDone = item.damage;
        props.healthIncrease = item.health;
        props.foodIncrease = item.food;
        props.energyIncrease = item.energy;
        props.Useable = true;
        props.Droppable = !DefaultClothes.Contains(item.group);
        if (item.group.StartsWith("hand-") && !item.group.StartsWith("hand-gun")) root.AddComponent<meleeTrigger>();   // a melee tool hits with its trigger
        if (item.group.StartsWith("hand-gun"))
        {
            props.firepoint = Make("firepoint", root.transform);
            props.firepoint.transform.localPosition = new Vector3(0, 0.05f, 0.6f);
        }
    }
    #endregion
}
