// Gathering, crafting and placing: the CraftTree with its recipes and the world's resources, the areas that
// give abilities, the crafting menu, the two popups, and the PlacedItem prefab with the placed fire's effect.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using T = CraftItem.Type;

public static partial class Scenes
{
    #region Recipes: the CraftTree's definitions, one CraftItem each
    // PropLink is the item group the backpack holds; time is the seconds to make it (to gather one unit of a resource);
    // tool is what gathering it takes in hand (None: bare hands); needs are the ingredients and the abilities a recipe
    // asks for. Items with no ingredients are not made but gathered or found (raw meat: from animals).
    static readonly (T type, string prop, string title, int time, string adverb, T tool, (T, int)[] needs, AbilityArea.Ability[] abilities, string about)[] CraftTable = {
        (T.None, "", "Bare hands", 0, "", T.None, new (T, int)[0], new AbilityArea.Ability[0], ""),
        (T.Wood, "reso-wood", "Wood", 2, "Chopping", T.Axe, new (T, int)[0], new AbilityArea.Ability[0], "Logs from a tree"),
        (T.Stone, "reso-stone", "Stone", 2, "Collecting", T.None, new (T, int)[0], new AbilityArea.Ability[0], "Stones from the rocks"),
        (T.Reeds, "reso-reeds", "Reeds", 1, "Cutting", T.None, new (T, int)[0], new AbilityArea.Ability[0], "Reeds from the shore"),
        (T.Fish, "food-fish", "Fish", 3, "Fishing", T.FishingRod, new (T, int)[0], new AbilityArea.Ability[0], "A fresh fish"),
        (T.RawMeat, "food-meatsm", "Raw meat", 0, "", T.None, new (T, int)[0], new AbilityArea.Ability[0], "Meat from an animal"),
        (T.Axe, "hand-hatchet", "Axe", 4, "Making", T.None, new[] { (T.Stone, 2), (T.Reeds, 2) }, new AbilityArea.Ability[0], "Chops trees"),
        (T.Pickaxe, "hand-pickaxe", "Pickaxe", 6, "Making", T.None, new[] { (T.Wood, 2), (T.Stone, 3) }, new AbilityArea.Ability[0], "A heavy tool"),
        (T.SmallFire, "reso-smallfire", "Small fire", 5, "Building", T.None, new[] { (T.Wood, 3), (T.Stone, 2) }, new AbilityArea.Ability[0], "A fire to cook on; burns 30 seconds"),
        (T.Rope, "reso-rope", "Rope", 3, "Twisting", T.None, new[] { (T.Reeds, 3) }, new AbilityArea.Ability[0], "Rope of reeds"),
        (T.FishingRod, "hand-fishingrod", "Fishing rod", 5, "Making", T.None, new[] { (T.Wood, 1), (T.Rope, 1) }, new AbilityArea.Ability[0], "Catches fish"),
        (T.TastySteak, "food-steak", "Tasty steak", 4, "Cooking", T.None, new[] { (T.RawMeat, 1) }, new[] { AbilityArea.Ability.Fire }, "Meat cooked on a fire"),
        (T.FishFillet, "food-fillet", "Fish fillet", 3, "Filleting", T.None, new[] { (T.Fish, 1) }, new[] { AbilityArea.Ability.Water, AbilityArea.Ability.Fire }, "Cleaned at the water, grilled on a fire"),
    };

    // The new items' "Prefabs Inventory" groups (armour, damage, health, food, energy as ItemTable has them): only the
    // fire is placed; the raw materials stay in the backpack (not useable).
    static readonly (string group, float armour, float damage, int health, float food, float energy)[] CraftItemTable = {
        ("reso-wood", 0, 0, 0, 0, 0), ("reso-stone", 0, 0, 0, 0, 0), ("reso-reeds", 0, 0, 0, 0, 0), ("reso-rope", 0, 0, 0, 0, 0),
        ("reso-smallfire", 0, 0, 0, 0, 0), ("hand-fishingrod", 0, 40, 0, 0, 0),
        ("food-steak", 0, 0, 60, 50, 10), ("food-fish", 0, 0, 5, 10, 0), ("food-fillet", 0, 0, 40, 35, 5),
    };
    const int SmallFireLifetime = 30;

