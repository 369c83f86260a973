// Pick-up, inventory, in-game shop: each job through the example's scenes (world items tapped, the inventory
// screen's slots and buttons clicked, the shop's 3D HUD tapped through the HUD camera), then the rules they rest on.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test seeds saved keys before Start boots a solo game, then drives the scenes by clicks and
/// taps. Sounds and Layer read back what happened to an item, and Fill and OpenInventory set up the
/// full-backpack and inventory cases.
/// </summary>
public class ItemsTests : World
{
    static InvManager Inv => InvManager.instance;
    /// <summary>
    /// Counts every AudioSource in the scene whose clip has this name. Sources without a clip are
    /// skipped.
    /// </summary>
    static int Sounds(string clip) => Object.FindObjectsOfType<AudioSource>().Count(a => a.clip != null && a.clip.name == clip);
    static string Layer(GameObject go) => LayerMask.LayerToName(go.layer);
    /// <summary>
    /// The item names in backpack n, 0 by default, with an empty string for each free slot.
    /// </summary>
    static string[] Pack(int n = 0) => Inv.bpack[n].Select(b => b.itemName).ToArray();

    /// <summary>Saved items (ppinvsN in order, then body slots), then the solo start from the menu; with hud, the 2 s
    /// intro waited out so the HUD's buttons show.</summary>
    static GameObject Start(bool hud, params string[] items)
    {
        for (int i = 0; i < items.Length; i++) PlayerPrefs.SetString("ppinvs" + i, items[i]);
        Boot();
        Do("click btnMenuSolo");
        Do("click btnSolo");
        Do(hud ? "wait 2.05" : "wait 0.02");
        // The player object is looked up by its name, playerID1.
        return GameObject.Find("playerID1");
    }

    /// <summary>The backpack filled to its 16 slots.</summary>
    static void Fill()
    {
        // Counts the filled slots of backpack 0 and adds one chips item for each slot missing up
        // to 16. If 16 are already filled, the loop does not run.
        for (int i = Pack().Count(n => n != ""); i < 16; i++) Inv.addBackPackItem(aa.instance.adjustName("food-chips"));
    }

    [Fact]
    public void G5_TappingAWorldItemPutsItInTheBackpackWithThePickupSoundUntilTheBackpackIsFull()
    {
        var player = Start(false);
        var seen = Do("look");
        // Only world items within 2 units that the look output lists are taken, so both can be
        // tapped from the start position.
        var near = Inv.GetComponentsInChildren<ItemProps>().Select(i => i.gameObject)
            .Where(i => (i.transform.position - player.transform.position).magnitude < 2f && seen.Contains("item " + i.name)).ToArray();
        Do("tap " + near[0].name);
        Assert.Equal(near[0].name, Pack()[0]);
        // Picked up, the item moves to the inventoryhidden layer and drops out of the look output.
        Assert.Equal("inventoryhidden", Layer(near[0]));
        Assert.Equal(1, Sounds("pickupitem"));
        Assert.DoesNotContain("item " + near[0].name, Do("look"));

        Fill();
        // With the backpack full, the second item stays on the world's inventory layer and the
        // full sound plays instead of the pickup sound.
        Do("tap " + near[1].name);
        Assert.Equal(1, Sounds("backpackfull"));
        Assert.Equal("inventory", Layer(near[1]));
        Assert.DoesNotContain(near[1].name, Pack());
    }

