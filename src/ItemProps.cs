/*
 * Data on each inventory item prefab: the icon shown in the backpack and body slots, the armour a
 * worn item gives (0 - 100, summed over the body), the damage a held tool does, the gun's fire
 * point, how long a placed item lasts in seconds (0 or less: for ever), whether the backpack offers
 * drop and use for it, and what eating or using it adds to health, food and energy.
 */
using UnityEngine;

public class ItemProps : MonoBehaviour
{
	public Sprite icon;
	public float armourProvided;
	public float damageDone;
	public GameObject firepoint;
	public int Lifetime;
	public bool Droppable = true;
	public bool Useable;
	public int healthIncrease;
	public float foodIncrease;
	public float energyIncrease;
}
