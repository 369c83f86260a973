/*
 * An area, such as the warmth of a fire or the edge of water, whose trigger lets the local player
 * do what a recipe needs while standing inside it. HasAbility is true while the local player is
 * inside at least one active area giving that ability; an area that is disabled or destroyed (a
 * fire burning out) stops giving it.
 */
using UnityEngine;
using System.Collections.Generic;

public class AbilityArea : MonoBehaviour
{
	public enum Ability {
		Fire,
		Water
	}

	public Ability ability;

	// The local player's colliders now inside this area.
	private List<Collider> inside = new List<Collider>();

	private static List<AbilityArea> areasWithPlayer = new List<AbilityArea>();

	public static bool HasAbility(Ability ability)
	{
		foreach (AbilityArea area in areasWithPlayer) {
			if (area != null && area.ability == ability) {
				return true;
			}
		}
		return false;
	}

	// The same test MapArea uses for the local player.
	bool isMe(GameObject obj)
	{
		return obj.GetComponent<PhotonView>() != null && obj.GetComponent<PhotonView>().isMine && obj.tag == "Player";
	}

	void OnTriggerEnter(Collider other)
	{
		if (isMe(other.gameObject) && !inside.Contains(other)) {
			inside.Add(other);
			if (!areasWithPlayer.Contains(this)) {
				areasWithPlayer.Add(this);
			}
		}
	}

	void OnTriggerExit(Collider other)
	{
		inside.Remove(other);
		if (inside.Count == 0) {
			areasWithPlayer.Remove(this);
		}
	}

	void OnDisable()
	{
		inside.Clear();
		areasWithPlayer.Remove(this);
	}
}
