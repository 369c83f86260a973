/*
 * Runs a single preview that follows where the local player looks, using a short raycast from the
 * player's chest along the camera's forward direction. Setting resourceBeingPlaced sizes the
 * Rendering outline from the item's BoxCollider and shows the object, and clearing it hides the
 * object. On a click, the item is placed only if the outline is showing: a networked PlacedItem is
 * spawned carrying the start time, lifetime and prop name, and then the held item is consumed.
 * PlacedItem calls GetItemEffect to find an effect prefab by prop name.
 */
using ExitGames.Client.Photon;
using System.Collections;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// This MonoBehaviour lets the player place down an item when they select it from their inventory.
/// It handles drawing the "shadow" of the item prefab to help the player place it and validates to make
/// sure it can be placed where the player wants.
/// </summary>
public class PlaceItem : MonoBehaviour
{
    /// <summary>
    /// The single instance of this class.
    /// </summary>
    /// <value>The instance.</value>
    public static PlaceItem Instance { get; private set; }

    /// <summary>
    /// These are placed in the editor and defines what affect an item should give. For example, if we want our
    /// medkit to have the health syringe effect, we set PropLink to "Medkit", and then set the EffectPrefab to
    /// a prefab containing the health regen script.
    /// </summary>
    [System.Serializable]
    public class PlacedItemEffects
    {
        public string PropLink;
        public GameObject EffectPrefab;
    }

    public PlacedItemEffects[] ItemEffects;
    public GameObject Rendering;
    public LayerMask mask;
    private GameObject resourcePlaced;
    private Vector3 placedPosition;

    /// <summary>
    /// Returns the PlacedItemEffect associated with the given PropLink.
    /// </summary>
    /// <returns>The item effect.</returns>
    /// <param name="propLink">Prop link.</param>
    public PlacedItemEffects GetItemEffect(string propLink)
    {
        foreach (var itemEffect in ItemEffects)
        {
            // Matches by substring, so a PropLink of "Medkit" also matches "BigMedkit". The first
            // matching entry in array order wins, and entries with a null PropLink are skipped.
            if (itemEffect.PropLink != null && propLink.Contains(itemEffect.PropLink))
            {
                return itemEffect;
            }
        }
        return null;
    }

    /// <summary>
    /// Gets or sets the resource that is being placed. This GameObject gets cloned and placed when the user
    /// is ready.
    /// </summary>
    /// <value>The resource being placed.</value>
    public GameObject resourceBeingPlaced
    {
        get
        {
            return resourcePlaced;
        }
        set
        {
            resourcePlaced = value;
            if (resourcePlaced != null)
            {
                BoxCollider collider = resourcePlaced.GetComponentInChildren<BoxCollider>();
                if (collider != null)
                {
                    // The outline takes the collider's size as its local scale, so a collider of
                    // 1×0.5×1 gives an outline of that size. If there is no collider, only an
                    // error is logged and the active state stays as it was.
                    Rendering.transform.localScale = collider.size;
                    gameObject.SetActive(true);
                }
                else
                {
                    Debug.LogError("Unable to place item: " + value.name + " - no box collider associated");
                }
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }

    // Use this for initialization
    void Awake()
    {
        Instance = this;
        gameObject.SetActive(false); // Hide this until an item is selected
    }
    private void OnDestroy()
    {
        Instance = null;
    }

    // Update is called once per frame
    void Update()
    {
        if (resourcePlaced == null)
        {
            // Deactivating stops later frames, but the rest of this Update still runs this frame.
            gameObject.SetActive(false);
        }

        Ray ray = new Ray();
        // Get the camera where the player is looking
        Transform camera = LocalPlayerMove.Instance.GetComponentInChildren<Camera>().transform;
        // Start the ray at their chest, and a bit forward so we aren't affecting collisions with the player.
        ray.origin = (LocalPlayerMove.Instance.transform.position + 0.5f * Vector3.up) + camera.forward;
        ray.direction = camera.forward;
        RaycastHit hit;
        // Only hits within 2 units, on layers in mask, count as places where the item can go.
        if (Physics.Raycast(ray, out hit, 2.0f, mask.value))
        {
            // Move the placeholder to where the player is looking
            transform.position = placedPosition = hit.point + Vector3.up * (Rendering.transform.localScale.y * 0.5f) + Vector3.up * 0.25f;
            // Tilts the outline to the surface normal. The spawned item itself uses
            // Quaternion.identity.
            transform.up = hit.normal;
            Rendering.SetActive(true);
        }
        else
        {
            // Hiding Rendering is the signal OnPlaceItemClick uses to refuse placement.
            Rendering.SetActive(false);
        }
    }

    /// <summary>
    /// Called when the user attempts to place the item
    /// </summary>
    public void OnPlaceItemClick()
    {
        // Don't place if we aren't looking at a spot we can place
        if (!Rendering.activeInHierarchy)
        {
            return;
        }

        ItemProps itemProps = resourcePlaced.GetComponent<ItemProps>();
        Hashtable instantiateData = new Hashtable();
        // PlacedItem.Start reads these keys back. The network time is a shared clock, so every
        // client counts down from the same moment.
        instantiateData.Add("startTime", PhotonNetwork.time);
        instantiateData.Add("lifetime", itemProps.Lifetime);
        // Keeps only the text before the first ':', so "Medkit:3" gives "Medkit". A name without
        // ':' is kept whole.
        instantiateData.Add("prop", resourcePlaced.name.Split(':')[0]);

        // Spawn the thing
        PhotonNetwork.Instantiate("PlacedItem", placedPosition, Quaternion.identity, 0, new object[] { instantiateData });

        InvManager.instance.ConsumeHeldItem();
    }
}
