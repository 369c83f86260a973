/*
 * Tracks every inventory item in the world plus the local player's three backpacks and six body
 * slots, and mirrors changes to other Photon clients. Start sizes the backpack slot arrays from
 * the UI before createDefaultInventory builds the prefab catalog and the item registry hitems.
 * Registry keys are unique names: the first four characters give the type and the text before a
 * colon gives the group. UI clicks go through processBtn, which records the selection, to
 * clickActionBtn. Its use, put-away and drop paths move names between bpack and bbody, set layers
 * through addInventoryItem and setItemProps, broadcast by RPC and save; joining clients pull the
 * registry from the master client as one delimited string.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using PlanetSurvival;
// ReSharper disable InconsistentNaming

public class InvManager : Photon.MonoBehaviour
{
    /// <summary>
    /// Cached singleton filled lazily by the instance getter; the scene lookup runs only while it
    /// is null.
    /// </summary>
    private static InvManager s_Instance;

    /// <summary>
    /// Backpack panels. Start collects their child Image components named Item, inactive ones
    /// included, and the count per panel fixes how many slots that backpack gets in bpack.
    /// </summary>
    public GameObject mainBackpack;
    public GameObject secondBackpack;
    public GameObject thirdBackpack;
    /// <summary>
    /// Its position, forward and right vectors place dropped items, and its LocalPlayerMove
    /// component receives the held-item state.
    /// </summary>
    public GameObject player; //1st person
    /// <summary>
    /// Children of this model whose names start with head, face, tops, legs or feet are tagged as
    /// clothes and gathered into playerHudClothing.
    /// </summary>
    public GameObject hudPlayer; //3rd person

    /// <summary>
    /// First-person clothing objects whose renderers showBodyItems switches; createDefaultInventory
    /// resets it to an empty list and initPlayerBodyInventory supplies the real one.
    /// </summary>
    private List<GameObject> playerClothing;
    /// <summary>
    /// HUD model clothing pieces; showBodyItems enables each one whose name occurs in the worn item
    /// groups.
    /// </summary>
    private List<GameObject> playerHudClothing;
    /// <summary>
    /// Catalog of item prefabs loaded from the Resources folder; getPrefab finds the entry whose
    /// name equals an item group exactly.
    /// </summary>
    private GameObject[] inventoryPrefabs;

    /// <summary>
    /// Matched with string.Contains against an item group, so any group whose text occurs anywhere
    /// in this string is treated as melee.
    /// </summary>
    public string meleeWeapons; //these need melee trigger activated
    public Toggle mainBackpackToggle;
    public Toggle secondBackpackToggle;
    public Toggle thirdBackpackToggle;
    public GameObject weaponBone;
    /// <summary>
    /// UI image per backpack slot, indexed exactly like bpack: bpacks[b][i] shows the icon for
    /// bpack[b][i].
    /// </summary>
    private Image[][] bpacks = new Image[3][];
    /// <summary>
    /// Catalog keyed by prefab name, each entry carrying group, type and the price from
    /// getItemCost.
    /// </summary>
    public Hashtable pitems = new Hashtable();
    /// <summary>
    /// Registry of items keyed by unique item name such as food-soup:3. Each ItemClass holds the
    /// GameObject, layer name, owner ID and a remove flag, which sendFullInventory turns into a
    /// removal record.
    /// </summary>
    public Hashtable hitems = new Hashtable();
    public Hashtable myitems = new Hashtable();

    public Hashtable hslots = new Hashtable();
    public Hashtable hbackpack = new Hashtable();
    public Hashtable hbody = new Hashtable();

    public bool isHoldingWeapon;
    public GameObject isHoldingWeaponGO;

    /// <summary>
    /// GameObject held by the local player. setItemProps sets it for local melee or in-hand items,
    /// and putAwayBodyItem reads its meleeTrigger, so it must point at the held melee item when
    /// that item is put away.
    /// </summary>
    public GameObject currentHandItem;

    public GameObject spawnBox1;
    /// <summary>
    /// Selection state written by processBtn or putAwayHandItems and read by the use, put-away and
    /// drop paths, so each action works on whatever was selected last.
    /// </summary>
    private string currentItem = string.Empty;
    private string currentItemType = string.Empty;
    private string currentItemGroup = string.Empty;
    /// <summary>
    /// Either body or backpack; dropItem uses this value to choose which store the item leaves.
    /// </summary>
    private string currentButtonType = string.Empty;
    /// <summary>
    /// One-based backpack slot from a backpack button; moveBackPackItemToBody subtracts one before
    /// indexing bpack.
    /// </summary>
    private int currentSlot = -1;

    /// <summary>
    /// Scene objects tagged inventory at the moment createDefaultInventory runs; each one is
    /// renamed and registered.
    /// </summary>
    private GameObject[] aitems;
    public GameObject hudInventory;

    public Image imgHead, imgFace, imgTops, imgLegs, imgFeet, imgHand;

    private GameObject[] backpackImages = new GameObject[16];
    private GameObject[] backpackButtons = new GameObject[16];
    private GameObject[] backpackGO = new GameObject[16];
    /// <summary>
    /// Slot records for the three backpacks. Row lengths come from the UI in Start, and an empty
    /// itemName marks a free slot.
    /// </summary>
    public bp[][] bpack = new bp[3][];
    /// <summary>
    /// Body slots by index: 0 head, 1 face, 2 tops, 3 legs, 4 feet, 5 hand. Items of type hand and
    /// reso share slot 5.
    /// </summary>
    public bp[] bbody = new bp[6];

    public Button hudconPutAwayItem;
    public Button hudconUseItem;
    public Button hudconDropItem;
    /// <summary>
    /// Comma-terminated list of in-hand item names collected while the saved inventory is restored.
    /// </summary>
    private string newInventoryItems = string.Empty;
    /// <summary>
    /// Toggle from the most recent button event, kept even for an off event; each action button
    /// handler switches it off after running.
    /// </summary>
    private Toggle lastSelection;
    public ToggleGroup allBackpacksToggleGroup;
    /// <summary>
    /// Set by the use and put-away paths to decide whether sendBodyItems broadcasts the new outfit.
    /// </summary>
    private bool changedBodyItems;

    /// <summary>
    /// Index of the open backpack, used by every method that works on the current backpack only.
    /// The main toggle is checked first, then the second, so with neither on the result is 2, the
    /// third backpack.
    /// </summary>
    private int BackpackIndex {
        get {
            return mainBackpackToggle.isOn ? 0 :        (secondBackpackToggle.isOn ? 1 : 2);
        }
    }
    /// <summary>
    /// Looks for an existing InvManager in the scene first. Only when none is found does it create
    /// a GameObject carrying a new component and log that it did so.
    /// </summary>
    public static InvManager instance
    {
        get {
            if (s_Instance == null) {
                s_Instance = FindObjectOfType(typeof (InvManager)) as InvManager;
            }

            if (s_Instance == null) {
                var singleton = new GameObject("InvManager");
                s_Instance = singleton.AddComponent(typeof (InvManager)) as InvManager;
                Debug.Log("Could not locate an InvManager object.  InvManager was Generated Automaticly.");
            }

            return s_Instance;
        }
    }

    /// <summary>
    /// Builds the slot layout before any inventory exists. For each backpack panel it collects
    /// child Images, including inactive ones, and keeps only those named Item. It then sizes the
    /// matching bpack row to that count, so slot indices in bpack and bpacks line up. Afterwards it
    /// disables the action buttons and calls createDefaultInventory, which fills those rows and
    /// needs them sized first.
    /// </summary>
    private void Start()
    {
        inventoryPrefabs = Resources.LoadAll<GameObject>("Prefabs Inventory");

        var itemUIList = new List<Image>();
        mainBackpack.transform.GetComponentsInChildren(true, itemUIList);

        // Walks backwards so RemoveAt does not shift entries not yet visited; a forward loop would
        // skip the element after each removal.
        for (int x = itemUIList.Count - 1; x >= 0; x--)
        {
            if (itemUIList[x].name != "Item")
            {
                itemUIList.RemoveAt(x);
            }
        }
        // Array length equals the number of Item images; e.g. 16 images give indices 0 to 15,
        // which buttons address as slots 1 to 16.
        bpack[0] = new bp[itemUIList.Count];
        bpacks[0] = itemUIList.ToArray();
        itemUIList.Clear();

        secondBackpack.transform.GetComponentsInChildren(true, itemUIList);
        for (int x = itemUIList.Count - 1; x >= 0; x--)
        {
            if (itemUIList[x].name != "Item")
            {
                itemUIList.RemoveAt(x);
            }
        }
        bpack[1] = new bp[itemUIList.Count];
        bpacks[1] = itemUIList.ToArray();
        itemUIList.Clear();

        thirdBackpack.transform.GetComponentsInChildren(true, itemUIList);
        for (int x = itemUIList.Count - 1; x >= 0; x--)
        {
            if (itemUIList[x].name != "Item")
            {
                itemUIList.RemoveAt(x);
            }
        }
        bpack[2] = new bp[itemUIList.Count];
        bpacks[2] = itemUIList.ToArray();
        // An empty string contains none of the keywords, so all three action buttons become
        // non-interactable.
        showInventoryActionBtn(string.Empty);
        createDefaultInventory();
    }

    /// <summary>
    /// Rebuilds all inventory state from scratch. That covers the prefab catalog, clothing tags on
    /// the HUD model, empty backpack and body slots and cleared UI images. The new registry holds
    /// only the items found in the scene, and anything previously in hitems or the slots is
    /// discarded.
    /// </summary>
    public void createDefaultInventory()
    {
        //load all the inventory prefabs - a master list of all possible items in the game.
        pitems = new Hashtable(inventoryPrefabs.Length);
        foreach (GameObject itemGo in inventoryPrefabs)
        {
            var ic = new ItemClass();
            ic.itemGO = itemGo;
            ic.itemName = itemGo.name;
            ic.itemGroup = getGroup(itemGo.name);
            ic.itemType = getType(itemGo.name);
            // The whole prefab name goes in; names not listed in getItemCost get its fallback
            // price of 10.
            ic.itemPrice = getItemCost(itemGo.name);
            pitems[itemGo.name] = ic;
        }
        playerClothing = new List<GameObject>();
        playerHudClothing = new List<GameObject>();

        var playerBodyTransforms = hudPlayer.transform.GetComponentsInChildren<Transform>();
        foreach (var t in playerBodyTransforms)
        {
            // Tagging runs before the tag test below. A part named with one of these prefixes
            // therefore joins the list, as does any child that was already tagged clothes.
            if (t.gameObject.name.StartsWith("face")) t.gameObject.tag = "clothes";
            if (t.gameObject.name.StartsWith("feet")) t.gameObject.tag = "clothes";
            if (t.gameObject.name.StartsWith("head")) t.gameObject.tag = "clothes";
            if (t.gameObject.name.StartsWith("legs")) t.gameObject.tag = "clothes";
            if (t.gameObject.name.StartsWith("tops")) t.gameObject.tag = "clothes";

            if (t.gameObject.tag == "clothes")
                playerHudClothing.Add(t.gameObject);
        }

        //find all items in the scene 
        //place the scene items in the master list of inventory items.
        aitems = GameObject.FindGameObjectsWithTag("inventory");

        // Replaces the registry; entries from earlier calls are dropped while their GameObjects
        // stay in the scene.
        hitems = new Hashtable(aitems.Length);
        hbackpack = new Hashtable(16);
        hbody = new Hashtable(6);

        // Each slot gets a fresh record whose empty name marks it free, which addBackPackItem and
        // backPackSlotsUsed rely on.
        for (int x = 0; x < bpack.Length; x++)
        {
            for (int i = 0; i < bpack[x].Length; i++)
            {
                bpack[x][i] = new bp();
                bpack[x][i].itemName = string.Empty;
            }
        }

        for (int i = 0; i < 6; i++)
        {
            bbody[i] = new bp();
            bbody[i].itemName = string.Empty;
        }

        // Hides every slot and body image so the UI agrees with the now-empty records.
        resetUIsprites();
        var cnt = 0;

        // Makes each scene item name unique by appending a running count; e.g. the third match,
        // named food-soup, becomes food-soup:3, which getGroup maps back to food-soup. It is then
        // registered on the world layer with owner -1 at its current pose, which also turns its
        // physics on.
        foreach (var sceneItem in aitems)
        {
            cnt++;
            sceneItem.name = sceneItem.name + ":" + cnt;
            addInventoryItem(sceneItem.name, sceneItem, "inventory", -1, sceneItem.transform.position, sceneItem.transform.rotation);
        }
    }

    private void dd(string msg) { }

    /// <summary>
    /// Type is the first four characters; e.g. hand-pipe:7 gives hand. Empty input gives empty,
    /// while a non-empty name shorter than four characters makes Substring throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    private string getType(string itemName)
    {
        if (itemName == string.Empty) return string.Empty;
        return itemName.Substring(0, 4);
    }

    /// <summary>
    /// Group is the text before the first colon; e.g. food-soup:3:1 gives food-soup. A name without
    /// a colon is its own group.
    /// </summary>
    public string getGroup(string itemName)
    {
        if (itemName == string.Empty) return string.Empty;
        if (itemName.Contains(":"))
            return itemName.Substring(0, itemName.IndexOf(":"));
        return itemName;
    }

    /// <summary>
    /// Replaces the first-person clothing list by reference; showBodyItems has no first-person
    /// pieces to switch until this is called.
    /// </summary>
    public void initPlayerBodyInventory(List<GameObject> playerC)
    {
        playerClothing = playerC;
    }

    /// <summary>
    /// Adds or updates the registry entry for a unique name and applies layer, owner, parenting and
    /// physics to its GameObject. A new name uses the given GameObject or an instance of the group
    /// prefab, returning null when no prefab exists. For a known name, a null GameObject falls back
    /// to the stored one, and the stored itemGO stays even when a different object is passed in.
    /// Returns the GameObject that received the properties.
    /// </summary>
    public GameObject addInventoryItem(string itemName, GameObject itemGO, string itemLayer, int pid, Vector3 pos, Quaternion rot)
    {
        string groupName = getGroup(itemName);
        string typeName = getType(itemName); //gettype
        var ic = (ItemClass) hitems[itemName];
        if (ic == null)
        {
            var newIc = new ItemClass();
            // A new name with no GameObject is created from its group prefab at pos and rot.
            if (itemGO == null) itemGO = createPrefab(itemName, pos, rot);
            if (itemGO == null) return null;
            setItemProps(itemGO, itemLayer, pid, pos, rot);
            newIc.itemGO = itemGO;
            newIc.itemName = itemName;
            newIc.itemGroup = groupName;
            newIc.itemType = typeName;
            newIc.itemLayer = itemLayer;
            newIc.ownerID = pid;
            newIc.remove = false;
            // The remove flag starts false; only reviseInventoryAfterPlayerLeft sets it.
            hitems[itemName] = newIc;
        }
        else
        {
            if (itemGO == null) itemGO = ic.itemGO;
            setItemProps(itemGO, itemLayer, pid, pos, rot);
            ic.itemLayer = itemLayer;
            ic.ownerID = pid;
            hitems[itemName] = ic;
        }
        return itemGO;
    }

    /// <summary>
    /// Restores the local player's saved outfit and backpack from the fields on aa.instance. Head
    /// through feet only update the body slot and icon. The hand item is also registered in the
    /// hand layer under the local player ID, which parents its GameObject to the weapon bone before
    /// the hold animation is set. Saved backpack entries go through addBackPackItem, so each lands
    /// in the first free slot and gaps in the saved layout close up.
    /// </summary>
    public void createBackPackInventory()
    {
        string itemName = string.Empty;
        string groupName = string.Empty;
        string typeName = string.Empty;
        string itemLayer = "inventoryhidden";
        GameObject itemGO = null;
        Vector3 pos = Vector3.zero;
        Quaternion rot = Quaternion.identity;

        if (aa.instance.ppinvHead != string.Empty)
        {
            itemName = aa.instance.ppinvHead;
            groupName = getGroup(itemName);
            typeName = getType(itemName);
            addBodyItem(itemName);
        }
        if (aa.instance.ppinvFace != string.Empty)
        {
            itemName = aa.instance.ppinvFace;
            groupName = getGroup(itemName);
            typeName = getType(itemName);
            addBodyItem(itemName);
        }
        if (aa.instance.ppinvTops != string.Empty)
        {
            itemName = aa.instance.ppinvTops;
            groupName = getGroup(itemName);
            typeName = getType(itemName);
            addBodyItem(itemName);
        }
        if (aa.instance.ppinvLegs != string.Empty)
        {
            itemName = aa.instance.ppinvLegs;
            groupName = getGroup(itemName);
            typeName = getType(itemName);
            addBodyItem(itemName);
        }
        if (aa.instance.ppinvFeet != string.Empty)
        {
            itemName = aa.instance.ppinvFeet;
            groupName = getGroup(itemName);
            typeName = getType(itemName);
            addBodyItem(itemName);
        }
        if (aa.instance.ppinvHand != string.Empty)
        {
            itemName = aa.instance.ppinvHand;
            groupName = getGroup(itemName);
            typeName = getType(itemName);
            // Registration comes before addBodyItem and the animation update, so the in-hand
            // GameObject exists when the player model starts holding it.
            addInventoryItem(itemName, null, "inventoryhand", PhotonNetwork.player.ID, pos, rot);
            newInventoryItems = newInventoryItems + itemName + ",";

            addBodyItem(itemName);
            updatePlayerHandAnimation(itemName, groupName, typeName);
        }


        // Walks every saved entry; empty strings are skipped, so free slots may sit between saved
        // items.
        for (int x = 0; x < aa.instance.ppinvs.Length; x++)
        {
            if (aa.instance.ppinvs[x] != string.Empty)
            {
                itemName = aa.instance.ppinvs[x];
                groupName = getGroup(aa.instance.ppinvs[x]);
                typeName = getType(aa.instance.ppinvs[x]);
                addBackPackItem(aa.instance.ppinvs[x], null);
            }
        }
        // Switches the clothing renderers once all body slots are filled, then flags GameManager
        // that the backpack inventory is loaded.
        showBodyItems();
        GameManager.instance.haveBackPackInventory = true;
    }

    /// <summary>
    /// Instantiates the catalog prefab for the name's group and renames the copy to the full unique
    /// name. Registry keys, GameObject.Find in removeInventoryItem and the network records then all
    /// match. Logs an error and returns null when the group has no prefab.
    /// </summary>
    private GameObject createPrefab(string itemName, Vector3 pos, Quaternion rot)
    {
        string groupName = getGroup(itemName);
        GameObject goPrefab = getPrefab(groupName);
        if (goPrefab == null)
        {
            Debug.LogError("Attempting to create prefab from: " + itemName + " - does not exist");
            return null;
        }
        GameObject goItem = (GameObject) Instantiate(goPrefab, pos, rot);
        goItem.name = itemName;
        return goItem;
    }

    /// <summary>
    /// Linear search through the catalog; returns the first prefab whose name equals the group, or
    /// null.
    /// </summary>
    public GameObject getPrefab(string groupname)
    {
        GameObject iitem = null;

        foreach (GameObject aitem in inventoryPrefabs)
        {
            if (aitem.name == groupname)
            {
                iitem = aitem;
                break;
            }
        }
        return iitem;
    }

    /// <summary>
    /// Applies the state that belongs to a layer name. For the local player's ID it first clears
    /// the resource being placed, so a later in-hand resource sets it again. inventoryhand parents
    /// the object to its owner's weapon bone, inventory drops it into the world with physics, and
    /// inventoryhidden hides it at pos. Other layer names only change the GameObject layer and run
    /// the melee check.
    /// </summary>
    private void setItemProps(GameObject itemGO, string itemLayer, int pid, Vector3 pos, Quaternion rot)
    {
        //if it is my id, then unset my placeable resource
        if (pid == PhotonNetwork.player.ID)
            PlaceItem.Instance.resourceBeingPlaced = null;

        // A null or destroyed GameObject ends the call here, after the placement reset above.
        if (!itemGO) return;

        // A NullReferenceException during the layer change ends the call with none of the later
        // changes applied.
        try {
            itemGO.layer = LayerMask.NameToLayer(itemLayer);
        } catch(System.NullReferenceException ) {
            return;
        }

        string igroup = getGroup(itemGO.name);
        // A local melee item becomes currentHandItem whatever layer it is moving to.
        if((meleeWeapons.Contains(igroup)) && (pid == PhotonNetwork.player.ID)) {
            currentHandItem = itemGO;
        }
        if (itemLayer == "inventoryhand")
        {
            // Resources, meaning any name containing reso, stay invisible in hand and, for the
            // local player, become the object PlaceItem is placing. Other items become a visible
            // kinematic trigger.
            if (itemGO.name.Contains("reso")) {
                itemGO.GetComponentInChildren<Renderer>().enabled = false;
                if (pid == PhotonNetwork.player.ID) {
                    PlaceItem.Instance.resourceBeingPlaced = itemGO;
                }
            } else {
                itemGO.GetComponent<Rigidbody>().isKinematic = true;
                itemGO.GetComponent<Collider>().enabled = true;
                itemGO.GetComponent<Collider>().isTrigger = true;
                itemGO.GetComponentInChildren<Renderer>().enabled = true;
            }
            // Looks up the bone of the player who owns pid; when no such player is found the item
            // keeps its current parent and this field becomes null.
            weaponBone = getPlayerWeaponBone(pid);
            if ( weaponBone ) {
                // Zero local position and rotation snap the item onto the bone's origin.
                itemGO.transform.parent = weaponBone.transform;
                itemGO.transform.localPosition = Vector3.zero;
                itemGO.transform.localRotation = Quaternion.identity;
                if (pid == PhotonNetwork.player.ID) {
                    currentHandItem = itemGO;
                }
            }
        }

        // World items are unparented and given a solid collider and a simulated rigidbody at the
        // given pose. A random torque of 1 to 4 on x and y and 1 to 2 on z makes them tumble as
        // they land.
        if (itemLayer == "inventory")
        {
            itemGO.transform.parent = null;
            itemGO.GetComponent<Collider>().enabled = true;
            itemGO.GetComponent<Collider>().isTrigger = false;
            itemGO.GetComponent<Rigidbody>().isKinematic = false;
            itemGO.transform.position = pos;
            itemGO.transform.rotation = rot;
            itemGO.GetComponentInChildren<Renderer>().enabled = true;
            itemGO.GetComponent<Rigidbody>().AddTorque(Random.Range(1f, 4f), Random.Range(1f, 4f), Random.Range(1f, 2f));
        }
        // Hidden items keep their GameObject but are unparented, moved to pos (callers mostly pass
        // the world origin) and have their renderer switched off. The physics change is skipped
        // when there is no Collider.
        if (itemLayer == "inventoryhidden")
        {
            itemGO.transform.parent = null;
            if (itemGO.GetComponent<Collider>()!=null) {
                itemGO.GetComponent<Collider>().enabled = true;
                itemGO.GetComponent<Collider>().isTrigger = true;
                itemGO.GetComponent<Rigidbody>().isKinematic = true;
            }
            itemGO.transform.position = pos;
            itemGO.transform.rotation = rot;
            itemGO.GetComponentInChildren<Renderer>().enabled = false;
        }
    }

    /// <summary>
    /// Puts a name into the first free slot, scanning the main backpack, then the second and third,
    /// regardless of capacity or which backpacks are unlocked; callers check capacity themselves.
    /// This method does not store the default groups tops-tshirt, legs-jeans and feet-runners. When
    /// all slots are taken nothing happens and nothing is reported.
    /// </summary>
    public void addBackPackItem(string itemName, GameObject invGO = null)
    {
        string itemType = getType(itemName);
        string itemGroup = getGroup(itemName);
        if (itemGroup == "tops-tshirt") return;
        if (itemGroup == "legs-jeans") return;
        if (itemGroup == "feet-runners") return;

        bool done = false;
        for (int x = 0; x < 3; x++)
        {
            for (int i = 0; i < bpack[x].Length; i++)
            {
                if (bpack[x][i].itemName == string.Empty)
                {
                    // The icon comes from the group prefab's ItemProps; if that lookup throws, for
                    // example because the group has no prefab, the slot is reset to free.
                    try {
                        bpack[x][i].itemName = itemName;
                        bpack[x][i].itemType = itemType;
                        bpack[x][i].itemGroup = itemGroup;
                        bpack[x][i].itemGO = invGO;
                        bpacks[x][i].enabled = true;
                        bpacks[x][i].sprite = getPrefab(itemGroup).GetComponent<ItemProps>().icon;
                        done = true;
                    } catch (System.Exception ) {
                        bpack[x][i].itemName = string.Empty;
                        bpack[x][i].itemType = string.Empty;
                        bpack[x][i].itemGroup = string.Empty;
                        bpacks[x][i].enabled = false;
                        bpacks[x][i].sprite = null;
                    }
                    // Stops at this backpack's first free slot either way. After a failure done
                    // stays false, so the search moves on to the next backpack's first free slot.
                    break;
                }
            }
            if (done) break;
        }
    }

    /// <summary>
    /// Registry lookup of an item's GameObject, null for unknown names.
    /// </summary>
    private GameObject findHandGO(string itemName) 
    {
        var ic = (ItemClass)hitems[itemName];
        if (ic != null) {
            return ic.itemGO;
        }
        return null;
    }

    private void sendNewInventory(string newItems) 
    {
    }

    /// <summary>
    /// Counts saved backpack entries that contain the text as a substring, so food-soup matches
    /// both food-soup:3 and food-soup:7 and gives 2.
    /// </summary>
    public int ItemCount(string itemName)
    {
        var itemCount = 0;
        for (var x = 0; x < aa.instance.ppinvs.Length; x++)
        {
            if (aa.instance.ppinvs[x].Contains(itemName)) itemCount++;
        }
        return itemCount;
    }

    public void listItems()
    {
        foreach (DictionaryEntry aitem in hitems) {
            var ic = (ItemClass)hitems[aitem.Key];
        }
    }

    /// <summary>
    /// Shows a body item's icon and records its name in the slot for its type; hand and reso both
    /// use slot 5. The icon is read from the group prefab, which throws when the group has none. A
    /// type matching no case leaves slot at 0, so the name goes into the head slot with no image
    /// change.
    /// </summary>
    private void addBodyItem(string itemName)
    {
        string itemGroup = getGroup(itemName);
        string itemType = getType(itemName);
        Sprite icon = getPrefab(itemGroup).GetComponent<ItemProps>().icon;
        int slot = 0;
        switch ( itemType)
        {
            case "head":
                slot = 0;
                imgHead.enabled = true;
                imgHead.sprite = icon;
                break; //move this body item to the body
            case "face":
                slot = 1;
                imgFace.enabled = true;
                imgFace.sprite = icon;
                break; //move this body item to the body
            case "tops":
                slot = 2;
                imgTops.enabled = true;
                imgTops.sprite = icon;
                break; //move this body item to the body
            case "legs":
                slot = 3;
                imgLegs.enabled = true;
                imgLegs.sprite = icon;
                break; //move this body item to the body
            case "feet":
                slot = 4;
                imgFeet.enabled = true;
                imgFeet.sprite = icon;
                break; //move this body item to the body
            case "hand":
                slot = 5;
                imgHand.enabled = true;
                imgHand.sprite = icon;
                break; //place item into hand
            case "reso":
                slot = 5;
                imgHand.enabled = true;
                imgHand.sprite = icon;
                break; //place item into hand
        }
        bbody[slot].itemName = itemName;
    }

    /// <summary>
    /// Serializes the whole registry and sends it to the other clients, addressed to player pid.
    /// Each entry becomes name;code;position;rotation;owner followed by a tilde. Code 1 means the
    /// world layer or any unlisted layer, 2 hidden and 3 in hand. Code 4 marks entries flagged for
    /// removal or lacking a GameObject, with zero pose and owner 0. Example: food-soup:3;1;(1.00,
    /// 0.50, 2.00);(0.00, 0.00, 0.00, 1.00);0~.
    /// </summary>
    public void sendFullInventory(int pid)
    {
        string allitems = string.Empty;
        foreach (DictionaryEntry aitem in hitems)
        {
            var ic = (ItemClass)hitems[aitem.Key];
            string itemName = (string)aitem.Key;

            string cchar = "1";
            if (ic.itemLayer == "inventoryhidden")
                cchar = "2";
            if (ic.itemLayer == "inventoryhand")
                cchar = "3";

            // Removal records still carry five fields, so the receiver reaches its fifth field and
            // acts on them.
            if (ic.itemGO == null || ic.remove) 
            {
                cchar = "4";
                allitems += new StringBuilder().AppendFormat("{0};{1};{2};{3};0~", ic.itemName, cchar, Vector3.zero.ToString("F2"), Quaternion.identity.ToString("F2"));
                continue;
            }
            allitems += new StringBuilder().AppendFormat("{0};{1};{2};{3};{4}~", ic.itemName, cchar, ic.itemGO.transform.position.ToString("F2"), ic.itemGO.transform.rotation.ToString("F2"), ic.ownerID);
        }
        // Sent to every other client; rpc_sendFullInventory lets only the addressed player apply
        // it.
        photonView.RPC("rpc_sendFullInventory", PhotonTargets.Others, pid, allitems);
    }

    /// <summary>
    /// Every other client receives the full registry, but only the one whose ID equals pid rebuilds
    /// from it and flags GameManager that the inventory arrived.
    /// </summary>
    [PunRPC]
    private void rpc_sendFullInventory(int pid, string allitems) {
        if (PhotonNetwork.player.ID == pid) {
            setFullInventory(allitems);
            GameManager.instance.haveInventory = true;
        }
    }

    /// <summary>
    /// Applies a string built by sendFullInventory, splitting records on tildes and fields on
    /// semicolons. Nothing happens until the fifth field, so the empty record after the final tilde
    /// and any record with fewer than five fields change nothing. Code 4 destroys the scene object
    /// with that name. Other records go through addInventoryItem, world items owned by 0 are
    /// parented under this manager as in SpawnItem, and an unknown code keeps the default world
    /// layer.
    /// </summary>
    private void setFullInventory(string allitems)
    {
        //Set the full inventory that came from master client.
        string itemName = string.Empty;
        string itemGroup = string.Empty;
        string itemType = string.Empty;
        string itemLayer = "inventoryhidden";
        int pid = -1;
        GameObject itemGO = null;
        Vector3 pos = Vector3.zero;
        Quaternion rot = Quaternion.identity;

        bool removeItem = false;
        bool givenToMe = false;

        int x = 0;
        string[] inventoryItems = allitems.Split('~');
        for (int i = 0; i <= inventoryItems.Length - 1; i++)
        {
            string[] inventoryItem = inventoryItems[i].Split(';');
            itemName = string.Empty;
            itemGroup = string.Empty;
            itemType = string.Empty;
            itemLayer = "inventory";
            itemGO = null;
            var ic = (ItemClass)null;
            removeItem = false;
            givenToMe = false;

            for (int x2 = 0; x2 <= inventoryItem.Length - 1; x2++)
            {
                if (x2 == 0) 
                {
                    itemName = inventoryItem[x2].Trim();
                }
                if (x2 == 1) 
                {
                    if (inventoryItem[x2].Trim() == "1") itemLayer = "inventory";
                    if (inventoryItem[x2].Trim() == "2") itemLayer = "inventoryhidden";
                    if (inventoryItem[x2].Trim() == "3") itemLayer = "inventoryhand";
                    if (inventoryItem[x2].Trim() == "4") 
                    {
                        itemLayer = "remove";
                        removeItem = true;
                    }
                }
                if (x2 == 2) pos = getVector3(inventoryItem[x2].Trim());
                if (x2 == 3) rot = getQuaternion(inventoryItem[x2].Trim());
                if (x2 == 4)
                {
                    // int.Parse throws on a non-numeric owner field, which stops processing at
                    // that record.
                    pid = int.Parse(inventoryItem[x2].Trim());
                    if (removeItem)
                    {
                        removeInventoryItem(itemName);
                    }
                    else
                    {
                        var iitem = addInventoryItem(itemName, itemGO, itemLayer, pid, pos, rot);
                        // Owner 0 marks items spawned by spawnInventory or SpawnItem; parenting
                        // keeps them under this manager on joining clients as well.
                        if (pid == 0) iitem.transform.SetParent(transform);
                    }
                    x++;
                }
            }
        }
    }
    /// <summary>
    /// Parses Vector3.ToString output by dropping the first and last characters (the parentheses)
    /// and splitting on commas. Example: (1.00, 0.50, 2.00) gives 1.00, 0.50 and 2.00, and
    /// float.Parse accepts the leading spaces.
    /// </summary>
    private Vector3 getVector3(string rString)
    {
        string[] temp = rString.Substring(1, rString.Length - 2).Split(',');
        float x = float.Parse(temp[0]);
        float y = float.Parse(temp[1]);
        float z = float.Parse(temp[2]);
        return new Vector3(x, y, z);
    }
    /// <summary>
    /// Same parsing for four components in x, y, z, w order, matching Quaternion.ToString.
    /// </summary>
    private Quaternion getQuaternion(string rString)
    {
        string[] temp = rString.Substring(1, rString.Length - 2).Split(',');
        float x = float.Parse(temp[0]);
        float y = float.Parse(temp[1]);
        float z = float.Parse(temp[2]);
        float w = float.Parse(temp[3]);
        return new Quaternion(x, y, z, w);
    }
    /// <summary>
    /// Moves a registered item into the local player's hand and tells the other clients to show it
    /// on this player's model. The name must already be in hitems, because the entry is used
    /// without a null check.
    /// </summary>
    private void putInHand(string itemName)
    {
        var ic = (ItemClass)hitems[itemName];

        setItemProps(ic.itemGO, "inventoryhand", PhotonNetwork.player.ID, Vector3.zero, Quaternion.identity);
        ic.itemLayer = "inventoryhand";
        ic.ownerID = PhotonNetwork.player.ID;
        hitems[itemName] = ic;

        photonView.RPC("putItemInHand", PhotonTargets.Others, itemName, PhotonNetwork.player.ID);
    }

    /// <summary>
    /// Runs on the other clients: finds each Player-tagged object owned by pid, other than the
    /// local player, and attaches the item to it.
    /// </summary>
    [PunRPC]
    private void putItemInHand(string itemName, int pid)
    {
        var gos = GameObject.FindGameObjectsWithTag("Player");
        foreach (GameObject g in gos)
        {
            if ((g != player) && (g.GetComponent<PhotonView>().ownerId == pid))
            {
                showRemotePlayerHandItem(g, itemName, pid);
            }
        }
    }

    /// <summary>
    /// Hides whatever the remote model shows on its hand-prefixed children, then attaches the named
    /// item to the child called weapon. If several children are named weapon the last one visited
    /// is used; with no such child only the hiding happens.
    /// </summary>
    private void showRemotePlayerHandItem(GameObject pplayer, string itemName, int pid)
    {
        
        GameObject remoteWeaponBone = null;
        var handBones = new List<GameObject>();

        var playerBodyTransforms = pplayer.transform.GetComponentsInChildren<Transform>();

        foreach (var t in playerBodyTransforms)
        {
            if (t.gameObject.name == "weapon")
                remoteWeaponBone = t.gameObject;

            if (t.gameObject.name.StartsWith("hand"))
                handBones.Add(t.gameObject);
        }


        foreach (var handBone in handBones)
        {
            putAwayWeaponRemotePlayer(handBone);
        }

        // The item is attached only when the name is non-empty and a weapon bone was found.
        if (itemName != string.Empty && itemName != string.Empty && remoteWeaponBone != null)
        {
            holdWeaponRemotePlayer(remoteWeaponBone, itemName, pid);
        }
    }

    /// <summary>
    /// Hides only the first renderer found under the given object.
    /// </summary>
    private void putAwayWeaponRemotePlayer(GameObject handitem)
    {
        handitem.GetComponentInChildren<Renderer>().enabled = false;
    }

    /// <summary>
    /// Attaches a registered item to a remote player's bone: collider off, kinematic, snapped to
    /// the bone's origin and visible. The registry entry is updated to the hand layer for pid, and
    /// names not in the registry are ignored.
    /// </summary>
    private void holdWeaponRemotePlayer(GameObject remoteWeaponBone, string itemName, int pid)
    {
        string igroup = getGroup(itemName);
        string itype = getType(itemName);
        var ic = (ItemClass)hitems[itemName];
        if (ic != null) {
            var iGO = ic.itemGO;
            iGO.GetComponent<Collider>().enabled = false;
            iGO.GetComponent<Rigidbody>().isKinematic = true;
            iGO.transform.parent = remoteWeaponBone.transform;
            iGO.transform.localPosition = Vector3.zero;
            iGO.transform.localRotation = Quaternion.identity;
            iGO.GetComponentInChildren<Renderer>().enabled = true;
            ic.itemLayer = "inventoryhand";
            ic.ownerID = pid;
            hitems[itemName] = ic;
        }
    }

    /// <summary>
    /// Handles every inventory UI button. Toggles fire on both selection and deselection, so the
    /// toggle is remembered first and deselection events stop there. Body and backpack buttons
    /// record the selected item and enable the fitting action buttons. The action buttons, shop and
    /// rotate buttons go to clickActionBtn instead, and every call ends by saving the player's
    /// items.
    /// </summary>
    public void processBtn(GameObject btnGO)
    {
        var toggle = btnGO.GetComponent<Toggle>();
        if (toggle != null) lastSelection = toggle;
        if ( (toggle != null) && (!toggle.isOn) ) return;//event received from an unselected button. ignore.
        string btnName = btnGO.name;
        var toggleVal = string.Empty;
        // Buttons start disabled, so a click on an empty slot leaves nothing enabled.
        showInventoryActionBtn(string.Empty);

        if (btnName != "putAwayItemBtn" &&
            btnName != "useItemBtn" &&
            btnName != "dropItemBtn" &&
            btnName != "shopItemBtn" &&
            btnName != "rotateBtn")
        {
            // Only body and backpack buttons play the click sound; action buttons play their own
            // sounds in clickActionBtn.
            SoundManager.instance.playSound("buttonClick", Camera.main.transform.position, 1, 1, false);
            showInventoryActionBtn(string.Empty);

            switch (btnName)
            {
                // Body buttons read bbody by slot index; the later actions choose the body slot
                // from currentItemType, not from currentSlot.
                case "btnHead":
                    currentButtonType = "body";
                    currentItem = bbody[0].itemName;
                    currentItemGroup = getGroup(currentItem);
                    currentItemType = getType(currentItem);
                    if (currentItem != string.Empty)
                    {
                        // Put-away is offered only while the open backpack has fewer used slots
                        // than backpackCapacity; drop is offered either way.
                        if (backPackSlotsUsed() < aa.instance.backpackCapacity)
                            showInventoryActionBtn("putaway,drop");
                        else
                            showInventoryActionBtn("drop");
                    }
                    else
                        showInventoryActionBtn(string.Empty);

                    break;
                case "btnFace":
                    currentButtonType = "body";
                    currentItem = bbody[1].itemName;
                    currentItemGroup = getGroup(currentItem);
                    currentItemType = getType(currentItem);
                    if (currentItem != string.Empty)
                    {
                        if (backPackSlotsUsed() < aa.instance.backpackCapacity)
                            showInventoryActionBtn("putaway,drop");
                        else
                            showInventoryActionBtn("drop");
                    }
                    else
                        showInventoryActionBtn(string.Empty);

                    break;
                case "btnTops":
                    currentButtonType = "body";
                    currentSlot = 2;
                    currentItem = bbody[2].itemName;
                    currentItemGroup = getGroup(currentItem);
                    currentItemType = getType(currentItem);
                    if (currentItem != string.Empty)
                    {
                        // The default clothing group gets no actions, so it cannot be put away or
                        // dropped.
                        if (currentItemGroup == "tops-tshirt")
                            showInventoryActionBtn(string.Empty);
                        else if (backPackSlotsUsed() < aa.instance.backpackCapacity)
                            showInventoryActionBtn("putaway,drop");
                        else
                            showInventoryActionBtn("drop");
                    }
                    else
                        showInventoryActionBtn(string.Empty);

                    break;
                case "btnLegs":
                    currentButtonType = "body";
                    currentSlot = 3;
                    currentItem = bbody[3].itemName;
                    currentItemGroup = getGroup(currentItem);
                    currentItemType = getType(currentItem);
                    if (currentItem != string.Empty)
                    {
                        if (currentItemGroup == "legs-jeans")
                            showInventoryActionBtn(string.Empty);
                        else if (backPackSlotsUsed() < aa.instance.backpackCapacity)
                            showInventoryActionBtn("putaway,drop");
                        else
                            showInventoryActionBtn("drop");
                    }
                    else
                        showInventoryActionBtn(string.Empty);

                    break;
                case "btnFeet":
                    currentButtonType = "body";
                    currentSlot = 4;
                    currentItem = bbody[4].itemName;
                    currentItemGroup = getGroup(currentItem);
                    currentItemType = getType(currentItem);
                    if (currentItem != string.Empty)
                    {
                        if (currentItemGroup == "feet-runners")
                            showInventoryActionBtn(string.Empty);
                        else if (backPackSlotsUsed() < aa.instance.backpackCapacity)
                            showInventoryActionBtn("putaway,drop");
                        else
                            showInventoryActionBtn("drop");
                    }
                    else
                        showInventoryActionBtn(string.Empty);

                    break;
                case "btnHand":
                    currentButtonType = "body";
                    currentSlot = 1;
                    currentItem = bbody[5].itemName;
                    currentItemGroup = getGroup(currentItem);
                    currentItemType = getType(currentItem);
                    if (currentItem != string.Empty)
                    {
                        if (backPackSlotsUsed() < aa.instance.backpackCapacity)
                            showInventoryActionBtn("putaway,drop");
                        else
                            showInventoryActionBtn("drop");
                    }
                    else
                        showInventoryActionBtn(string.Empty);

                    break;
            }
            // Backpack buttons are named invBtn followed by a one-based slot number. A 7-character
            // name holds one digit, e.g. invBtn5 gives 5; otherwise two digits are read, e.g.
            // invBtn12 gives 12.
            if (btnName.StartsWith("invBtn"))
            {
                //backpack
                currentButtonType = "backpack";
                if (btnName.Length == 7)
                    currentSlot = int.Parse(btnName.Substring(6, 1));
                else
                    currentSlot = int.Parse(btnName.Substring(6, 2));

                // Reads from the backpack whose toggle is on, so the same button number refers to
                // a different slot record in each backpack.
                currentItem = getBackPackItemAt(BackpackIndex, currentSlot);
                currentItemType = getType(currentItem);
                currentItemGroup = getGroup(currentItem);

                var btnlist = new List<string>();

                // When the group has no prefab, no actions are enabled.
                var igo = getPrefab(currentItemGroup);
                if (igo == null)
                {
                    showInventoryActionBtn(string.Empty);
                }
                else if (currentItem.Contains("bag"))
                {
                    // A bag can be used only while at least one of the two extra backpacks is
                    // still locked; once both are unlocked only drop remains.
                    if (aa.instance.ppbackpack1 && aa.instance.ppbackpack2)
                    {
                        btnlist.Add("drop");
                    }
                    else
                    {
                        btnlist.Add("use");
                        btnlist.Add("drop");
                    }
                    showInventoryActionBtn(string.Join(",", btnlist.ToArray()));
                }
                else
                {
                    // Other items get drop and use according to their prefab's Droppable and
                    // Useable flags.
                    var ipg = igo.GetComponent<ItemProps>();
                    if (ipg.Droppable) btnlist.Add("drop");
                    if (ipg.Useable) btnlist.Add("use");
                }
                showInventoryActionBtn(string.Join(",", btnlist.ToArray()));
            }
        }
        else
        {
            clickActionBtn(btnName);
        }

        savePlayerItems();
    }

    /// <summary>
    /// Enables each action button whose keyword occurs in the comma list; e.g. putaway,drop enables
    /// put-away and drop and disables use.
    /// </summary>
    private void showInventoryActionBtn(string thebtns)
    {
        hudconPutAwayItem.interactable = thebtns.Contains("putaway");
        hudconDropItem.interactable = thebtns.Contains("drop");
        hudconUseItem.interactable = thebtns.Contains("use");
    }

    /// <summary>
    /// Counts occupied slots in the open backpack only, so capacity checks elsewhere ignore the
    /// other two backpacks.
    /// </summary>
    public int backPackSlotsUsed()
    {
        int ibackPackSlotsUsed = 0;
        for (int i = 0; i < bpack[BackpackIndex].Length; i++)
        {
            if (bpack[BackpackIndex][i].itemName != string.Empty) ibackPackSlotsUsed++;
        }
        return ibackPackSlotsUsed;
    }

    /// <summary>
    /// Frees a one-based slot of the open backpack by clearing its name and hiding its image; its
    /// type, group and GameObject fields keep their old values. Notifies the inventory UI.
    /// </summary>
    private void removeBackPackItem(int theslot)
    {
        bpack[BackpackIndex][theslot - 1].itemName = string.Empty;
        bpacks[BackpackIndex][theslot - 1].enabled = false;
        UI_Inventory.Instance.OnInventoryItemsChange();
    }


    /// <summary>
    /// One-based slot lookup: slot 1 reads index 0.
    /// </summary>
    private string getBackPackItemAt(int backpack, int theslot)
    {
        return bpack[backpack][theslot - 1].itemName;
    }

    /// <summary>
    /// Runs the chosen action on the current selection, resets the action buttons and deselects the
    /// last toggle. The inventory UI is notified for any name, including ones that match no case.
    /// </summary>
    public void clickActionBtn(string btnName)
    {
        switch (btnName)
        {
            case "useItemBtn":
                useBackPackItem();
                showInventoryActionBtn(string.Empty);
                if (lastSelection != null) lastSelection.isOn = false;
                break;
            case "putAwayItemBtn":
                SoundManager.instance.playSound("useInventory", Camera.main.transform.position, 1, 1, false);
                putAwayBodyItem();
                showInventoryActionBtn(string.Empty);
                if (lastSelection != null) lastSelection.isOn = false;
                break;
            case "dropItemBtn":
                SoundManager.instance.playSound("dropInventory", Camera.main.transform.position, 1, 1, false);
                dropItem();
                showInventoryActionBtn(string.Empty);
                if (lastSelection != null) lastSelection.isOn = false;
                break;
        }
        UI_Inventory.Instance.OnInventoryItemsChange();
    }

    /// <summary>
    /// Applies the selected backpack item by type. Clothing swaps into its body slot, and hand or
    /// reso items replace the held item, which goes back into the backpack hidden. Food, drink and
    /// meds apply their effects and are hidden and removed, while xtra items run their own effect.
    /// The icon is read from the group prefab first, which throws when there is none; at the end
    /// the outfit is broadcast only if the body changed, and items are saved.
    /// </summary>
    public void useBackPackItem()
    {
        changedBodyItems = false;
        string previtem = string.Empty;
        Sprite itemicon = getPrefab(currentItemGroup).GetComponent<ItemProps>().icon;
        switch (currentItemType)
        {
            case "head":
                imgHead.enabled = true;
                imgHead.sprite = itemicon;
                moveBackPackItemToBody(0);

                changedBodyItems = true;
                SoundManager.instance.playSound("useInventory", Camera.main.transform.position, 1, 1, false);
                break;
            case "face":
                imgFace.enabled = true;
                imgFace.sprite = itemicon;
                moveBackPackItemToBody(1);

                changedBodyItems = true;
                SoundManager.instance.playSound("useInventory", Camera.main.transform.position, 1, 1, false);
                break;
            case "tops":
                imgTops.enabled = true;
                imgTops.sprite = itemicon;
                moveBackPackItemToBody(2);

                changedBodyItems = true;
                SoundManager.instance.playSound("useInventory", Camera.main.transform.position, 1, 1, false);
                break;
            case "legs":
                imgLegs.enabled = true;
                imgLegs.sprite = itemicon;
                moveBackPackItemToBody(3);

                changedBodyItems = true;
                SoundManager.instance.playSound("useInventory", Camera.main.transform.position, 1, 1, false);
                break;
            case "feet":
                imgFeet.enabled = true;
                imgFeet.sprite = itemicon;
                moveBackPackItemToBody(4);

                changedBodyItems = true;
                SoundManager.instance.playSound("useInventory", Camera.main.transform.position, 1, 1, false);
                break;
            case "hand":
                imgHand.enabled = true;
                imgHand.sprite = itemicon;

                // The selected item leaves the backpack before the previous hand item is added, so
                // even with every slot taken the freed slot can receive it.
                previtem = bbody[5].itemName;
                removeBackPackItemByName(currentItem);
                if (previtem != string.Empty)
                {
                    addInventoryItem(previtem, null, "inventoryhidden", PhotonNetwork.player.ID, Vector3.zero, Quaternion.identity);
                    addBackPackItem(previtem, null);
                }
                bbody[5].itemName = currentItem;
                // Registering under the local player's ID makes setItemProps attach the GameObject
                // to this player's weapon bone and set currentHandItem.
                addInventoryItem(currentItem, null, "inventoryhand", PhotonNetwork.player.ID, Vector3.zero, Quaternion.identity);
                updatePlayerHandAnimation(currentItem, currentItemGroup, currentItemType);

                changedBodyItems = true;
                SoundManager.instance.playSound("useInventory", Camera.main.transform.position, 1, 1, false);
                break;
            case "meds":
                // Effects come from the group prefab's ItemProps; the consumed GameObject is kept
                // but hidden, not destroyed.
                consumeItem(currentItem);
                removeBackPackItemByName(currentItem);
                addInventoryItem(currentItem, null, "inventoryhidden", PhotonNetwork.player.ID, Vector3.zero, Quaternion.identity);
                changedBodyItems = false;
                SoundManager.instance.playSound("eating", Camera.main.transform.position, 1, 1, false);
                break;
            case "food":
                consumeItem(currentItem);
                removeBackPackItemByName(currentItem);
                addInventoryItem(currentItem, null, "inventoryhidden", PhotonNetwork.player.ID, Vector3.zero, Quaternion.identity);
                changedBodyItems = false;
                SoundManager.instance.playSound("eating", Camera.main.transform.position, 1, 1, false);
                break;
            case "drnk":
                consumeItem(currentItem);
                removeBackPackItemByName(currentItem);
                addInventoryItem(currentItem, null, "inventoryhidden", PhotonNetwork.player.ID, Vector3.zero, Quaternion.identity);
                changedBodyItems = false;
                SoundManager.instance.playSound("drinking", Camera.main.transform.position, 1, 1, false); 
                break;
            case "xtra":
                // The xtra effect is chosen by group rather than by the item's prefab values.
                consumeXtraItem(currentItemGroup);
                removeBackPackItemByName(currentItem);
                addInventoryItem(currentItem, null, "inventoryhidden", PhotonNetwork.player.ID, Vector3.zero, Quaternion.identity);
                changedBodyItems = false;
                break;
            case "reso":
                imgHand.enabled = true;
                imgHand.sprite = itemicon;

                previtem = bbody[5].itemName;
                removeBackPackItemByName(currentItem);
                if (previtem != string.Empty) {
                    addInventoryItem(previtem, null, "inventoryhidden", PhotonNetwork.player.ID, Vector3.zero, Quaternion.identity);
                    addBackPackItem(previtem, null);
                }
                bbody[5].itemName = currentItem;
                addInventoryItem(currentItem, null, "inventoryhand", PhotonNetwork.player.ID, Vector3.zero, Quaternion.identity);
                updatePlayerHandAnimation(currentItem, currentItemGroup, currentItemType);

                changedBodyItems = true;
                SoundManager.instance.playSound("useInventory", Camera.main.transform.position, 1, 1, false);
                break;
        }
        showBodyItems();
        if (changedBodyItems) sendBodyItems();
        savePlayerItems();
    }

    /// <summary>
    /// Clears up to count backpack slots whose stored group matches, scanning the main, second and
    /// third backpacks in slot order. A count of zero or less clears every match, because cnt is
    /// already 1 at the first comparison. Registry entries and saved data are left untouched, and
    /// the inventory UI is not notified.
    /// </summary>
    public void ConsumeItems(string itemGroup, int count) {
        int cnt = 0;
        for (int x = 0; x < 3; x++) {
            for (int i = 0; i < bpack[x].Length; i++) {
                if (bpack[x][i].itemGroup == itemGroup) {
                    bpack[x][i].itemName = string.Empty;
                    bpack[x][i].itemGroup = string.Empty;
                    bpack[x][i].itemType = string.Empty;
                    bpack[x][i].itemGO = null;
                    bpack[x][i].inPack = false;
                    bpacks[x][i].enabled = false;
                    cnt++;
                    if ( cnt == count ) return;
                }
            }
        }
    }

    /// <summary>
    /// Counts slots across all three backpacks whose stored group exactly equals itemGroup.
    /// </summary>
    public int ItemGroupCount(string itemGroup)
    {
        int cnt = 0;
        for (int x = 0; x < 3; x++) {
            for (int i = 0; i < bpack[x].Length; i++) {
                if (bpack[x][i].itemGroup == itemGroup)
                    cnt++;
            }
        }
        return cnt;
    }

    /// <summary>
    /// Hides the held item and empties the hand slot, clears the selection and the hold animation,
    /// then refreshes the renderers, broadcasts the outfit and saves.
    /// </summary>
    public void ConsumeHeldItem() {
        addInventoryItem(bbody[5].itemName, null, "inventoryhidden", PhotonNetwork.player.ID, Vector3.zero, Quaternion.identity);
        bbody[5].itemName = string.Empty;
        currentItem = currentItemGroup = currentItemType = string.Empty;
        imgHand.enabled = false;
        imgHand.sprite = null;
        updatePlayerHandAnimation(currentItem, currentItemGroup, currentItemType);
        showBodyItems();
        sendBodyItems();
        savePlayerItems();
    }

    /// <summary>
    /// Sends the held item to both the first-person controller and the HUD model; empty strings
    /// mean nothing is held.
    /// </summary>
    private void updatePlayerHandAnimation(string cItem, string cItemGroup, string cItemType)
    {
        player.transform.GetComponent<LocalPlayerMove>().setHoldItem(cItem, cItemGroup, cItemType); //sets hoilding weapon information
        hudPlayer.GetComponent<hudPlayer>().setHoldItem(cItemGroup);
    }

    /// <summary>
    /// Moves the backpack item at currentSlot of the open backpack into a body slot, copying only
    /// the name. A displaced body item goes back through addBackPackItem after the slot is freed,
    /// so it may take that same slot. E.g. wearing head-booniehat:4 and using head-armyhelmet:2
    /// from slot 3 of a full, open main backpack leaves the boonie hat in slot 3.
    /// </summary>
    private void moveBackPackItemToBody(int bodyslot)
    {
        if (bbody[bodyslot].itemName == string.Empty)
        {
            bbody[bodyslot].itemName = bpack[BackpackIndex][currentSlot - 1].itemName;
            removeBackPackItem(currentSlot);
        }
        else
        {
            string previtem = bbody[bodyslot].itemName;
            bbody[bodyslot].itemName = bpack[BackpackIndex][currentSlot - 1].itemName;
            removeBackPackItem(currentSlot);
            addBackPackItem(previtem, null);
        }
        savePlayerItems();
    }

    /// <summary>
    /// Moves the selected body item into the backpack. Tops, legs and feet fall back to their
    /// default groups. Hand and reso items are hidden, their melee trigger is switched off when the
    /// group is melee, and the hold animation is cleared. A type matching no case uses slot 0; the
    /// change goes to other clients as a hidden item owned by -1, then the outfit is broadcast and
    /// items saved.
    /// </summary>
    public void putAwayBodyItem()
    {
        changedBodyItems = true;
        string previtem = string.Empty;
        int bodyslotnum = 0;
        switch (currentItemType)
        {
            case "head":
                bodyslotnum = 0;
                imgHead.enabled = false;
                break;
            case "face":
                bodyslotnum = 1;
                imgFace.enabled = false;
                break;
            case "tops":
                bodyslotnum = 2;
                imgTops.enabled = false;
                break;
            case "legs":
                bodyslotnum = 3;
                imgLegs.enabled = false;
                break;
            case "feet":
                bodyslotnum = 4;
                imgFeet.enabled = false;
                break;
            case "hand":
                bodyslotnum = 5;
                imgHand.enabled = false;
                break;
            case "reso":
                bodyslotnum = 5;
                imgHand.enabled = false;
                PlaceItem.Instance.resourceBeingPlaced = null;
                break;
        }

        previtem = bbody[bodyslotnum].itemName;
        bbody[bodyslotnum].itemName = string.Empty;
        if (currentItemType == "tops") bbody[2].itemName = "tops-tshirt";
        if (currentItemType == "legs") bbody[3].itemName = "legs-jeans";
        if (currentItemType == "feet") bbody[4].itemName = "feet-runners";
        if (currentItemType == "hand" || currentItemType == "reso")
        {
            // Owner -1 keeps setItemProps from resetting the placement state or reassigning
            // currentHandItem; both are handled here instead.
            addInventoryItem(previtem, null, "inventoryhidden", -1, Vector3.zero, Quaternion.identity);
            if (meleeWeapons.Contains(currentItemGroup))
            {
                currentHandItem.GetComponent<meleeTrigger>().enabled = false;
            }
            currentHandItem = null;
            updatePlayerHandAnimation(string.Empty, string.Empty, string.Empty);
        }

        // addBackPackItem rejects the default clothing groups and does no capacity check;
        // processBtn offers put-away only while there is room.
        addBackPackItem(previtem, null);

        showBodyItems();
        updateRemoteInventory(currentItem, "inventoryhidden", -1, Vector3.zero, Quaternion.identity);
        if (changedBodyItems) sendBodyItems();
        savePlayerItems();
    }

    /// <summary>
    /// Drops the selected item half a unit ahead of and to the right of the player, with a random
    /// rotation. Body items clear their slot, restoring default clothing; backpack items are
    /// removed by name from the open backpack. The world copy and its broadcast happen only while
    /// ppturd is 0, with owner -1. The outfit is broadcast and items are saved on every call.
    /// </summary>
    private void dropItem()
    {
        var newItemPos = player.transform.position;
        newItemPos += player.transform.forward * 0.5f;
        newItemPos += player.transform.right * 0.5f;
        var newItemrot = Random.rotation;

        if (currentButtonType == "body")
        {
            string previtem = string.Empty;
            changedBodyItems = true;
            int bodyslotnum = 0; ;
            previtem = getBodyItemAt(currentItemType);

            clearBodySlot(currentItemType);
            if (aa.instance.ppturd == 0) 
            {
                addInventoryItem(currentItem, null, "inventory", -1, newItemPos, newItemrot);
            }
            if (currentItemType == "hand" || currentItemType == "reso")
                updatePlayerHandAnimation(string.Empty, string.Empty, string.Empty);
        }
        else
        {
            removeBackPackItemByName(currentItem);
            if (aa.instance.ppturd == 0) 
            {
                addInventoryItem(currentItem, null, "inventory", -1, newItemPos, newItemrot);
            }
        }
        showBodyItems();
        sendBodyItems();
        if (aa.instance.ppturd == 0) 
        {
            updateRemoteInventory(currentItem, "inventory", -1, newItemPos, newItemrot);
        }
        if (currentItemType == "hand" || currentItemType == "reso")
            currentHandItem = null;
        savePlayerItems();
    }

    /// <summary>
    /// Empties a body slot by type and hides its icon. Tops, legs and feet get their default group
    /// instead of an empty name, and reso also clears the resource being placed.
    /// </summary>
    private void clearBodySlot(string slot)
    {
        switch (slot)
        {
            case "head":
                bbody[0].itemName = string.Empty;
                imgHead.enabled = false;
                break;
            case "face":
                bbody[1].itemName = string.Empty;
                imgFace.enabled = false;
                break;
            case "tops":
                bbody[2].itemName = "tops-tshirt";
                imgTops.enabled = false;
                break;
            case "legs":
                bbody[3].itemName = "legs-jeans";
                imgLegs.enabled = false;
                break;
            case "feet":
                bbody[4].itemName = "feet-runners";
                imgFeet.enabled = false;
                break;
            case "hand":
                bbody[5].itemName = string.Empty;
                imgHand.enabled = false;
                break;
            case "reso":
                bbody[5].itemName = string.Empty;
                imgHand.enabled = false;
                PlaceItem.Instance.resourceBeingPlaced = null;
                break;
        }

    }

    /// <summary>
    /// Name in the body slot for a type; reso and unknown types give an empty string.
    /// </summary>
    private string getBodyItemAt(string itemType)
    {
        switch (itemType)
        {
            case "head":
                return bbody[0].itemName;
            case "face":
                return bbody[1].itemName;
            case "tops":
                return bbody[2].itemName;
            case "legs":
                return bbody[3].itemName;
            case "feet":
                return bbody[4].itemName;
            case "hand":
                return bbody[5].itemName;
        }
        return string.Empty;
    }

    /// <summary>
    /// Works like moveBackPackItemToBody but copies type, group and GameObject along with the name,
    /// and passes the displaced item's GameObject to addBackPackItem.
    /// </summary>
    private void moveBackPackItemToBody2(int bodyslotnum)
    {
        string previtem = string.Empty;
        var previtemTypeName = string.Empty;
        var previtemGroupName = string.Empty;
        GameObject previtemGo = null;

        if (bbody[bodyslotnum].itemName == string.Empty)
        {
            bbody[bodyslotnum].itemName = bpack[BackpackIndex][currentSlot - 1].itemName;
            bbody[bodyslotnum].itemType = bpack[BackpackIndex][currentSlot - 1].itemType;
            bbody[bodyslotnum].itemGroup = bpack[BackpackIndex][currentSlot - 1].itemGroup;
            bbody[bodyslotnum].itemGO = bpack[BackpackIndex][currentSlot - 1].itemGO;

            removeBackPackItem(currentSlot);
        }
        else
        {
            previtem = bbody[bodyslotnum].itemName;
            previtemTypeName = bbody[bodyslotnum].itemType;
            previtemGroupName = getGroup(bbody[bodyslotnum].itemName);
            previtemGo = bbody[bodyslotnum].itemGO;
            bbody[bodyslotnum].itemName = bpack[BackpackIndex][currentSlot - 1].itemName;
            bbody[bodyslotnum].itemType = bpack[BackpackIndex][currentSlot - 1].itemType;
            bbody[bodyslotnum].itemGroup = bpack[BackpackIndex][currentSlot - 1].itemGroup;
            bbody[bodyslotnum].itemGO = bpack[BackpackIndex][currentSlot - 1].itemGO;

            removeBackPackItem(currentSlot);
            addBackPackItem(previtem, previtemGo);
        }
    }

    /// <summary>
    /// Frees the first slot in the open backpack whose name matches exactly and reports whether one
    /// was found; the other two backpacks are not searched.
    /// </summary>
    public bool removeBackPackItemByName(string theItemName)
    {
        for (int i = 0; i < bpack[BackpackIndex].Length; i++)
        {
            if (bpack[BackpackIndex][i].itemName == theItemName)
            {
                bpack[BackpackIndex][i].itemName = string.Empty;
                bpack[BackpackIndex][i].itemGroup = string.Empty;
                bpack[BackpackIndex][i].itemType = string.Empty;
                bpack[BackpackIndex][i].itemGO = null;
                bpack[BackpackIndex][i].inPack = false;
                bpacks[BackpackIndex][i].enabled = false;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Builds a comma list of worn groups and enables each clothing piece whose object name occurs
    /// in it as a substring. Example: head slot head-armyhelmet:2 with defaults elsewhere gives
    /// head-armyhelmet,,tops-tshirt,legs-jeans,feet-runners,, so a piece named tops-tshirt is
    /// shown. The turd entry is added for the first-person pieces only.
    /// </summary>
    private void showBodyItems()
    {
        string activeBodyItems = string.Empty;

        activeBodyItems += getGroup(bbody[0].itemName) + ",";
        activeBodyItems += getGroup(bbody[1].itemName) + ",";
        activeBodyItems += getGroup(bbody[2].itemName) + ",";
        activeBodyItems += getGroup(bbody[3].itemName) + ",";
        activeBodyItems += getGroup(bbody[4].itemName) + ",";
        activeBodyItems += getGroup(bbody[5].itemName) + ",";

        string allBodyItems = activeBodyItems;
        if (aa.instance.ppturd == 1)
        {
                allBodyItems += "turd,";
        }

        foreach (GameObject tbody in playerClothing)
        {
            if (allBodyItems.Contains(tbody.name))
            {
                tbody.GetComponentInChildren<Renderer>().enabled = true;
            }
            else
            {
                tbody.GetComponentInChildren<Renderer>().enabled = false;
            }
        }

        foreach (var hudItem in playerHudClothing)
        {
            if (activeBodyItems.Contains(hudItem.name))
                hudItem.GetComponentInChildren<Renderer>().enabled = true;
            else
                hudItem.GetComponentInChildren<Renderer>().enabled = false;
        }
    }

    /// <summary>
    /// Hides the item's renderer and clears the hold state on the first-person controller only; the
    /// HUD model is not updated.
    /// </summary>
    private void putAwayWeapon(GameObject invGO)
    {
        invGO.GetComponentInChildren<Renderer>().enabled = false;
        player.transform.GetComponent<LocalPlayerMove>().setHoldItem(string.Empty, string.Empty, string.Empty); //sets hoilding weapon information
    }

    /// <summary>
    /// Registry lookup that returns null for unknown names and for entries whose GameObject is
    /// missing or destroyed.
    /// </summary>
    public GameObject getItemGO(string itemName)
    {
        var ic = (ItemClass)hitems[itemName];
        if (ic == null) return null;
        GameObject ago = ic.itemGO;
        if (ago == null)
            return null;
        return ago;
    }
    
    /// <summary>
    /// Finds the first Player-tagged object whose PhotonView owner equals pid and returns the
    /// weaponBone of its NetworkPlayerMove. Prints an error and returns null when no player
    /// matches.
    /// </summary>
    private GameObject getPlayerWeaponBone(int pid)
    {
        var gos = GameObject.FindGameObjectsWithTag("Player");
        GameObject playerGO = null;
        GameObject weaponBone = null;

        foreach (GameObject g in gos)
        {
            if (g.GetComponent<PhotonView>().ownerId == pid)
            {
                playerGO = g;
                break;
            }
        }

        if (playerGO != null)
        {
            weaponBone = playerGO.GetComponent<NetworkPlayerMove>().weaponBone;
        }
        else
        {
            print("ERROR PLAYER NOT FOUND");
        }
        return weaponBone;
    }

    /// <summary>
    /// Picks up an item from the world, or plays a full-backpack sound when the open backpack has
    /// reached backpackCapacity. Otherwise the item is registered hidden with owner -1, placed in
    /// the first free slot and sent to the other clients. The capacity check looks only at the open
    /// backpack, while addBackPackItem fills slots starting from the main one.
    /// </summary>
    public void takeInventory(string itemName)
    {
        var backpackfull = false;
        if (backPackSlotsUsed() >= aa.instance.backpackCapacity) backpackfull = true;
        if (backpackfull) {
            SoundManager.instance.playSound("backpackfull", Camera.main.transform.position, 0.5f, 1, false);
        } else {
            SoundManager.instance.playSound("pickupitem", Camera.main.transform.position, 1, 1, false);
            string igroup = getGroup(itemName);
            string itype = getType(itemName);
            addInventoryItem(itemName, null, "inventoryhidden", -1, Vector3.zero, Quaternion.identity);
            addBackPackItem(itemName, null);
            updateRemoteInventory(itemName, "inventoryhidden", -1, Vector3.zero, Quaternion.identity);
        }
    }

    /// <summary>
    /// Sends the worn groups of the five clothing slots as a comma list, the full name of the held
    /// item and the ppturd value to the other clients, tagged with the local player ID.
    /// </summary>
    public void sendBodyItems()
    {
        string activeBodyItems = string.Empty;
        string activeHandItems = string.Empty;

        activeBodyItems += getGroup(bbody[0].itemName) + ",";
        activeBodyItems += getGroup(bbody[1].itemName) + ",";
        activeBodyItems += getGroup(bbody[2].itemName) + ",";
        activeBodyItems += getGroup(bbody[3].itemName) + ",";
        activeBodyItems += getGroup(bbody[4].itemName) + ",";
        // The hand entry keeps the full unique name because receivers register that exact item in
        // the hand.
        activeHandItems = bbody[5].itemName;
        photonView.RPC("rpc_sendBodyItems", PhotonTargets.Others, PhotonNetwork.player.ID, activeBodyItems, activeHandItems, aa.instance.ppturd);
    }

    /// <summary>
    /// Applies another client's outfit to every Player-tagged object owned by that client.
    /// </summary>
    [PunRPC]
    private void rpc_sendBodyItems(int pid, string bodyitems, string handitem, int turd)
    {
        //find the player with this pid
        var gos = GameObject.FindGameObjectsWithTag("Player");

        foreach (GameObject g in gos)
        {
            if (g.GetComponent<PhotonView>().ownerId == pid)
            {
                updateRemotePlayerClothes(pid, bodyitems, handitem, g, turd);
            }
        }
    }

    /// <summary>
    /// Shows each head, face, tops, legs or feet child whose name occurs in the comma list and
    /// hides the rest, and toggles the child named turd by the flag. Each hand-prefixed child goes
    /// through setItemProps as hidden, which also unparents it and moves it to the world origin. A
    /// non-empty hand item is then registered in hand for pid, which attaches it to that player's
    /// weapon bone.
    /// </summary>
    private void updateRemotePlayerClothes(int pid, string bodyitems, string handitem, GameObject pplayer, int turd)
    {
        var playerBodyTransforms = pplayer.transform.GetComponentsInChildren<Transform>();

        foreach (var t in playerBodyTransforms)
        {
            if (t.gameObject.name.StartsWith("head") ||
                t.gameObject.name.StartsWith("face") ||
                t.gameObject.name.StartsWith("tops") ||
                t.gameObject.name.StartsWith("legs") ||
                t.gameObject.name.StartsWith("feet")
                )
            {
                if (bodyitems.Contains(t.gameObject.name))
                    t.gameObject.GetComponentInChildren<Renderer>().enabled = true;
                else
                    t.gameObject.GetComponentInChildren<Renderer>().enabled = false;
            }

            if (t.gameObject.name == "turd")
            {
                if (turd == 1)
                    t.gameObject.GetComponentInChildren<Renderer>().enabled = true;
                else
                    t.gameObject.GetComponentInChildren<Renderer>().enabled = false;
            }

            if (t.gameObject.name.StartsWith("hand"))
            {
                setItemProps(t.gameObject, "inventoryhidden", pid, Vector3.zero, Quaternion.identity);
            }
        }
        if (handitem != string.Empty)
        {
            addInventoryItem(handitem, null, "inventoryhand", pid, Vector3.zero, Quaternion.identity);
        }
    }

    /// <summary>
    /// Mirrors a registry change on the other clients, which run the same addInventoryItem call.
    /// </summary>
    private void updateRemoteInventory(string itemName, string itemLayer, int pid, Vector3 pos, Quaternion rot)
    {
        photonView.RPC("rpc_updateRemoteInventory", PhotonTargets.Others, itemName, itemLayer, pid, pos, rot);
    }

    [PunRPC]
    private void rpc_updateRemoteInventory(string itemName, string itemLayer, int pid, Vector3 pos, Quaternion rot)
    {
        addInventoryItem(itemName, null, itemLayer, pid, pos, rot);
    }

    /// <summary>
    /// Targets all clients, including this one, so each of them rebroadcasts its own outfit.
    /// </summary>
    public void requestPlayerItems()
    {
        photonView.RPC("rpc_requestPlayerItems", PhotonTargets.All);
    }

    [PunRPC]
    private void rpc_requestPlayerItems()
    {
        sendBodyItems();
    }

    /// <summary>
    /// Asks the master client to send its full registry, addressed to pid.
    /// </summary>
    public void requestFullInventory(int pid)
    {
        photonView.RPC("rpc_requestFullInventory", PhotonTargets.MasterClient, pid);
    }

    /// <summary>
    /// Runs on the master client, which sends its whole registry to all other clients, addressed to
    /// pid.
    /// </summary>
    [PunRPC]
    private void rpc_requestFullInventory(int pid)
    {
        //only the master client has all items and items positions so we have to use an rpc to send the  characters and positions to the new player
        sendFullInventory(pid);
    }

    /// <summary>
    /// Flags every registry entry owned by the departed player that is not lying in the world,
    /// replacing it with a copy whose remove flag is set. sendFullInventory then emits these as
    /// code 4, so joining clients destroy the matching objects; this method destroys nothing
    /// itself. It enumerates a copy because assigning into a Hashtable during enumeration makes the
    /// enumerator throw.
    /// </summary>
    public void reviseInventoryAfterPlayerLeft(int oldPlayerID)
    {
        foreach (DictionaryEntry aitem in new Hashtable(hitems))
        {
            var ic = (ItemClass)hitems[aitem.Key];
            if (ic.ownerID == oldPlayerID && ic.itemLayer != "inventory")
            {
                var removedIc = new ItemClass();
                removedIc.itemGO = ic.itemGO;
                removedIc.itemName = ic.itemName;
                removedIc.itemGroup = ic.itemGroup;
                removedIc.itemType = ic.itemType;
                removedIc.itemLayer = ic.itemLayer;
                removedIc.ownerID = ic.ownerID;
                removedIc.remove = true;
                hitems[ic.itemName] = removedIc;
            }
        }
    }

    /// <summary>
    /// Destroys the first active GameObject with exactly this name; GameObject.Find skips inactive
    /// objects, and a missing object is ignored.
    /// </summary>
    private void removeInventoryItem(string itemName)
    {
        var ago = GameObject.Find(itemName);
        if (ago) Destroy(ago);
    }

    /// <summary>
    /// Returns all six body slot names, each followed by a comma; e.g.
    /// ,,tops-tshirt,legs-jeans,feet-runners,, when only default clothing is worn.
    /// </summary>
    public string getBodyItems()
    {
        string items = string.Empty;
        string hitems = string.Empty;

        items += bbody[0].itemName + ",";
        items += bbody[1].itemName + ",";
        items += bbody[2].itemName + ",";
        items += bbody[3].itemName + ",";
        items += bbody[4].itemName + ",";
        items += bbody[5].itemName + ",";

        return items;
    }

    /// <summary>
    /// Comma-terminated names of every slot in the open backpack, with empty slots as empty
    /// entries.
    /// </summary>
    public string getBackPackItems()
    {
        string items = string.Empty;

        for (int x = 1; x <= bpack[BackpackIndex].Length; x++)
        {
            items += getBackPackItemAt(BackpackIndex,x) + ",";
        }
        return items;
    }

    /// <summary>
    /// Throws every backpack and body item into the world near the player and broadcasts each one;
    /// does nothing while ppturd is 1. Each item gets its own offset of up to one unit forward or
    /// back and left or right, plus its own random rotation. Default clothing groups are skipped,
    /// the slots stay unchanged and nothing is saved.
    /// </summary>
    public void dropAll() {
        if (aa.instance.ppturd == 1) return;
        var dropPosition = player.transform.position; 
        dropPosition += player.transform.forward * Random.Range(-1f, 1f);
        dropPosition += player.transform.right * Random.Range(-1f, 1f);
        var newItemrot = Random.rotation;

        string itemname = string.Empty;

        // Covers all three backpacks, not only the open one, with one-based slot numbers.
        for (int b = 0; b < 3; b++)
        for (int x = 1; x <= bpack[b].Length; x++)
        {
            itemname = getBackPackItemAt(b, x);
            if (itemname != string.Empty)
            {
                dropPosition = player.transform.position;
                dropPosition += player.transform.forward * Random.Range(-1f, 1f);
                dropPosition += player.transform.right * Random.Range(-1f, 1f);
                newItemrot = Random.rotation;
                addInventoryItem(itemname, null, "inventory", -1, dropPosition, newItemrot);
                updateRemoteInventory(itemname, "inventory", -1, dropPosition, newItemrot);
            }
        }

        itemname = bbody[0].itemName;
        if (itemname != string.Empty)
        {
            dropPosition = player.transform.position;
            dropPosition += player.transform.forward * Random.Range(-1f, 1f);
            dropPosition += player.transform.right * Random.Range(-1f, 1f);
            newItemrot = Random.rotation;
            addInventoryItem(itemname, null, "inventory", -1, dropPosition, newItemrot);
            updateRemoteInventory(itemname, "inventory", -1, dropPosition, newItemrot);
        }
        itemname = bbody[1].itemName;
        if (itemname != string.Empty)
        {
            dropPosition = player.transform.position;
            dropPosition += player.transform.forward * Random.Range(-1f, 1f);
            dropPosition += player.transform.right * Random.Range(-1f, 1f);
            newItemrot = Random.rotation;
            addInventoryItem(itemname, null, "inventory", -1, dropPosition, newItemrot);
            updateRemoteInventory(itemname, "inventory", -1, dropPosition, newItemrot);
        }
        itemname = bbody[2].itemName;
        if (itemname != string.Empty && (getGroup(itemname) != "tops-tshirt"))
        {
            dropPosition = player.transform.position;
            dropPosition += player.transform.forward * Random.Range(-1f, 1f);
            dropPosition += player.transform.right * Random.Range(-1f, 1f);
            newItemrot = Random.rotation;
            addInventoryItem(itemname, null, "inventory", -1, dropPosition, newItemrot);
            updateRemoteInventory(itemname, "inventory", -1, dropPosition, newItemrot);
        }
        itemname = bbody[3].itemName;
        if (itemname != string.Empty && (getGroup(itemname) != "legs-jeans"))
        {
            dropPosition = player.transform.position;
            dropPosition += player.transform.forward * Random.Range(-1f, 1f);
            dropPosition += player.transform.right * Random.Range(-1f, 1f);
            newItemrot = Random.rotation;
            addInventoryItem(itemname, null, "inventory", -1, dropPosition, newItemrot);
            updateRemoteInventory(itemname, "inventory", -1, dropPosition, newItemrot);
        }
        itemname = bbody[4].itemName;
        if (itemname != string.Empty && (getGroup(itemname) != "feet-runners"))
        {
            dropPosition = player.transform.position;
            dropPosition += player.transform.forward * Random.Range(-1f, 1f);
            dropPosition += player.transform.right * Random.Range(-1f, 1f);
            newItemrot = Random.rotation;
            addInventoryItem(itemname, null, "inventory", -1, dropPosition, newItemrot);
            updateRemoteInventory(itemname, "inventory", -1, dropPosition, newItemrot);
        }
        itemname = bbody[5].itemName;
        if (itemname != string.Empty)
        {
            dropPosition = player.transform.position;
            dropPosition += player.transform.forward * Random.Range(-1f, 1f);
            dropPosition += player.transform.right * Random.Range(-1f, 1f);
            newItemrot = Random.rotation;
            addInventoryItem(itemname, null, "inventory", -1, dropPosition, newItemrot);
            updateRemoteInventory(itemname, "inventory", -1, dropPosition, newItemrot);
        }
    }

    /// <summary>
    /// Selects the held item and reuses putAwayBodyItem; an empty hand does nothing.
    /// </summary>
    public void putAwayHandItems()
    {
        if (bbody[5].itemName != string.Empty)
        {
            currentItem = bbody[5].itemName;
            currentItemGroup = getGroup(currentItem);
            currentItemType = getType(currentItem);
            putAwayBodyItem();
        }
    }

    /// <summary>
    /// Points currentHandItem back at the registry GameObject of the held item; an empty hand
    /// leaves it unchanged.
    /// </summary>
    public void resetHandItem() {
        string handItemName = bbody[5].itemName;
        if ( handItemName != string.Empty ) {
            currentHandItem = findHandGO(handItemName);
        }
    }

    /// <summary>
    /// Writes the backpacks into ppinvs as a flat list: 16 entries from the main backpack, then 8
    /// from the second and 8 from the third, so second-backpack slot 3 lands at index 18. Backpacks
    /// with fewer slots, or a shorter ppinvs, make the indexing throw. Body slot names follow, then
    /// savePlayerPrefs persists everything. On reload createBackPackInventory puts each item in the
    /// first free slot rather than its saved position.
    /// </summary>
    public void savePlayerItems()
    {
        int location = 0;

        for (int i = 0; i < 16; i++)
        {
            aa.instance.ppinvs[location] = getBackPackItemAt(0, i + 1);
            location++;
        }
        for (int i = 0; i < 8; i++)
        {
            aa.instance.ppinvs[location] = getBackPackItemAt(1, i + 1);
            location++;
        }

        for (int i = 0; i < 8; i++)
        {
            aa.instance.ppinvs[location] = getBackPackItemAt(2, i + 1);
            location++;
        }

        aa.instance.ppinvHead = bbody[0].itemName;
        aa.instance.ppinvFace = bbody[1].itemName;
        aa.instance.ppinvTops = bbody[2].itemName;
        aa.instance.ppinvLegs = bbody[3].itemName;
        aa.instance.ppinvFeet = bbody[4].itemName;
        aa.instance.ppinvHand = bbody[5].itemName;

        aa.instance.savePlayerPrefs();
    }

    /// <summary>
    /// Shows or hides the main backpack panel. When it opens, the action buttons are disabled and
    /// all toggles in allBackpacksToggleGroup are switched off.
    /// </summary>
    public void OnMainBackpackToggleChange(bool isOn)
    {
        mainBackpack.SetActive(isOn);
        if (isOn)
        {
            showInventoryActionBtn(string.Empty);
            allBackpacksToggleGroup.SetAllTogglesOff();
        }
    }

    /// <summary>
    /// Same handling for the second backpack panel.
    /// </summary>
    public void OnSecondBackpackToggleChange(bool isOn)
    {
        secondBackpack.SetActive(isOn);
        if (isOn)
        {
            showInventoryActionBtn(string.Empty);
            allBackpacksToggleGroup.SetAllTogglesOff();
        }

    }

    /// <summary>
    /// Same handling for the third backpack panel.
    /// </summary>
    public void OnThirdBackpackToggleChange(bool isOn)
    {
        thirdBackpack.SetActive(isOn);
        if (isOn)
        {
            showInventoryActionBtn(string.Empty);
            allBackpacksToggleGroup.SetAllTogglesOff();
        }
    }

    /// <summary>
    /// Hides every backpack slot image and all six body icons.
    /// </summary>
    private void resetUIsprites()
    {
        for (int i = 0; i < 3; i++)
            for (int j = 0; j < bpacks[i].Length; j++)
            {
                this.bpacks[i][j].enabled = false;
            }
        imgHead.enabled = false;
        imgFace.enabled = false;
        imgTops.enabled = false;
        imgLegs.enabled = false;
        imgFeet.enabled = false;
        imgHand.enabled = false;
    }

    /// <summary>
    /// Display name for an item group; unknown groups give an empty string.
    /// </summary>
    public string getItemDescription(string igroup)
    {
        string itemDescription = string.Empty;

        switch (igroup)
        {
            case "hand-gunm24":
                itemDescription = "M24 Sniper";
                break;
            case "hand-gunm24sweetleaf":
                itemDescription = "M24 'SweetLeaf' ";
                break;
            case "hand-gunm24electrovibe":
                itemDescription = "M24 'ElectroVibe'";
                break;
            case "hand-gunm24nskull":
                itemDescription = "M24 'NumbSkull'";
                break;
            case "hand-gunautosniper":
                itemDescription = "Semi-automatic Gresh";
                break;
            case "hand-guncarbine":
                itemDescription = "M1 Carbine";
                break;
            case "hand-guncarbinemg":
                itemDescription = "M1 'Midnight Gold'";
                break;
            case "hand-gunak47":
                itemDescription = "AK74U Rifle";
                break;
            case "hand-gunnew":
                itemDescription = "M4A1 ASSAULT RIFLE";
                break;
            case "hand-hatchet":
                itemDescription = "Steel Axe";
                break;
            case "hand-pickaxe":
                itemDescription = "Pickaxe";
                break;
            case "hand-crowbar":
                itemDescription = "Bent Claw Crowbar";
                break;
            case "hand-rollingpin":
                itemDescription = "Rolling Pin";
                break;
            case "hand-machete":
                itemDescription = "Machete";
                break;
            case "hand-pipe":
                itemDescription = "Lead Pipe";
                break;
            case "hand-wrench":
                itemDescription = "8 pound Pipe Wrench";
                break;
            case "face-gasmask":
                itemDescription = "FullFace Gas Mask";
                break;
            case "face-anonmask":
                itemDescription = "Anonymous Mask";
                break;
            case "face-raybans":
                itemDescription = "Classic Shades";
                break;
            case "face-aviators":
                itemDescription = "Aviator Shades";
                break;
            case "face-bandana":
                itemDescription = "Black Bandana";
                break;
            case "feet-beigeworkboots":
                itemDescription = "Leather Work Boots";
                break;
            case "feet-loafers":
                itemDescription = "Black Suede Loafers";
                break;
            case "tops-suit":
                itemDescription = "Black Dinner Suit";
                break;
            case "tops-firemancoat":
                itemDescription = "Firemans Jacket";
                break;
            case "tops-leatherjacket":
                itemDescription = "Brown Leather Jacket";
                break;
            case "tops-hoodie":
                itemDescription = "Black Hoodie";
                break;
            case "tops-tacshirt":
                itemDescription = "Cammo Tac Shirt";
                break;
            case "tops-checkshirt":
                itemDescription = "Green Check Shirt";
                break;
            case "tops-heavygear":
                itemDescription = "Heavy Camo Gear";
                break;
            case "legs-bluejeans":
                itemDescription = "Blue Jeans";
                break;
            case "legs-greencargo":
                itemDescription = "Green Cargo Pants";
                break;
            case "legs-tacpants":
                itemDescription = "Cammo Tac Pants";
                break;
            case "legs-heavypants":
                itemDescription = "Heavy Camo Pants";
                break;
            case "head-armyhelmet":
                itemDescription = "Army Helmet";
                break;
            case "head-booniehat":
                itemDescription = "White Boonie Hat";
                break;
            case "head-cowboyhat":
                itemDescription = "Pink Cowboy Hat";
                break;
            case "head-baseballcap":
                itemDescription = "Baseball Cap";
                break;
            case "head-heavyhelmet":
                itemDescription = "Heavy Helmet";
                break;
            case "food-chips":
                itemDescription = "Crispy Chips";
                break;
            case "food-soup":
                itemDescription = "So-So-Good Soup";
                break;
            case "food-orange":
                itemDescription = "Juicy Orange";
                break;
            case "drnk-soda":
                itemDescription = "Fizzy Wizz Soda";
                break;
            case "drnk-water":
                itemDescription = "Water";
                break;
            case "meds-bandage":
                itemDescription = "Bangage";
                break;
            case "meds-vitamins":
                itemDescription = "Vitamins";
                break;
            case "meds-painkillers":
                itemDescription = "Pain Killers";
                break;
            case "xtra-ammo":
                itemDescription = "Ammunition";
                break;
            case "xtra-fuel":
                itemDescription = "Jerry Can of Fuel";
                break;
            case "xtra-bag":
                itemDescription = "Extra Bag";
                break;
            case "face-blackmask":
                itemDescription = "Black Balaclava";
                break;
            case "face-greenmask":
                itemDescription = "Green Balaclava";
                break;
            case "tops-camohoodie":
                itemDescription = "Camo Hoodie";
                break;
            case "feet-camoworkboots":
                itemDescription = "Camo Boots";
                break;
            case "tops-blackassault":
                itemDescription = "Black Assault Top";
                break;
            case "legs-blackcargo":
                itemDescription = "Black Cargo Pants";
                break;

        }
        return itemDescription;
    }

    /// <summary>
    /// Fixed price per item group. Any string not listed, including a full name with a colon suffix
    /// such as food-soup:3, costs 10.
    /// </summary>
    public int getItemCost(string igroup)
    {
        int icost = 0;

        switch (igroup)
        {
            case "hand-gunm24":
                icost = 100;
                break;
            case "hand-gunm24sweetleaf":
                icost = 150;
                break;
            case "hand-gunm24electrovibe":
                icost = 175;
                break;
            case "hand-gunm24nskull":
                icost = 200;
                break;
            case "hand-gunautosniper":
                icost = 200;
                break;
            case "hand-guncarbine":
                icost = 80;
                break;
            case "hand-guncarbinemg":
                icost = 200;
                break;
            case "hand-gunak47":
                icost = 500;
                break;
            case "hand-gunnew":
                icost = 600;
                break;
            case "hand-hatchet":
                icost = 60;
                break;
            case "hand-pickaxe":
                icost = 60;
                break;
            case "hand-crowbar":
                icost = 30;
                break;
            case "hand-pipe":
                icost = 20;
                break;
            case "hand-wrench":
                icost = 30;
                break;
            case "hand-rollingpin":
                icost = 15;
                break;
            case "hand-machete":
                icost = 40;
                break;
            case "face-gasmask":
                icost = 60;
                break;
            case "face-anonmask":
                icost = 75;
                break;
            case "face-raybans":
                icost = 40;
                break;
            case "face-aviators":
                icost = 20;
                break;
            case "face-bandana":
                icost = 40;
                break;
            case "feet-beigeworkboots":
                icost = 60;
                break;
            case "feet-loafers":
                icost = 30;
                break;
            case "tops-suit":
                icost = 100;
                break;
            case "tops-firemancoat":
                icost = 60;
                break;
            case "tops-leatherjacket":
                icost = 75;
                break;
            case "tops-hoodie":
                icost = 45;
                break;
            case "tops-tacshirt":
                icost = 90;
                break;
            case "tops-checkshirt":
                icost = 30;
                break;
            case "tops-heavygear":
                icost = 300;
                break;
            case "legs-bluejeans":
                icost = 30;
                break;
            case "legs-greencargo":
                icost = 70;
                break;
            case "legs-tacpants":
                icost = 90;
                break;
            case "legs-heavypants":
                icost = 280;
                break;
            case "head-armyhelmet":
                icost = 80;
                break;
            case "head-booniehat":
                icost = 40;
                break;
            case "head-cowboyhat":
                icost = 50;
                break;
            case "head-baseballcap":
                icost = 30;
                break;
            case "head-heavyhelmet":
                icost = 250;
                break;
            case "food-chips":
                icost = 10;
                break;
            case "food-soup":
                icost = 15;
                break;
            case "food-orange":
                icost = 10;
                break;
            case "drnk-soda":
                icost = 10;
                break;
            case "drnk-water":
                icost = 10;
                break;
            case "meds-bandage":
                icost = 10;
                break;
            case "meds-vitamins":
                icost = 20;
                break;
            case "meds-painkillers":
                icost = 30;
                break;
            case "xtra-ammo":
                icost = 30;
                break;
            case "xtra-fuel":
                icost = 50;
                break;
            case "xtra-bag":
                icost = 100;
                break;
            case "face-blackmask":
                icost = 180;
                break;
            case "face-greenmask":
                icost = 180;
                break;
            case "tops-camohoodie":
                icost = 100;
                break;
            case "feet-camoworkboots":
                icost = 100;
                break;
            case "tops-blackassault":
                icost = 250;
                break;
            case "legs-blackcargo":
                icost = 140;
                break;
        }

        // Zero remains only for unlisted groups, since every listed price is positive.
        if (icost == 0) icost = 10;
        return icost;
    }

    /// <summary>
    /// Spawns a food-meatsm world item at pos with a random yaw, owned by 0 and parented under this
    /// manager, after the name passes through adjustName. Only this client's registry changes; no
    /// RPC is sent here.
    /// </summary>
    public void SpawnSmallMeat(Vector3 pos)
    {
        //food-meatsm
        string item = aa.instance.adjustName("food-meatsm");
        Quaternion rot = Quaternion.Euler(0, Random.Range(-180f, 180f), 0);
        GameObject itemGO = addInventoryItem(item, null, "inventory", 0, pos, rot);
        itemGO.transform.SetParent(transform);
    }

    /// <summary>
    /// Same as SpawnSmallMeat for any given name, also without an RPC.
    /// </summary>
    public void SpawnItem(string name, Vector3 pos)
    {
        string item = aa.instance.adjustName(name);
        Quaternion rot = Quaternion.Euler(0, Random.Range(-180f, 180f), 0);
        GameObject itemGO = addInventoryItem(item, null, "inventory", 0, pos, rot);
        itemGO.transform.SetParent(transform);
    }

    /// <summary>
    /// Scatters random loot: 25 draws for hand items, 25 tops, 15 legs, 12 feet, 20 head, 20 face,
    /// 40 food, 8 xtra and 20 meds. Each item gets a position from SpawnMan, owner 0 and this
    /// manager as parent. Only the hand loop skips empty draws, since getItemChance returns a name
    /// for every draw of the other types used here. Drink items are not spawned here.
    /// </summary>
    public void spawnInventory() {
        string item = string.Empty;
        // i runs from 1 to 25, giving 25 draws; the other loops follow the same pattern.
        for (int i = 1; i < 26; i++)
        {
            item = getItemChance("hand");
            if (item != string.Empty)
            {
                item = aa.instance.adjustName(item);
                var location = SpawnMan.instance.spawnInventoryPosition();
                Quaternion rot = Quaternion.Euler(0, Random.Range(-180f, 180f), 0);
                GameObject itemGO = addInventoryItem(item, null, "inventory", 0, location, rot);
                itemGO.transform.SetParent(transform);
            }
        }
        for (int i = 1; i < 26; i++)
        {
            item = getItemChance("tops");
            item = aa.instance.adjustName(item);
            var location = SpawnMan.instance.spawnInventoryPosition();
            Quaternion rot = Quaternion.Euler(0, Random.Range(-180f, 180f), 0);
            GameObject itemGO = addInventoryItem(item, null, "inventory", 0, location, rot);
            itemGO.transform.SetParent(transform);
        }
        for (int i = 1; i < 16; i++)
        {
            item = getItemChance("legs");
            item = aa.instance.adjustName(item);
            var location = SpawnMan.instance.spawnInventoryPosition();
            Quaternion rot = Quaternion.Euler(0, Random.Range(-180f, 180f), 0);
            GameObject itemGO = addInventoryItem(item, null, "inventory", 0, location, rot);
            itemGO.transform.SetParent(transform);
        }
        for (int i = 1; i < 13; i++)
        {
            item = getItemChance("feet");
            item = aa.instance.adjustName(item);
            var location = SpawnMan.instance.spawnInventoryPosition();
            Quaternion rot = Quaternion.Euler(0, Random.Range(-180f, 180f), 0);
            GameObject itemGO = addInventoryItem(item, null, "inventory", 0, location, rot);
            itemGO.transform.SetParent(transform);
        }
        for (int i = 1; i < 21; i++)
        {
            item = getItemChance("head");
            item = aa.instance.adjustName(item);
            var location = SpawnMan.instance.spawnInventoryPosition();
            Quaternion rot = Quaternion.Euler(0, Random.Range(-180f, 180f), 0);
            GameObject itemGO = addInventoryItem(item, null, "inventory", 0, location, rot);
            itemGO.transform.SetParent(transform);
        }
        for (int i = 1; i < 21; i++)
        {
            item = getItemChance("face");
            item = aa.instance.adjustName(item);
            var location = SpawnMan.instance.spawnInventoryPosition();
            Quaternion rot = Quaternion.Euler(0, Random.Range(-180f, 180f), 0);
            GameObject itemGO = addInventoryItem(item, null, "inventory", 0, location, rot);
            itemGO.transform.SetParent(transform);
        }
        for (int i = 1; i < 41; i++)
        {
            item = getItemChance("food");
            item = aa.instance.adjustName(item);
            var location = SpawnMan.instance.spawnInventoryPosition();
            Quaternion rot = Quaternion.Euler(0, Random.Range(-180f, 180f), 0);
            GameObject itemGO = addInventoryItem(item, null, "inventory", 0, location, rot);
            itemGO.transform.SetParent(transform);
        }
        for (int i = 1; i < 9; i++)
        {
            item = getItemChance("xtra");
            item = aa.instance.adjustName(item);
            var location = SpawnMan.instance.spawnInventoryPosition();
            Quaternion rot = Quaternion.Euler(0, Random.Range(-180f, 180f), 0);
            GameObject itemGO = addInventoryItem(item, null, "inventory", 0, location, rot);
            itemGO.transform.SetParent(transform);
        }
        for (int i = 1; i < 21; i++)
        {
            item = getItemChance("meds");
            item = aa.instance.adjustName(item);
            var location = SpawnMan.instance.spawnInventoryPosition();
            Quaternion rot = Quaternion.Euler(0, Random.Range(-180f, 180f), 0);
            GameObject itemGO = addInventoryItem(item, null, "inventory", 0, location, rot);
            itemGO.transform.SetParent(transform);
        }
    }

    /// <summary>
    /// Picks an item group by weighted chance. Random.Range with int arguments returns 0 to 99, and
    /// each branch tests thresholds from the top, so chance &gt; 95 covers 96 to 99, a 4% share.
    /// Unknown types and low hand rolls give an empty string.
    /// </summary>
    public string getItemChance(string itype)
    {
        var chance = Random.Range(0, 100);
        var aitem = string.Empty;
        float chanceB;
        switch (itype)
        {
            case "hand":
                // Rolls 86 to 99, 14% of draws, go to a second roll; e.g. chanceB 75 gives
                // hand-guncarbine, while 70 or less gives hand-wrench. Rolls 0 to 20, 21% of
                // draws, give no item.
                if (chance > 85)
                {
                    chanceB = Random.Range(0, 100);
                    // chanceB is a float but receives the integer overload's 0 to 99 result; 97 to
                    // 99 gives the auto sniper, 3% of this second roll.
                    if (chanceB > 96) aitem = "hand-gunautosniper";
                    else if (chanceB > 93) aitem = "hand-guncarbinemg";
                    else if (chanceB > 91) aitem = "hand-gunm24electrovibe";
                    else if (chanceB > 88) aitem = "hand-gunm24sweetleaf";
                    else if (chanceB > 85) aitem = "hand-gunm24nskull";
                    else if (chanceB > 80) aitem = "hand-gunm24";
                    else if (chanceB > 70) aitem = "hand-guncarbine";
                    else aitem = "hand-wrench";
                }
                else if (chance > 80) aitem = "hand-hatchet";
                else if (chance > 70) aitem = "hand-crowbar";
                else if (chance > 60) aitem = "hand-rollingpin";
                else if (chance > 50) aitem = "hand-machete";
                else if (chance > 40) aitem = "hand-pipe";
                else if (chance > 30) aitem = "hand-wrench";
                else if (chance > 20) aitem = "hand-pickaxe";
                else aitem = string.Empty;
                break;
            case "tops":
                // Tops: 96-99 black assault (4%), 91-95 camo hoodie (5%), 81-90 suit (10%), 61-80
                // tac shirt (20%), 41-60 leather jacket (20%), 31-40 check shirt (10%), 0-30
                // hoodie (31%).
                if (chance > 95) aitem = "tops-blackassault";
                else if (chance > 90) aitem = "tops-camohoodie";
                else if (chance > 80) aitem = "tops-suit";
                else if (chance > 60) aitem = "tops-tacshirt";
                else if (chance > 40) aitem = "tops-leatherjacket";
                else if (chance > 30) aitem = "tops-checkshirt";
                else aitem = "tops-hoodie";
                break;
            case "legs":
                // Legs: 96-99 black cargo (4%), 81-95 green cargo (15%), 51-80 tac pants (30%),
                // 0-50 blue jeans (51%).
                if (chance > 95) aitem = "legs-blackcargo";
                else if (chance > 80) aitem = "legs-greencargo";
                else if (chance > 50) aitem = "legs-tacpants";
                else aitem = "legs-bluejeans";
                break;
            case "feet":
                // Feet: 71-99 loafers (29%), 31-70 beige boots (40%), 0-30 camo boots (31%).
                if (chance > 70) aitem = "feet-loafers";
                else if (chance > 30) aitem = "feet-beigeworkboots";
                else aitem = "feet-camoworkboots";
                break;
            case "head":
                // Head: 71-99 cap (29%), 51-70 boonie (20%), 21-50 army helmet (30%), 0-20 cowboy
                // hat (21%); the last test covers every remaining roll.
                if (chance > 70) aitem = "head-baseballcap";
                else if (chance > 50) aitem = "head-booniehat";
                else if (chance > 20) aitem = "head-armyhelmet";
                else if (chance <= 20) aitem = "head-cowboyhat";
                break;
            case "face":
                // Face: 81-99 raybans (19%), 61-80 aviators (20%), 41-60 bandana (20%), 21-40 gas
                // mask (20%), 16-20 anon mask (5%), 9-15 black mask (7%), 0-8 green mask (9%).
                if (chance > 80) aitem = "face-raybans";
                else if (chance > 60) aitem = "face-aviators";
                else if (chance > 40) aitem = "face-bandana";
                else if (chance > 20) aitem = "face-gasmask";
                else if (chance > 15) aitem = "face-anonmask";
                else if (chance > 8) aitem = "face-blackmask";
                else aitem = "face-greenmask";
                break;
            case "food":
                // Food: 81-99 chips (19%), 31-80 soup (50%), 0-30 orange (31%).
                if (chance > 80) aitem = "food-chips";
                else if (chance > 30) aitem = "food-soup";
                else if (chance <= 30) aitem = "food-orange";
                break;
            case "drnk":
                // Drinks: 41-99 water (59%), 0-40 soda (41%).
                if (chance > 40) aitem = "drnk-water";
                else aitem = "drnk-soda";
                break;
            case "meds":
                // Meds: 41-99 bandage (59%), 0-40 vitamins (41%); painkillers are not drawn here.
                if (chance > 40) aitem = "meds-bandage";
                else aitem = "meds-vitamins";
                break;
            case "xtra":
                // Extras: 41-99 ammo (59%), 21-40 fuel (20%), 0-20 bag (21%).
                if (chance > 40) aitem = "xtra-ammo";
                else if (chance > 20) aitem = "xtra-fuel";
                else aitem = "xtra-bag";
                break;
        }
        return aitem;
    }

    /// <summary>
    /// Applies the prefab's ItemProps to the player: health through increaseHealth, food clamped to
    /// 0..100 and energy to 0..50. Example: food 95 with foodIncrease 15 becomes 100. The group is
    /// the text before the first colon, the same as getGroup.
    /// </summary>
    private void consumeItem(string citem)
    {
        GameObject itemGO = getPrefab(citem.Split(':')[0]);
        var ip = itemGO.GetComponent<ItemProps>();
        PlayerManager.instance.increaseHealth(ip.healthIncrease);
        PlayerManager.instance.food = Mathf.Clamp(PlayerManager.instance.food + ip.foodIncrease, 0, 100);
        PlayerManager.instance.energy = Mathf.Clamp(PlayerManager.instance.energy + ip.energyIncrease, 0, 50);
    }


    /// <summary>
    /// Ammo and fuel each add 50 to their stored totals and refresh the HUD display. A bag unlocks
    /// the second backpack first, then the third, and makes the matching UI toggle interactable.
    /// With both already unlocked it has no effect, though useBackPackItem still removes it.
    /// </summary>
    private void consumeXtraItem(string citemgroup)
    {
        if (citemgroup == "xtra-ammo")
        {
            SoundManager.instance.playSound("reloadammo", Camera.main.transform.position, 1, 1, false);
            aa.instance.ppammo = aa.instance.ppammo + 50;
            hud.instance.showammo();
        }
        if (citemgroup == "xtra-fuel")
        {
            SoundManager.instance.playSound("reloadammo", Camera.main.transform.position, 1, 1, false);
            aa.instance.ppfuel = aa.instance.ppfuel + 50;
            hud.instance.showgas();
        }
        if (citemgroup == "xtra-bag")
        {
            if (!aa.instance.ppbackpack1)
            {
                aa.instance.ppbackpack1 = true;
                UI_Inventory.Instance.secondBackpack.interactable = true;

            }
            else if (!aa.instance.ppbackpack2)
            {
                aa.instance.ppbackpack2 = true;
                UI_Inventory.Instance.thirdBackpack.interactable = true;
            }
        }
    }
}
