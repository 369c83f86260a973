// Gathering, crafting, placing: each job through the example's level, then the rules they rest on (tool,
// reach, what stops gathering or a craft, the ability areas, where an item can be placed).
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test starts a fresh solo game through Play, which writes the saved inventory keys before
/// Boot. The helpers then read the backpack list, the player's transform and resources found by
/// object name.
/// </summary>
public class CraftingTests : World
{
    /// <summary>The solo game from the menu, past the intro (the HUD's buttons shown), with these saved items.</summary>
    void Play(string hand = "", params string[] backpack)
    {
        // Backpack entries go to ppinvs0, ppinvs1 and so on in argument order. The hand key is
        // always written, as an empty string by default, so no hand item is left over from other
        // saved values.
        for (int i = 0; i < backpack.Length; i++) PlayerPrefs.SetString("ppinvs" + i, backpack[i]);
        PlayerPrefs.SetString("ppinvHand", hand);
        Boot();
        Do("click btnMenuSolo");
        Do("click btnSolo");
        Do("wait 2.6");
    }

    /// <summary>
    /// Counts backpack entries whose part before the colon is the group, whatever their id. The
    /// colon in the match keeps reso-stone from also counting a longer name such as reso-stones:x.
    /// </summary>
    static int Held(string group) => aa.instance.ppinvs.Count(i => i.StartsWith(group + ":"));
    static Transform Player => LocalPlayerMove.Instance.transform;
    static CraftWorldResource Resource(string name) => GameObject.Find(name).GetComponent<CraftWorldResource>();
    /// <summary>
    /// Gives each item an id from its position, so a repeated group still gets distinct names.
    /// Items("reso-stone", "reso-stone") yields reso-stone:a0 and reso-stone:a1.
    /// </summary>
    static string[] Items(params string[] groups) => groups.Select((g, i) => g + ":a" + i).ToArray();

    [Fact]
    public void G13_TappingAResourceAsksForItsToolOrGathersItIntoTheBackpack()
    {
        Play();
        Do("tap Tree");
        Assert.Contains("text RequiredToolTitle: Axe", Do("look"));
        // A little over two seconds is enough for the required-tool popup to close by itself
        // before the next tap.
        Do("wait 2.05");
        Assert.Null(UI.Instance.ActivePopup);

        float energy = PlayerManager.instance.energy;
        Do("tap Rocks");
        var look = Do("look PopupGathering");
        Assert.Contains("text GatherAction: Collecting", look);
        Assert.Contains("text GatherRemaining: 8", look);
        // One stone arrives within about 2 s. The remaining count drops from 8 to 7, and the first
        // backpack key is saved with it at once.
        Do("wait 2.1");
        look = Do("look PopupGathering");
        Assert.Contains("text GatherCollected: 1", look);
        Assert.Contains("text GatherRemaining: 7", look);
        Assert.Equal(1, Held("reso-stone"));
        Assert.Equal("reso-stone", PlayerPrefs.GetString("ppinvs0").Split(':')[0]);
        Assert.InRange(energy - PlayerManager.instance.energy, 2.5f, 4.5f);   // 2 a second, less what food gives back
        Do("click BtnStopGathering");
        Assert.Null(UI.Instance.ActivePopup);
        // Stopping keeps what was gathered and leaves the resource at 7, not back at 8.
        Assert.Equal(7, Resource("Rocks").Remaining);
    }

    [Fact]
    public void GatheringTakesTheToolInHandAndStopsOnMovingLowEnergyOrAnEmptyResource()
    {
        // The hatchet in the hand slot lets the Tree be gathered. With an empty hand, the first
        // test only got the Axe prompt.
        Play("hand-hatchet:ab12");
        Do("tap Tree");   // the tool in hand: gathering
        Assert.Same(UI.Instance.GetPopup<UI_Popup>(UI_Popup.PopupType.Gathering), UI.Instance.ActivePopup);
        Do("wait 0.1");
        // A 1.2 unit step while gathering ends it within 0.1 s.
        Player.position += new Vector3(1.2f, 0, 0);
        Do("wait 0.1");
        Assert.Null(UI.Instance.ActivePopup);

        Do("tap Reeds");
        // Energy this low stops gathering within 0.1 s and shows the low-energy notice. It is set
        // back to 50 so the later taps can gather.
        PlayerManager.instance.energy = 0.02f;
        Do("wait 0.1");
        Assert.Null(UI.Instance.ActivePopup);
        Assert.True(hud.instance.notEnoughEnergy.activeSelf);
        PlayerManager.instance.energy = 50f;

        var reeds = Resource("Reeds");
        reeds.Remaining = 1;   // the last unit: then the popup closes and the resource shows depleted
        Do("tap Reeds");
        // The single reed is collected within 1.1 s.
        Do("wait 1.1");
        Assert.Null(UI.Instance.ActivePopup);
        Assert.Equal(1, Held("reso-reeds"));
        Assert.False(reeds.RenderingAvailable.activeSelf);
        Assert.True(reeds.RenderingUnavailable.activeSelf);
        // Besides the depleted model, the collider is switched off.
        Assert.False(reeds.GetComponent<Collider>().enabled);

        Player.position = new Vector3(40f, 1f, 40f);   // out of reach: nothing
        Do("tap Rocks");
        Assert.Null(UI.Instance.ActivePopup);
    }

