/*
 * One backpack or body slot as InvManager keeps it: the unique item name ("group:xxxx"), its type
 * (the first four letters, e.g. "hand"), its group and its object. An empty slot has an empty name.
 */
using UnityEngine;

namespace PlanetSurvival
{
	public class bp
	{
		public string itemName = string.Empty;
		public string itemType = string.Empty;
		public string itemGroup = string.Empty;
		public GameObject itemGO;
		public bool inPack;
	}
}
