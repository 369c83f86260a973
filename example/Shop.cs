// The in-game shop: ShopMan on an object named "ShopMan" (the billing stand-in answers it by that name) and its
// screen (hud.hudShop), the old 3D HUD on the "hud" layer: the HUD camera sees it and GameManager's taps reach it
// (`tap NAME`), tapbutton handing each to ShopMan.processBtn by its name. The buttons show their caption (TextMesh),
// each shop item its group name.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    static partial void BuildLevelShop()
    {
        var shop = Make<ShopMan>("ShopMan", null, "hud");
        var screen = Make("ShopScreen", shop.transform);
        screen.transform.position = Level.cameraHud.transform.position + new Vector3(0f, 0f, 10f);   // in the HUD camera's view
        Level.hud.hudShop = screen;
        var t = screen.transform;

        // a tappable button: a box the HUD ray hits, the highlight renderer and its caption; at x, y on the screen
        GameObject HudButton(string name, Transform parent, string caption, float x, float y)
        {
            var b = HudText(name, parent, caption, x, y);
            b.tag = "hudbtn";
            b.GetComponent<MeshRenderer>().enabled = false;
            b.AddComponent<BoxCollider>().size = new Vector3(2.6f, 0.7f, 0.1f);
            return b;
        }
        GameObject HudText(string name, Transform parent, string text, float x, float y)
        {
            var go = Make<MeshRenderer>(name, parent).gameObject;
            go.AddComponent<TextMesh>().text = text;
            go.transform.position = t.position + new Vector3(x, y, 0f);
            return go;
        }
        HudButton("shopWeaponsBtn", t, "Weapons", -6f, 4f);
        HudButton("shopClothingBtn", t, "Clothing", -2f, 4f);
        HudButton("shopFoodMedsBtn", t, "Food & Meds", 2f, 4f);
        HudButton("shopExtrasBtn", t, "Extras", 6f, 4f);
        shop.groupSelectedBG = Make<MeshRenderer>("GroupSelected", t).gameObject;
        HudButton("closeShopBtn", t, "Close", 7.5f, 3f);

        // the items, one group shown at a time, one item of it at a time
        GameObject[] Items(string group, Transform parent) => ShopTable.First(g => g.group == group).items
            .Select(item => HudText(item, parent, item, 0f, 1.8f)).ToArray();
        shop.weaponsContainer = Make("Weapons Container", t);
        Items("weapons", shop.weaponsContainer.transform);
        shop.clothing = Items("clothing", t);
        shop.foodmeds = Items("foodmeds", t);
        shop.extra = Items("extra", t);
        shop.shopPrevBtn = HudButton("prevBtn", t, "<", -5f, 1.8f);
        shop.shopNextBtn = HudButton("nextBtn", t, ">", 5f, 1.8f);
        shop.itemDescription = HudText("itemDescription", t, "", 0f, 0.8f).GetComponent<TextMesh>();
        shop.itemDescriptionS = HudText("itemDescriptionS", t, "", 0f, 0.8f).GetComponent<TextMesh>();
        shop.itemCost = HudText("itemCost", t, "", 0f, 0.1f).GetComponent<TextMesh>();

        // buying: the get box when the coins are enough (else its greyed twin), the big buy button, the coin packs
        shop.hudgetok = HudButton("getBtn", t, "Get it", 0f, -0.8f);
        shop.hudgetnotok = HudText("getNotOk", t, "Not enough Z Coins", 0f, -0.8f);
        HudButton("shopBuyItemBigBtn", t, "Buy", 0f, -1.8f);
        shop.alertMessage = HudText("shopAlert", t, "", 0f, -2.8f);
        shop.zcoinsRemaining = HudText("zcoinsRemaining", t, "", -5f, -4f).GetComponent<TextMesh>();
        HudButton("shopZcoinOption1Btn", t, "1000 Z Coins", 2f, -4f);
        HudButton("shopZcoinOption2Btn", t, "5000 Z Coins", 6f, -4f);
        shop.purchaseSpinner = HudText("purchaseSpinner", t, "...", 0f, -3.4f);
    }
}