    [Fact]
    public void G6_TheInventoryWearsHoldsPutsAwayAndDropsItemsWithTheirReadoutsAndKeepsThemForTheNextStart()
    {
        // The three items fill ppinvs0 to 2, which show as invBtn1 to invBtn3.
        var player = Start(true, "head-armyhelmet:h001", "hand-pipe:p001", "food-soup:s001");
        Do("click BtnInventory");
        var look = Do("look");
        Assert.Contains("image Item: head-armyhelmet", look);
        Assert.Contains("slider ArmourBar: 0", look);
        Assert.Contains("slider DamageBar: 100", look);

        Do("click invBtn1");   // a helmet: use or drop, nothing to put away
        look = Do("look");
        Assert.Contains("button useItemBtn", look);
        Assert.Contains("button dropItemBtn", look);
        Assert.Contains("button putAwayItemBtn (off)", look);
        // Using the helmet wears it and using the pipe holds it. Armour goes from 0 to 20 and
        // damage from 100 to 120, and the helmet renderer on the model turns on.
        Do("click useItemBtn");
        Do("click invBtn2");
        Do("click useItemBtn");
        look = Do("look");
        Assert.Contains("image Icon: head-armyhelmet", look);
        Assert.Contains("slider ArmourBar: 20", look);
        Assert.Contains("slider DamageBar: 120", look);
        Assert.True(player.transform.Find("model/head-armyhelmet").GetComponent<Renderer>().enabled);
        Assert.Equal("hand-pipe:p001", Inv.currentHandItem.name);
        Assert.Equal(("head-armyhelmet:h001", "hand-pipe:p001", ""), (aa.instance.ppinvHead, aa.instance.ppinvHand, aa.instance.ppinvs[0]));

        // Putting the helmet away returns it to the free first slot. Dropping the pipe leaves the
        // second slot empty and lays the pipe within 1.5 units of the player.
        Do("click btnHead");
        Do("click putAwayItemBtn");
        Do("click btnHand");
        Do("click dropItemBtn");
        look = Do("look");
        Assert.Contains("slider ArmourBar: 0", look);
        Assert.Contains("slider DamageBar: 100", look);
        Assert.Equal(new[] { "head-armyhelmet:h001", "", "food-soup:s001" }, Pack().Take(3));
        var pipe = GameObject.Find("hand-pipe:p001");
        Assert.Equal("inventory", Layer(pipe));
        Assert.True((pipe.transform.position - player.transform.position).magnitude < 1.5f);
        Assert.Null(Inv.currentHandItem);
        Do("click closeInventoryBtn");
        Assert.Contains("button BtnInventory", Do("look"));

        // the next start: the backpack as it was left
        Engine.Reset();
        Start(false);
        Assert.Equal(new[] { "head-armyhelmet:h001", "food-soup:s001", "" }, Pack().Take(3));
        Assert.Equal("", Inv.bbody[5].itemName);
    }

    [Fact]
    public void G16_TheShopShowsItsGroupsAndSellsForZCoinsIntoTheBackpack()
    {
        // The player starts with 300 coins. The first item shown costs 500, so the refusal text
        // shows in place of Get.
        PlayerPrefs.SetInt("ppzcoins", 300);
        Start(true);
        Do("click BtnShop");
        var look = Do("look");
        foreach (var shown in new[] { "text hand-gunak47: hand-gunak47", "text itemCost: Costs 500 Z Coins", "text getNotOk: Not enough Z Coins",
                     "text zcoinsRemaining: You have 300 Z Coins", "text nextBtn: >", "text shopBuyItemBigBtn: Buy" })
            Assert.Contains(shown, look);
        Assert.DoesNotContain("text prevBtn: <", look);
        Assert.DoesNotContain("button BtnShop", look);

        Do("tap nextBtn");   // the auto sniper, 200: affordable
        look = Do("look");
        Assert.Contains("text itemDescription: Semi-automatic Gresh", look);
        Assert.Contains("text getBtn: Get it", look);
        Do("tap getBtn");
        look = Do("look");
        Assert.Contains("text shopAlert: OK, added item to backpack", look);
        Assert.Contains("text zcoinsRemaining: You have 100 Z Coins", look);
        Assert.StartsWith("hand-gunautosniper:", PlayerPrefs.GetString("ppinvs0"));
        Assert.Equal(100, PlayerPrefs.GetInt("ppzcoins"));

        Do("tap shopBuyItemBigBtn");   // 200 again, 100 left
        Assert.Contains("text shopAlert: Buy more Z Coins", Do("look"));
        // A refused purchase also plays the purchaseFail sound.
        Assert.Equal(1, Sounds("purchaseFail"));

        // The coin pack purchase does not complete here, so the coins stay at 100 and no pause
        // reason is set.
        Do("tap shopZcoinOption1Btn");
        Assert.Contains("text shopAlert: Purchase not completed.", Do("look"));
        Assert.Equal((100, ""), (aa.instance.ppzcoins, FocusMan.instance.pauseReason));

        // With the backpack full, even an affordable soup is refused and no coins are taken.
        Fill();
        Do("tap shopFoodMedsBtn");   // soup, 10
        Do("tap getBtn");
        Assert.Contains("text shopAlert: Your backpack is full!", Do("look"));
        Assert.Equal(100, aa.instance.ppzcoins);

        Do("tap closeShopBtn");
        Assert.Contains("button BtnShop", Do("look"));
    }

