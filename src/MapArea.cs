/*
 * Announces an area's name when the local player, or GameManager's current vehicle, enters this
 * trigger. The name goes to a UI text and underline and to the minimap's location text, is held
 * for two seconds, then fades. Leaving the trigger clears the minimap text only if it still shows
 * this name. Entry and exit are both sent as analytics events, the exit with time spent inside. A
 * five-second cooldown, stamped when a fade starts, stops quick re-entries from showing the name
 * again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MapArea : MonoBehaviour
{ 
    public string Name;

    public Text UIText;
    public Image Underline;
    float entryTime;
    float lastShowLocationTime;

    void Start()
	{
	}

    /// <summary>
    /// Polls every two seconds until the local player exists. It then casts a ray from the player
    /// toward this area's position, tested only against map-zone colliders. If nothing is hit
    /// within that distance, the name is shown the same way as on entry.
    /// </summary>
    IEnumerator Startup()
    {
        while (PlayerManager.instance.player == null)
        {
            // Check again every two seconds until the local player is spawned.
            yield return new WaitForSeconds(2f);
        }

        Ray r = new Ray(PlayerManager.instance.player.transform.position,
            (transform.position - PlayerManager.instance.player.transform.position).normalized);
        float dist = (transform.position - PlayerManager.instance.player.transform.position).magnitude;

        int mask = LayerMask.GetMask("Map Zones"); // ONLY TESTS AGAINST MAP AREA COLLIDERS

        if (!Physics.Raycast(r, dist, mask))
        {
            UIText.color = new Color(UIText.color.r, UIText.color.g, UIText.color.b, 1f);
            Underline.color = UIText.color;
            UIText.text = Name;

            // Set the minimap text if this is first start up
            Minimap.Instance.locationText.text = Name;

            StartCoroutine("FadeOutText");
        }
    }

    void OnDestroy()
    {
        StopAllCoroutines();
    }

    bool isMe(GameObject obj)
    {
        // True only for an object that has a PhotonView owned by this client and is tagged Player.
        return obj.GetComponent<PhotonView>() != null && obj.GetComponent<PhotonView>().isMine && obj.tag == "Player";
    }

    private void OnTriggerEnter(Collider other)
    {
        if (isMe(other.gameObject) || GameManager.instance.currentVehicle == other.transform)
        {
            // The entry time is stamped on every entry, even during the cooldown, so the leave
            // event's duration counts from the latest entry.
            entryTime = Time.time;
            // lastShowLocationTime is set when FadeOutText starts, so the name reappears only if
            // more than five seconds have passed since it last began showing.
            if (Time.time - lastShowLocationTime > 5f)
            {
                UIText.color = new Color(UIText.color.r, UIText.color.g, UIText.color.b, 1f);
                Underline.color = UIText.color;
                UIText.text = Name;

                if (Minimap.Instance != null)
                {
                    Minimap.Instance.locationText.text = Name;
                }
    
                StartCoroutine("FadeOutText");

                DeltaDNA.Singleton<DeltaDNA.DDNA>.Instance.RecordEvent(new DeltaDNA.GameEvent("mapAreaEnter")
                    .AddParam("areaName", Name));
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Uses the same test as entry, so a vehicle leaving the zone also clears the text and logs
        // a leave event.
        if (isMe(other.gameObject) || GameManager.instance.currentVehicle == other.transform)
        {
            // Get rid of text on trigger exit, unless another area's name has replaced it
            if (Minimap.Instance != null && Minimap.Instance.locationText.text == Name)
            {
                Minimap.Instance.locationText.text = string.Empty;
                Minimap.Instance.locationText.text = string.Empty;
            }

            DeltaDNA.Singleton<DeltaDNA.DDNA>.Instance.RecordEvent(new DeltaDNA.GameEvent("mapAreaLeave")
                .AddParam("areaName", Name)
                .AddParam("duration", (Time.time - entryTime)));
        }
    }

    IEnumerator FadeOutText()
    {
        UIText.gameObject.SetActive(true);
        Underline.gameObject.SetActive(true);
        lastShowLocationTime = Time.time;
        yield return new WaitForSeconds(2f);
        // Alpha drops by the frame's delta time each frame, so from 1 it reaches zero in about one
        // second after the two-second hold.
        while (UIText.color.a > 0.0f)
        {
            UIText.color = new Color(UIText.color.r, UIText.color.g, UIText.color.b, UIText.color.a - (Time.deltaTime));
            Underline.color = UIText.color;
            yield return new WaitForEndOfFrame();
        }
        // Both objects are hidden once alpha is zero and are re-shown at the start of the next
        // run.
        UIText.gameObject.SetActive(false);
        Underline.gameObject.SetActive(false);
    }

}