    // The world's resources: what each gives and how many; they lie north of the player spawns, within reach of both.
    static readonly (string name, T produces, int remaining, Vector3 at)[] ResourceTable = {
        ("Tree", T.Wood, 6, new Vector3(-1.5f, 0, 10)), ("Rocks", T.Stone, 8, new Vector3(1.5f, 0, 10)),
        ("Reeds", T.Reeds, 6, new Vector3(0, 0, 12)), ("FishingSpot", T.Fish, 3, new Vector3(0, 0, 8)),
    };
    const float GatherReachSqr = 225f, GatherEffortPerSecond = 2f;
    #endregion

    #region Prefabs: the new items, the PlacedItem and the fire's effect
    static GameObject fireEffect;

    static partial void RegisterCraftingPrefabs()
    {
        foreach (var item in CraftItemTable)
            Resources.Register("Prefabs Inventory/" + item.group, Engine.BuildPrefab(item.group, root =>
            {
                BuildItemPrefab(root, item);
                var props = root.GetComponent<ItemProps>();
                props.Useable = !item.group.StartsWith("reso-") || item.group == "reso-smallfire";
                if (item.group == "reso-smallfire") props.Lifetime = SmallFireLifetime;
            }));

        // PhotonNetwork.Instantiate("PlacedItem"): the placed item with its lifetime slider above it
        Resources.Register("PlacedItem", Engine.BuildPrefab("PlacedItem", root =>
        {
            var placed = root.AddComponent<PlacedItem>();
            placed.PView = root.AddComponent<PhotonView>();
            placed.Canvas = Make("Canvas", root.transform);
            placed.LifetimeSlider = Bar("LifetimeSlider", placed.Canvas.transform, 1f, 0f);
        }));

        // a fire's warmth: its trigger gives the Fire ability to the player near it
        fireEffect = Engine.BuildPrefab("FireEffect", root =>
        {
            root.layer = LayerMask.NameToLayer("Map Zones");
            var warmth = root.AddComponent<SphereCollider>();
            warmth.isTrigger = true;
            warmth.radius = 3f;
            root.AddComponent<AbilityArea>().ability = AbilityArea.Ability.Fire;
            root.AddComponent<ParticleSystem>();
            root.AddComponent<Light>();
        });
    }
    #endregion

    #region Level: the CraftTree, the ability areas, the crafting menu and the popups
    static partial void BuildLevelCrafting()
    {
        // the CraftTree: its recipes and the world's resources, each read from its children at Start
        var tree = Make<CraftTree>("CraftTree");
        tree.definitions = Make("Definitions", tree.transform);
        tree.worldResources = Make("WorldResources", tree.transform);
        foreach (var r in CraftTable)
        {
            var def = Make<CraftItem>("craft-" + r.type, tree.definitions.transform);
            def.ItemType = r.type;
            def.PropLink = r.prop;
            def.Title = r.title;
            def.Description = r.about;
            def.BaseConstructionTime = r.time;
            def.CreationAdverb = r.adverb;
            def.ExtractionRequirement = r.tool;
            def.Dependencies = r.needs.Select(n => new CraftItem.CraftItemDependency { Type = n.Item1, Amount = n.Item2 }).ToArray();
            def.CreationRequirements = r.abilities;
            def.Icon = new Sprite { name = r.prop };
        }
        foreach (var r in ResourceTable)
        {
            var go = Make(r.name, tree.worldResources.transform, "staticobjects");
            go.transform.position = r.at + Vector3.up * 0.5f;
            go.AddComponent<BoxCollider>();
            go.AddComponent<PhotonView>();
            var res = go.AddComponent<CraftWorldResource>();
            res.ResourceProduced = r.produces;
            res.Remaining = r.remaining;
            res.gatherRadiusSqr = GatherReachSqr;
            res.GatherEffortPerSecond = GatherEffortPerSecond;
            res.RenderingAvailable = Make<MeshRenderer>("Available", go.transform).gameObject;
            res.RenderingUnavailable = Make<MeshRenderer>("Depleted", go.transform).gameObject;
            PointerTrigger(go, EventTriggerType.PointerClick, res, "OnPointerClick");
        }

        // the areas giving abilities, a short walk from the spawns: the pond's edge by the resources (Water) and a
        // campfire beside it (Fire)
        var pond = Make<BoxCollider>("Pond", null, "Map Zones");
        pond.isTrigger = true;
        pond.size = new Vector3(10f, 4f, 8f);
        pond.transform.position = new Vector3(0f, 1f, 10f);
        pond.gameObject.AddComponent<AbilityArea>().ability = AbilityArea.Ability.Water;
        var camp = Object.Instantiate(fireEffect, new Vector3(-6f, 1f, 10f), Quaternion.identity);
        camp.name = "Campfire";

        // placing: the fire's effect
        Level.placeItem.ItemEffects = new[] { new PlaceItem.PlacedItemEffects { PropLink = "reso-smallfire", EffectPrefab = fireEffect } };

        BuildCraftingMenu();
        BuildCraftingPopups();
    }

