// The game data the level and the prefabs carry, in its plainest form: short tables, one region per part (add a part
// as a region of its own). Prefabs.cs and LevelScene.cs read them.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    #region Items (start, pick-up, inventory, shop): every item group the code names
    // One "Prefabs Inventory/<group>" prefab each, with its ItemProps: armour (0-100, worn), damage (held),
    // health/food/energy (eaten, drunk or taken). All are useable and droppable but the default clothes (tshirt,
    // jeans, runners), which the backpack never holds. Guns get a firepoint; "hand-" groups not guns are melee tools.
    static readonly (string group, float armour, float damage, int health, float food, float energy)[] ItemTable = {
        // guns
        ("hand-gunm24", 0, 400, 0, 0, 0), ("hand-gunm24nskull", 0, 450, 0, 0, 0), ("hand-gunm24electrovibe", 0, 430, 0, 0, 0),
        ("hand-gunm24sweetleaf", 0, 420, 0, 0, 0), ("hand-guncarbine", 0, 150, 0, 0, 0), ("hand-guncarbinemg", 0, 170, 0, 0, 0),
        ("hand-gunautosniper", 0, 350, 0, 0, 0), ("hand-gunak47", 0, 120, 0, 0, 0), ("hand-gunnew", 0, 130, 0, 0, 0),
        // melee tools
        ("hand-hatchet", 0, 200, 0, 0, 0), ("hand-pickaxe", 0, 180, 0, 0, 0), ("hand-pipe", 0, 120, 0, 0, 0),
        ("hand-wrench", 0, 140, 0, 0, 0), ("hand-crowbar", 0, 130, 0, 0, 0), ("hand-machete", 0, 220, 0, 0, 0),
        ("hand-rollingpin", 0, 80, 0, 0, 0),
        // clothes
        ("head-armyhelmet", 20, 0, 0, 0, 0), ("head-booniehat", 5, 0, 0, 0, 0), ("head-cowboyhat", 5, 0, 0, 0, 0),
        ("head-baseballcap", 5, 0, 0, 0, 0), ("head-heavyhelmet", 30, 0, 0, 0, 0),
        ("face-gasmask", 10, 0, 0, 0, 0), ("face-anonmask", 5, 0, 0, 0, 0), ("face-raybans", 2, 0, 0, 0, 0),
        ("face-aviators", 2, 0, 0, 0, 0), ("face-bandana", 3, 0, 0, 0, 0), ("face-blackmask", 8, 0, 0, 0, 0),
        ("face-greenmask", 8, 0, 0, 0, 0),
        ("tops-suit", 5, 0, 0, 0, 0), ("tops-firemancoat", 15, 0, 0, 0, 0), ("tops-leatherjacket", 12, 0, 0, 0, 0),
        ("tops-hoodie", 8, 0, 0, 0, 0), ("tops-tacshirt", 15, 0, 0, 0, 0), ("tops-checkshirt", 4, 0, 0, 0, 0),
        ("tops-heavygear", 30, 0, 0, 0, 0), ("tops-camohoodie", 10, 0, 0, 0, 0), ("tops-blackassault", 25, 0, 0, 0, 0),
        ("tops-tshirt", 0, 0, 0, 0, 0),
        ("legs-bluejeans", 5, 0, 0, 0, 0), ("legs-greencargo", 10, 0, 0, 0, 0), ("legs-tacpants", 15, 0, 0, 0, 0),
        ("legs-heavypants", 25, 0, 0, 0, 0), ("legs-blackcargo", 15, 0, 0, 0, 0), ("legs-jeans", 0, 0, 0, 0, 0),
        ("feet-beigeworkboots", 8, 0, 0, 0, 0), ("feet-loafers", 2, 0, 0, 0, 0), ("feet-camoworkboots", 10, 0, 0, 0, 0),
        ("feet-runners", 0, 0, 0, 0, 0),
        // food, drinks, meds
        ("food-chips", 0, 0, 0, 20, 5), ("food-soup", 0, 0, 50, 35, 5), ("food-orange", 0, 0, 0, 15, 10),
        ("food-meatsm", 0, 0, 20, 25, 0),
        ("drnk-water", 0, 0, 0, 5, 20), ("drnk-soda", 0, 0, 0, 5, 25),
        ("meds-bandage", 0, 0, 200, 0, 0), ("meds-vitamins", 0, 0, 100, 0, 10), ("meds-painkillers", 0, 0, 300, 0, 0),
        // extras: +50 ammo, +50 fuel, another backpack
        ("xtra-ammo", 0, 0, 0, 0, 0), ("xtra-fuel", 0, 0, 0, 0, 0), ("xtra-bag", 0, 0, 0, 0, 0),
    };
    static readonly string[] DefaultClothes = { "tops-tshirt", "legs-jeans", "feet-runners" };
    #endregion

    #region Shop: the in-game shop's groups and the item groups each offers (InvManager's getItemCost prices them;
    // the weapons in name order, as the scene's Weapons Container sorts them)
    static readonly (string group, string[] items)[] ShopTable = {
        ("weapons", new[] { "hand-gunak47", "hand-gunautosniper", "hand-guncarbine", "hand-guncarbinemg", "hand-gunm24",
            "hand-gunm24electrovibe", "hand-gunm24nskull", "hand-gunm24sweetleaf", "hand-gunnew", "hand-hatchet" }),
        ("clothing", new[] { "tops-blackassault", "legs-blackcargo", "feet-camoworkboots", "head-heavyhelmet", "tops-heavygear", "legs-heavypants" }),
        ("foodmeds", new[] { "food-soup", "drnk-water", "meds-bandage", "meds-painkillers" }),
        ("extra", new[] { "xtra-ammo", "xtra-fuel", "xtra-bag" }),
    };
    #endregion

    #region Guns: GameManager.GunProps; the first GunName the held item's name contains counts, so longer first
    static readonly GameManager.GunProperties[] GunTable = {
        GunRow("gunm24nskull", 1.5f, 450, 8, true), GunRow("gunm24electrovibe", 1.5f, 430, 8, true),
        GunRow("gunm24sweetleaf", 1.5f, 420, 8, true), GunRow("gunm24", 1.5f, 400, 8, true),
        GunRow("guncarbinemg", 0.25f, 170, 3, true), GunRow("guncarbine", 0.3f, 150, 3, true),
        GunRow("gunautosniper", 0.8f, 350, 6, true), GunRow("gunak47", 0.12f, 120, 2, false), GunRow("gunnew", 0.1f, 130, 2, false),
    };
    static GameManager.GunProperties GunRow(string name, float cooldown, float damage, float recoil, bool semiAuto) =>
        new GameManager.GunProperties { GunName = name, FireCooldown = cooldown, BaseDamage = damage, recoil = recoil, semiAuto = semiAuto };
    #endregion

    #region Spawn markers (start, cars): SpawnMan's tagged markers on the ground (its top is y = 0)
    // players: 5 off the item markers' lines, so the three starting items are the only ones near a new player
    static readonly Vector3[] PlayerSpawns = { new Vector3(0, 0, 0), new Vector3(10, 0, 10) };
    // items: a grid of 8 x 8 markers 10 apart, so the ~190 items the master spawns lie a few to a marker
    static readonly Vector3[] ItemSpawns = Enumerable.Range(0, 64).Select(i => new Vector3(i % 8 * 10 - 35, 0, i / 8 * 10 - 35)).ToArray();
    // cars: each marker about 12 from both player markers, a short walk from either (the master picks one per car)
    static readonly Vector3[] CarSpawns = { new Vector3(12, 0, -2), new Vector3(-2, 0, 12) };
    #endregion

    #region Day and night: DayNightMan's hours of game time per real second
    const float DayRate = 0.02f, SunsetRate = 0.01f, NightRate = 0.04f;
    #endregion
}
