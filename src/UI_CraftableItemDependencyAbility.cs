/*
 * Skill-requirement line for a recipe: setting Ability shows one of two icons according to
 * AbilityArea.HasAbility, and HasAbility repeats that check live.
 */
using UnityEngine;

public class UI_CraftableItemDependencyAbility : MonoBehaviour {
  public UnityEngine.UI.Text needText;
  public GameObject hasIcon;
  public GameObject hasNotIcon;

  AbilityArea.Ability ability;

  public AbilityArea.Ability Ability {
    get {
      return ability;
    }
    set {
      ability = value;
      hasIcon.SetActive (AbilityArea.HasAbility (ability));
      // Derived from hasIcon's state just set, so exactly one icon shows while this object is
      // active in the hierarchy.
      hasNotIcon.SetActive (!hasIcon.activeInHierarchy);
    }
  }
  public bool HasAbility {
    get {
      return AbilityArea.HasAbility (ability);
    }
  }


}