    /// <summary>The inventory opened as BtnInventory opens it, without waiting for the intro.</summary>
    static void OpenInventory(params string[] items)
    {
        Start(false, items);
        GameManager.instance.OnButtonInventoryClick();
        // One engine step is enough for the screen opened by the call to show, without the intro
        // wait.
        Engine.Step();
    }

    [Theory]
    [InlineData("food-soup", 450, 65, 25)]
    [InlineData("drnk-soda", 400, 35, 45)]
    [InlineData("meds-painkillers", 700, 30, 20)]
    public void EatingDrinkingAndMedsAddTheirHealthFoodAndEnergyAndUseTheItemUp(string item, int health, int food, int energy)
    {
        // Every row starts from health 400, food 30 and energy 20. Soup, for example, ends at 450,
        // 65 and 25, that is +50, +35 and +5.
        PlayerPrefs.SetInt("ppgopos", 1);
        PlayerPrefs.SetInt("ppgophealth", 400);
        PlayerPrefs.SetFloat("ppgofood", 30f);
        PlayerPrefs.SetFloat("ppgoenergy", 20f);
        OpenInventory(item + ":x001");
        Do("click invBtn1");
        Do("click useItemBtn");
        var pm = PlayerManager.instance;
        // The values are rounded to whole numbers before they are compared, so float drift does
        // not fail the test.
        Assert.Equal((health, food, energy), ((int)Mathf.Round(pm.health), (int)Mathf.Round(pm.food), (int)Mathf.Round(pm.energy)));
        Assert.Equal("", Pack()[0]);
        // A drnk- item plays the drinking sound and anything else the eating sound.
        Assert.Equal(1, Sounds(item.StartsWith("drnk") ? "drinking" : "eating"));
        Assert.Contains("toggle invBtn1: off", Do("look"));   // the slot is let go after its action
    }

    [Fact]
    public void AmmoAndFuelAddFiftyAndBagsOpenTheSecondThenTheThirdBackpack()
    {
        OpenInventory("xtra-ammo:a001", "xtra-fuel:f001", "xtra-bag:b001", "xtra-bag:b002", "xtra-bag:b003");
        foreach (var slot in new[] { "invBtn1", "invBtn2", "invBtn3" }) { Do("click " + slot); Do("click useItemBtn"); }
        // Ammo and fuel add 50 each. The first bag opens only the second backpack, so the third
        // stays off until the next bag is used.
        Assert.Equal((50, 50, true, false), (aa.instance.ppammo, aa.instance.ppfuel, aa.instance.ppbackpack1, aa.instance.ppbackpack2));
        Assert.Equal("50", hud.instance.ammoText.text);
        Assert.Contains("toggle BackpackTab2: off", Do("look"));
        Assert.Contains("toggle BackpackTab3: off", Do("look"));
        Assert.True(UI_Inventory.Instance.secondBackpack.interactable);
        Assert.False(UI_Inventory.Instance.thirdBackpack.interactable);
        Do("click invBtn4");
        Do("click useItemBtn");
        Assert.True(aa.instance.ppbackpack2 && UI_Inventory.Instance.thirdBackpack.interactable);
        Do("click invBtn5");   // both extra backpacks owned: a bag can only be dropped
        Assert.Contains("button useItemBtn (off)", Do("look"));
        Assert.Equal((1, 50, 50), (PlayerPrefs.GetInt("ppbackpack2"), PlayerPrefs.GetInt("ppammo"), PlayerPrefs.GetInt("ppfuel")));

        Do("click BackpackTab2");
        Assert.True(Inv.secondBackpack.activeSelf && !Inv.mainBackpack.activeSelf);
        Inv.dropAll();   // as a death does: every backpack's items, whichever is shown
        // The third bag is in the main backpack while tab 2 is shown, and dropAll still puts it on
        // the world's inventory layer.
        Assert.Equal("inventory", Layer(GameObject.Find("xtra-bag:b003")));
    }

