/*
 * Fills two static lookup tables in Start from child components of two scene objects: world
 * resources keyed by their PhotonView id and item definitions keyed by ItemType. Dictionary.Add
 * throws on a duplicate key, so each id and each type must be unique. OnDestroy empties both
 * tables so they can be filled again.
 */
using UnityEngine;
using System.Collections.Generic;

public class CraftTree : MonoBehaviour {

    public GameObject worldResources;

    public GameObject definitions;


    public static Dictionary<CraftItem.Type, CraftItem> Definitions = new Dictionary<CraftItem.Type, CraftItem>();

    public static Dictionary<int, CraftWorldResource> WorldResources = new Dictionary<int, CraftWorldResource>();

    public static CraftTree Instance { get; private set; }

    void Start() {

        Instance = this;

        var localResources = worldResources.GetComponentsInChildren<CraftWorldResource>();
        for (int i = 0; i < localResources.Length; i++) {
            var resource = localResources[i];
            WorldResources.Add(resource.PView.viewID, resource);
        }
        
        var defs = definitions.GetComponentsInChildren<CraftItem>();
        for (int i = 0; i < defs.Length; i++) {
            var def = defs[i];
            Definitions.Add(def.ItemType, def);
        }
    }

    void OnDestroy() {
        WorldResources.Clear();
        Definitions.Clear();

        Instance = null;
    }
}
