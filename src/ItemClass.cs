/*
 * One inventory item as InvManager keeps it in its tables: the item's object, unique name, group,
 * type and price, the layer that says where it is ("inventory" on the ground, "inventoryhidden" in
 * a backpack, "inventoryhand" held), the ID of the player who has it (-1 or 0 for nobody) and
 * whether it is to be removed.
 */
using UnityEngine;

namespace PlanetSurvival
{
	public class ItemClass
	{
		public GameObject itemGO;
		public string itemName = string.Empty;
		public string itemGroup = string.Empty;
		public string itemType = string.Empty;
		public int itemPrice;
		public string itemLayer = string.Empty;
		public int ownerID;
		public bool remove;
	}
}