    [Fact]
    public void BodySlotsOfferPutAwayOnlyWithRoomInTheBackpackAndTheDefaultClothesNothing()
    {
        // The default t-shirt is saved without an id part, while the gas mask has one.
        PlayerPrefs.SetString("ppinvTops", "tops-tshirt");
        PlayerPrefs.SetString("ppinvFace", "face-gasmask:g001");
        OpenInventory();
        // Joins, in look order, the button lines whose names contain ItemBtn, together with their
        // off markers.
        string Actions() => string.Join(",", Do("look").Where(l => l.StartsWith("button") && l.Contains("ItemBtn")));
        Do("click btnTops");
        Assert.Equal("button useItemBtn (off),button putAwayItemBtn (off),button dropItemBtn (off)", Actions());
        Do("click btnFace");
        Assert.Equal("button useItemBtn (off),button putAwayItemBtn,button dropItemBtn", Actions());
        Do("click btnTops");
        // Fill runs with the tops slot selected. The face slot is then selected again so its
        // buttons reflect the full backpack.
        Fill();
        Do("click btnFace");
        Assert.Equal("button useItemBtn (off),button putAwayItemBtn (off),button dropItemBtn", Actions());
        Do("click dropItemBtn");
        Assert.Equal(("", "inventory"), (aa.instance.ppinvFace, Layer(GameObject.Find("face-gasmask:g001"))));
    }

    [Fact]
    public void AResourceDroppedFromTheHandIsNoLongerHeldNorPlaceable()
    {
        PlayerPrefs.SetString("ppinvHand", "reso-stone:r001");
        OpenInventory();
        Do("click btnHand");
        Do("click dropItemBtn");
        // Dropping the held stone clears the hand key, puts the stone on the world's inventory
        // layer and switches the placing object off.
        Assert.Equal(("", "inventory", false), (aa.instance.ppinvHand, Layer(GameObject.Find("reso-stone:r001")), PlaceItem.Instance.gameObject.activeSelf));
    }

    [Fact]
    public void ShopPrevAndNextStopAtTheGroupsEndsAndEachGroupKeepsItsPlace()
    {
        Start(false);
        GameManager.instance.OnButtonShopClick();
        Do("tap shopExtrasBtn");
        // Two nexts reach the bag at the end of the extras. The prev arrow shows and the next
        // arrow is hidden.
        Do("tap nextBtn");
        Do("tap nextBtn");
        var look = Do("look");
        Assert.Contains("text xtra-bag: xtra-bag", look);
        Assert.Contains("text prevBtn: <", look);
        Assert.DoesNotContain("text nextBtn: >", look);
        Do("tap shopWeaponsBtn");
        // Switching groups and back keeps the bag shown. Two prevs return to the ammo, the first
        // of the group at 30 coins.
        Do("tap shopExtrasBtn");
        Assert.Contains("text xtra-bag: xtra-bag", Do("look"));
        Do("tap prevBtn");
        Do("tap prevBtn");
        look = Do("look");
        Assert.Contains("text xtra-ammo: xtra-ammo", look);
        Assert.Contains("text itemCost: Costs 30 Z Coins", look);
        Assert.DoesNotContain("text prevBtn: <", look);
    }
}
