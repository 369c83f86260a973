/*
 * A gatherable scene object whose Remaining count is synced over Photon. A click within range
 * opens the gathering popup if the local player holds the required tool or none is needed, and
 * otherwise a popup naming the tool. The Collect RPC subtracts a clamped amount and updates the
 * visuals and collider. On the master client it then sends PlayerReceive to the collecting player,
 * which raises ReceiveItems.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;

public class CraftWorldResource : MonoBehaviour {
    [HideInInspector]
    public PhotonView PView;

    public CraftItem.Type ResourceProduced;

    [HideInInspector]
    public CraftItem.Type ToolRequired;

    public int Remaining;

    public GameObject RenderingAvailable;

    public GameObject RenderingUnavailable;

    public float GatherEffortPerSecond;

    public float gatherRadiusSqr;

    public static event Action<CraftWorldResource, int> ReceiveItems;

	void Awake()
    {
        PView = GetComponent<PhotonView>();
        RenderingAvailable.SetActive(true);
        if(RenderingUnavailable != null) RenderingUnavailable.SetActive(false);
    }

    bool isMe(GameObject obj)
    {
        if (obj.GetComponent<PhotonView>() != null && obj.GetComponent<PhotonView>().isMine && obj.tag == "Player") {
            return true;
        }
        return false;
    }
    public void OnPointerClick(BaseEventData data)
    {


        // Compares squared distances, so a radius of 3 units needs gatherRadiusSqr set to 9.
        if((LocalPlayerMove.Instance.transform.position-transform.position).sqrMagnitude < gatherRadiusSqr)
        {


            var item = CraftTree.Definitions[this.ResourceProduced];
            var itemToolRequired = CraftTree.Definitions[item.ExtractionRequirement];
            // The tool check passes when the held item's name contains the tool definition's
            // PropLink as a substring.
            if (itemToolRequired.ItemType == CraftItem.Type.None || LocalPlayerMove.Instance.holdItemName.Contains(itemToolRequired.PropLink)) {
                var gatherUI = UI.Instance.GetPopup<UI_PopupGathering>(UI_Popup.PopupType.Gathering);
                gatherUI.WorldResource = this;
                UI.Instance.ShowPopup(UI_Popup.PopupType.Gathering);

            } else {
                var requiredToolUI = UI.Instance.GetPopup<UI_PopupRequiredTool>(UI_Popup.PopupType.RequiredTool);
                requiredToolUI.CraftItemRequired = item.ExtractionRequirement;
                UI.Instance.ShowPopup(UI_Popup.PopupType.RequiredTool);
                
            }
            
        }
    }


    /// <summary>
    /// The same Serialize call writes or reads Remaining depending on the stream's direction, so on
    /// both ends the visuals and collider then follow the current count.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
        stream.Serialize(ref Remaining);
        RenderingAvailable.SetActive(Remaining > 0);
        GetComponent<Collider>().enabled = RenderingAvailable.activeInHierarchy;
        if(RenderingUnavailable != null) RenderingUnavailable.SetActive(Remaining <= 0);
    }
    [PunRPC]
    public void Collect(int quantity, int playerCollecting) {

        // Clamps to the range 0 to Remaining: a request for 5 with 3 left collects 3 and leaves 0,
        // and a negative request collects 0.
        var toCollect = Mathf.Max(0, Mathf.Min(quantity, Remaining));
        Remaining -= toCollect;
        RenderingAvailable.SetActive(Remaining > 0);
        GetComponent<Collider>().enabled = RenderingAvailable.activeInHierarchy;
        if(RenderingUnavailable != null) RenderingUnavailable.SetActive(Remaining <= 0);

        // Only the master client replies, sending the clamped amount to the player whose id was
        // passed in.
        if (PhotonNetwork.isMasterClient) {
            PView.RPC("PlayerReceive", PhotonPlayer.Find(playerCollecting), toCollect);
        }
        
    }
    [PunRPC]
    public void PlayerReceive(int quantity) {
        Debug.Log("Recieve " + quantity + " " + this.ResourceProduced);
        if (ReceiveItems != null)
        {
            ReceiveItems(this, quantity);
        }
    }

    void OnTriggerEnter(Collider c) {


        // Does nothing further while any popup is showing.
        if(UI.Instance.ActivePopup != null) return;

        



        var player = c.GetComponentInParent<LocalPlayerMove>();
    }

}