    [Fact]
    public void G14_CraftingAnAxeAddsItConsumesTheIngredientsAndSaves()
    {
        // Three stones and two reeds against an axe that needs two of each. After crafting, one
        // stone and no reeds are left, which the later checks rely on.
        Play("", Items("reso-stone", "reso-stone", "reso-stone", "reso-reeds", "reso-reeds"));
        Do("click BtnCraft");
        var look = Do("look CraftingMenu");
        // The 18 characters skipped are the length of "text RecipeTitle: ". The titles are
        // compared in display order.
        Assert.Equal(new[] { "Axe", "Pickaxe", "Small fire", "Rope", "Fishing rod", "Tasty steak", "Fish fillet" },
            look.Where(l => l.StartsWith("text RecipeTitle: ")).Select(l => l.Substring(18)));
        Assert.Contains("text IngredientCount: 3/2", look);
        Assert.Contains("text IngredientCount: 2/2", look);
        // Every ingredient count is green while the recipe can be made. The last one, the reeds,
        // turns red once they run short.
        Assert.All(GameObject.Find("Ingredients").GetComponentsInChildren<UI_CraftableItemDepdency>(), d => Assert.Equal(Color.green, d.itemCount.color));
        Assert.Contains("text CreateText: CREATE - 4 seconds", look);
        Do("click BtnCreate");
        Do("wait 2");
        look = Do("look CraftingMenu");
        Assert.Contains("text CancelText: Making... - Cancel", look);
        // Halfway through the 4 s craft, the progress starts with 0.4 or 0.5. That covers roughly
        // 0.4 to 0.6 and leaves room for frame timing.
        Assert.Contains(look, l => l.StartsWith("slider CraftProgress: 0.4") || l.StartsWith("slider CraftProgress: 0.5"));
        Do("wait 2.1");
        Assert.Equal((1, 1, 0), (Held("hand-hatchet"), Held("reso-stone"), Held("reso-reeds")));
        // The axe's slot is not fixed, so all 32 saved keys ppinvs0 to ppinvs31 are searched for
        // it.
        Assert.Contains(Enumerable.Range(0, 32), i => PlayerPrefs.GetString("ppinvs" + i).StartsWith("hand-hatchet:"));
        look = Do("look CraftingMenu");
        Assert.Contains("text IngredientCount: 1/2", look);
        // The shortfall names the missing ingredient and turns Create off.
        Assert.Contains("text CreateText: NEED MORE Reeds", look);
        Assert.Contains("button BtnCreate (off)", look);
        Assert.Equal(Color.red, GameObject.Find("Ingredients").GetComponentsInChildren<UI_CraftableItemDepdency>().Last().itemCount.color);
    }

    [Fact]
    public void ACraftNeedsItsAbilitiesAndStopsOnCancelMovingLostIngredientsOrLeavingTheFire()
    {
        // Two raw meats and a fish are enough for the steak and the fillet. Neither can be made
        // until the player stands at the fire and the water.
        Play("", Items("food-meatsm", "food-meatsm", "food-fish"));
        Do("click BtnCraft");
        Do("click Recipe(Clone)#6");   // Tasty steak: raw meat, on a fire
        var look = Do("look CraftingMenu");
        Assert.Contains("text IngredientCount: 2/1", look);
        Assert.Contains("text AbilityMissing: ability missing", look);
        Assert.Contains("text CreateText: NEED Fire", look);
        Assert.Contains("button BtnCreate (off)", look);

        var camp = GameObject.Find("Campfire").transform.position;
        Player.position = new Vector3(camp.x + 1.5f, 1f, camp.z);   // at the campfire, by the pond
        Do("wait 0.1");
        Assert.True(AbilityArea.HasAbility(AbilityArea.Ability.Fire) && AbilityArea.HasAbility(AbilityArea.Ability.Water));
        Do("click Recipe(Clone)#7");   // Fish fillet: both abilities met
        look = Do("look CraftingMenu");
        // Fish fillet lists two abilities, and both read as met at this spot.
        Assert.Equal(2, look.Count(l => l == "text AbilityMet: ability met"));
        Assert.Contains("text CreateText: CREATE - 3 seconds", look);
        Do("click Recipe(Clone)#6");

        // Starts the steak craft, interrupts it 0.2 s in with act, then expects the Create button
        // back and no steak made.
        void Interrupted(System.Action act)
        {
            Do("click BtnCreate");
            Do("wait 0.2");
            act();
            Do("wait 0.1");
            Assert.Contains(Do("look CraftingMenu"), l => l.StartsWith("button BtnCreate"));
            Assert.Equal(0, Held("food-steak"));
        }
        Interrupted(() => Do("click BtnCancelCraft"));
        // A 1.2 unit step ends a craft just as it ends gathering.
        Interrupted(() => Player.position += new Vector3(0, 0, 1.2f));
        // Taking both meats out mid-craft and saving stops the craft, and the menu then asks for
        // more.
        Interrupted(() => { InvManager.instance.ConsumeItems("food-meatsm", 2); InvManager.instance.savePlayerItems(); });
        Assert.Contains("text CreateText: NEED MORE Raw meat", Do("look CraftingMenu"));
        InvManager.instance.addBackPackItem("food-meatsm:c1");
        InvManager.instance.savePlayerItems();
        // Recipe 5 and then 6 are clicked so the steak is chosen anew with the restored meat.
        Do("click Recipe(Clone)#5");
        Do("click Recipe(Clone)#6");
        Interrupted(() => GameObject.Find("Campfire").SetActive(false));   // the fire gone
        Assert.Contains("text CreateText: NEED Fire", Do("look CraftingMenu"));
    }

