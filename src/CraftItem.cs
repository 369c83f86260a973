/*
 * Defines one craftable or gatherable item: its type key, build time, display text and icon, the
 * item type needed to extract it, ability requirements, and the items and amounts it is made from.
 * CraftTree indexes these by ItemType.
 */
using UnityEngine;

public class CraftItem : MonoBehaviour {
    public PhotonView PView;

    public Type ItemType;

    public int BaseConstructionTime;

    public string PropLink;
    public string Title;
    public string Description;
    public string CreationAdverb;

    /// <summary>
    /// CraftWorldResource looks this type up in CraftTree.Definitions, so even None needs a
    /// definition; None means no tool is needed.
    /// </summary>
    public Type ExtractionRequirement;

    public AbilityArea.Ability[] CreationRequirements;

    public Sprite Icon;

    public CraftItemDependency[] Dependencies;

    public enum Type {
        None = 0,

        // Resources
        Wood,
        Stone,

        // Tools
        Pickaxe,
        Axe,

        SmallFire,

        // Food
        TastySteak,
        RawMeat,


        // Special
        Reeds,
        Rope,
        FishingRod,
        Fish,
        FishFillet
    }

    [System.Serializable]
    public class CraftItemDependency {
        public Type Type;
        public int Amount;
    }

}