    // the crafting menu (BtnCraft opens it): recipe toggles, the selected recipe's ingredient and ability rows, Create
    static void BuildCraftingMenu()
    {
        var menu = Make<UI_Crafting>("CraftingMenu", Level.menus.transform);
        menu.Type = UI_Menu.MenuType.Crafting;
        var t = menu.transform;
        menu.CraftItemsContent = Make("Recipes", t).transform;
        menu.itemsGroup = menu.CraftItemsContent.gameObject.AddComponent<ToggleGroup>();
        menu.CraftItemDependenciesContent = Make("Ingredients", t).transform;
        menu.CraftItemAbilityContent = Make("Abilities", t).transform;
        menu.itemDescription = Label("CraftDescription", t);
        menu.progressSlider = Bar("CraftProgress", t, 1f, 0f);
        menu.CreateButton = Button("BtnCreate", t, menu, "OnCraftClick");
        Label("CreateText", menu.CreateButton.transform);
        menu.CancelButton = Button("BtnCancelCraft", t, menu, "OnCancelClick");
        Label("CancelText", menu.CancelButton.transform);
        menu.CloseButton = Button("BtnCloseCrafting", t, menu, "OnClose");

        menu.CraftItemPrefab = Engine.BuildPrefab("Recipe", root =>
        {
            var toggle = root.AddComponent<Toggle>();
            var row = root.AddComponent<UI_CraftableItem>();
            row.itemName = Label("RecipeTitle", root.transform);
            row.itemIcon = Make<Image>("RecipeIcon", root.transform);
            toggle.onValueChanged.AddPersistentListener(row, "OnToggle");
        });
        menu.CraftItemDependencyPrefab = Engine.BuildPrefab("Ingredient", root =>
        {
            var row = root.AddComponent<UI_CraftableItemDepdency>();
            row.itemName = Label("IngredientName", root.transform);
            row.itemCount = Label("IngredientCount", root.transform);
        });
        menu.CraftItemAbilityPrefab = Engine.BuildPrefab("AbilityRow", root =>
        {
            var row = root.AddComponent<UI_CraftableItemDependencyAbility>();
            row.hasIcon = Label("AbilityMet", root.transform, "ability met").gameObject;
            row.hasNotIcon = Label("AbilityMissing", root.transform, "ability missing").gameObject;
        });
    }

    // the popups, under UI (which registers them) and outside the menus' canvas group (a popup makes it uninteractable)
    static void BuildCraftingPopups()
    {
        var ui = Level.ui.transform;
        var gather = Make<UI_PopupGathering>("PopupGathering", ui);
        gather.Type = UI_Popup.PopupType.Gathering;
        var g = gather.transform;
        gather.icon = Make<Image>("GatherIcon", g);
        gather.actionDescription = Label("GatherAction", g);
        gather.collectionInfo = Label("GatherCollected", g);
        gather.remainingResources = Label("GatherRemaining", g);
        gather.collectionProgress = Bar("GatherProgress", g, 1f, 0f);
        Button("BtnStopGathering", g, gather, "OnStopClick");

        var tool = Make<UI_PopupRequiredTool>("PopupRequiredTool", ui);
        tool.Type = UI_Popup.PopupType.RequiredTool;
        tool.PopupSubtitle = Label("RequiredToolText", tool.transform, "TOOL REQUIRED");
        tool.PopupTitle = Label("RequiredToolTitle", tool.transform);
        tool.icon = Make<Image>("RequiredToolIcon", tool.transform);
    }
    #endregion
}