    [Fact]
    public void G15_PlacingAHeldFireSpawnsItWithItsLifetimeAndWarmthAndUsesItUp()
    {
        Play("reso-smallfire:ab12");
        var place = PlaceItem.Instance;
        Assert.Contains("button BtnFire_placeItem", Do("look"));
        Assert.True(place.gameObject.activeSelf);
        Assert.False(place.Rendering.activeSelf);   // looking ahead: no ground within reach, no placing
        // With the outline hidden, pressing place spawns nothing.
        Do("click BtnFire_placeItem");
        Assert.Null(GameObject.Find("PlacedItem(Clone)"));

        Do("axis LookUpDown -1");   // looking down: the outline on the ground in front
        Do("wait 0.5");
        Do("axis LookUpDown 0");
        Assert.True(place.Rendering.activeSelf);
        var at = place.transform.position;
        // The distance is measured on the ground plane with height ignored. The outline lies 1 to
        // 3 units in front.
        Assert.InRange(Vector3.Distance(new Vector3(at.x, 0, at.z), new Vector3(Player.position.x, 0, Player.position.z)), 1f, 3f);
        Assert.Equal(0.375f, at.y, 3);   // half the outline's height and a quarter above the ground

        place.resourceBeingPlaced.GetComponent<ItemProps>().Lifetime = 1;   // 30 s in the game data, cut short here
        Do("click BtnFire_placeItem");
        Do("wait 0.1");
        var placed = GameObject.Find("PlacedItem(Clone)");
        Assert.Equal("reso-smallfire", placed.GetComponent<PlacedItem>().PropLink);
        Assert.NotNull(placed.transform.Find("reso-smallfire(Clone)"));
        // The slider's maximum equals the lifetime set before placing, and its value counts down
        // from there.
        var slider = placed.GetComponent<PlacedItem>().LifetimeSlider;
        Assert.Equal(1f, slider.maxValue);
        Assert.InRange(slider.value, 0.8f, 0.95f);   // the seconds left
        Assert.True(AbilityArea.HasAbility(AbilityArea.Ability.Fire));
        // Placing uses the fire up: body slot 5 and the saved hand key are empty, the placing
        // object is switched off and the HUD button goes back to punch.
        Assert.Equal("", InvManager.instance.bbody[5].itemName);
        Assert.Equal("", PlayerPrefs.GetString("ppinvHand"));
        Assert.False(place.gameObject.activeSelf);
        Assert.Contains("button BtnFire_punch", Do("look"));

        // at the end of its lifetime the owner destroys it, and its warmth goes with it
        Do("wait 1");
        Assert.Null(GameObject.Find("PlacedItem(Clone)"));
        Assert.False(AbilityArea.HasAbility(AbilityArea.Ability.Fire));
        // its end inside the camp is no leave of the camp
        Assert.DoesNotContain(DeltaDNA.DDNA.Instance.events, e => e.Name == "mapAreaLeave");
    }

    [Fact]
    public void APlacedStoneHasNoLifetimeAndStays()
    {
        // A held stone is placed with the same look-down steps as the fire.
        Play("reso-stone:ab12");
        Do("axis LookUpDown -1");
        Do("wait 0.5");
        Do("axis LookUpDown 0");
        Do("click BtnFire_placeItem");
        Do("wait 1");
        Assert.False(GameObject.Find("PlacedItem(Clone)").GetComponent<PlacedItem>().Canvas.activeSelf);   // no timer
    }
}
