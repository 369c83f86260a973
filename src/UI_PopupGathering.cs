/*
 * Gathering popup: on enable it shows the resource's produced item and starts Gather, which
 * repeatedly fills a progress bar over the item's construction time while draining energy, then
 * asks the master client by RPC to Collect one unit. Items arrive through the static
 * CraftWorldResource.ReceiveItems event, and Receive adds them to the backpack only when they come
 * from this popup's WorldResource. Moving, running low on energy, pressing stop or exhausting the
 * resource closes the popup.
 */
using UnityEngine;
using System.Collections;

public class UI_PopupGathering : UI_Popup {

	[HideInInspector]
	public CraftWorldResource WorldResource;
	public UnityEngine.UI.Image icon;
	public UnityEngine.UI.Text actionDescription;
	public UnityEngine.UI.Text collectionInfo;
	public UnityEngine.UI.Text remainingResources;
	public UnityEngine.UI.Slider collectionProgress;

	private float startTime;
	CraftItem item;

	/// <summary>
	/// Count shown in collectionInfo; reset on each open.
	/// </summary>
	int receivedThisInstance = 0;

	/// <summary>
	/// Subscribed in Start rather than OnEnable, so the handler stays attached while the popup is
	/// hidden and is removed only on destruction.
	/// </summary>
	void Start()
	{
		CraftWorldResource.ReceiveItems += Receive;
	}
	void OnDestroy()
	{
		CraftWorldResource.ReceiveItems -= Receive;
	}
	protected override void OnEnable()
	{
		base.OnEnable();
		// WorldResource must be assigned before the popup is enabled, since it is read here
		// immediately.
		item = CraftTree.Definitions [WorldResource.ResourceProduced];
		actionDescription.text = item.CreationAdverb;
		icon.sprite = item.Icon;
		receivedThisInstance = 0;
		collectionInfo.text = "0";
		remainingResources.text = WorldResource.Remaining.ToString ();
		StartCoroutine ("Gather");
	}

	IEnumerator Gather()
	{
		Vector3 startPosition = LocalPlayerMove.Instance.transform.position;
		remainingResources.text = WorldResource.Remaining.ToString ();
		while (gameObject.activeInHierarchy && WorldResource.Remaining > 0) {
			yield return new WaitForEndOfFrame ();
			// The timer restarts for each unit after a frame's wait.
			startTime = Time.time;
			float elapsed;
			// With a 2 second construction time and 0.5 seconds elapsed, progress is 0.25.
			while ((elapsed = Time.time - startTime) < item.BaseConstructionTime) {
				collectionProgress.value = elapsed / item.BaseConstructionTime;
				yield return new WaitForEndOfFrame ();
				remainingResources.text = WorldResource.Remaining.ToString ();
				collectionInfo.text = receivedThisInstance.ToString ();
				// Moving more than one unit from where gathering began closes the popup.
				if ((LocalPlayerMove.Instance.transform.position - startPosition).sqrMagnitude > 1) {
					UI.Instance.ClosePopup ();
					yield break;
				}
      // Stops when energy is no more than this frame's base cost; for example, 10 per second at
      // 0.02 seconds per frame gives 0.2. The amount subtracted below is also multiplied by
      // energyLossMultipler.
      if (PlayerManager.instance.energy <= WorldResource.GatherEffortPerSecond * Time.deltaTime){
        UI.Instance.ClosePopup();
        hud.instance.StartCoroutine("ShowNotEnoughEnergy");
        yield break;
      }
      // The player's attacking and meleeAttack flags are set on every frame of gathering.
      LocalPlayerMove.Instance.attacking = true;
      LocalPlayerMove.Instance.meleeAttack = true;
      PlayerManager.instance.energy -= WorldResource.GatherEffortPerSecond * Time.deltaTime*LocalPlayerMove.energyLossMultipler;
			}
			// Requests one unit from the master client; the items come back later through Receive,
			// so Remaining and the count may update frames afterwards.
			WorldResource.PView.RPC ("Collect", PhotonNetwork.masterClient, 1, PhotonNetwork.player.ID);
			remainingResources.text = WorldResource.Remaining.ToString ();
			collectionInfo.text = receivedThisInstance.ToString ();
		}
		// Reached when the popup becomes inactive or Remaining reaches zero.
		UI.Instance.ClosePopup ();
	}

	private void Receive (CraftWorldResource resource, int amount)
	{
		if (resource == WorldResource) {
			receivedThisInstance += amount;
			// Adds one backpack item per unit received, then saves once.
			for (int i = 0; i < amount; i++) {
				var adjName = aa.instance.adjustName (item.PropLink);
				InvManager.instance.addBackPackItem (adjName);
			}
			InvManager.instance.savePlayerItems ();
		}
	}

	public void OnStopClick() {
		// Stopping by name works because Gather was started by name.
		StopCoroutine ("Gather");
		UI.Instance.ClosePopup ();
	}
}
