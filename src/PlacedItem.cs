/*
 * Sets up each networked placed item on every client from its instantiation data. It builds the
 * inventory prefab as a child, raises the timer canvas above it and attaches any effect that
 * PlaceItem lists for the prop. Each frame the slider shows the seconds left, and only the owning
 * client destroys the item over the network once its lifetime, if it has one, has passed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// This script is placed on the PlacedItem prefab.
/// </summary>
public class PlacedItem : MonoBehaviour
{
    public PhotonView PView;     // This is assigned a value in the prefab itself.
    public string PropLink;      // The prop this item is associated with (used for inventory)
    private int Lifetime; // This is so we can destroy the object
    public GameObject Canvas; // Used to display timer
    public Slider LifetimeSlider;

    private float startTime;

    // Use this for initialization
    void Start()
    {
        // Fetch our instantiate data
        Hashtable instantiateData = PView.instantiationData[0] as Hashtable;

        // Set our prop link
        PropLink = instantiateData["prop"].ToString();
        // The unboxing casts require "lifetime" to arrive as an int and "startTime" as a double,
        // the type of PhotonNetwork.time.
        Lifetime = (int)instantiateData["lifetime"];
        startTime = (float)(double)instantiateData["startTime"];
        LifetimeSlider.maxValue = Lifetime;
        LifetimeSlider.minValue = 0.0f;

        // Make the prefab
        var prefab = InvManager.instance.getPrefab(PropLink);
        if (prefab != null)
        {
            // Instantiate the object
            GameObject instantiated = (GameObject)Instantiate(prefab, transform.position, Quaternion.identity);
            instantiated.transform.SetParent(transform);
            instantiated.transform.localScale = Vector3.one;
            instantiated.GetComponent<BoxCollider>().isTrigger = false;
            // Puts the timer at the top of the item's collider height.
            Canvas.transform.localPosition = new Vector3(0, instantiated.GetComponent<BoxCollider>().size.y, 0);
        }

        // A lifetime of zero or less hides the timer.
        if (Lifetime <= 0)
        {
            Canvas.SetActive(false);
        }
        else
        {
            Canvas.SetActive(true);
        }

        // This is for medkit
        PlaceItem.PlacedItemEffects itemEffect = PlaceItem.Instance.GetItemEffect(PropLink);
        GameObject effect;
        if (itemEffect != null)
        {
            effect = Instantiate(itemEffect.EffectPrefab);
            effect.transform.SetParent(transform);
            effect.transform.localPosition = Vector3.zero;
            effect.transform.localScale = Vector3.one;
        }
    }
    
    // Update is called once per frame
    void Update()
    {
        // Shows the time remaining. For example, a start of 100 with a lifetime of 30 at time 110
        // shows 20.
        LifetimeSlider.value = startTime + Lifetime - (float)PhotonNetwork.time;

        if (PView.isMine)
        {
            // Only the owner destroys the item, because PhotonNetwork.Destroy removes it for every
            // client; an item with no lifetime stays.
            if (Lifetime > 0 && PhotonNetwork.time > startTime + Lifetime)
            {
                // Destroy this placed item
                PhotonNetwork.Destroy(gameObject);
            }
        }
    }
}
