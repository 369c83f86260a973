// The level's parts for combat (punch, melee, guns, damage and death): what the scene gives RDMan and the
// death camera. The hand triggers are on the Player prefab, the melee tools' triggers and the guns' firepoints on the
// item prefabs (Prefabs.cs), the gun table in GameData.cs; DamageMan and PlayerManager are made with the managers.
using UnityEngine;

public static partial class Scenes
{
    static partial void BuildLevelCombat()
    {
        // RDMan lays a copy of this body where a player died: a body lying on the ground, falling as it lands
        Object.FindObjectOfType<RDMan>().ragdollPrefab = Engine.BuildPrefab("Ragdoll", root =>
        {
            root.AddComponent<Rigidbody>();
            root.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.3f, 1.8f);
            Make<MeshRenderer>("body", root.transform);
        });

        // the death camera: RotateAndOrbit circles whatever CamTarget hands it, another player coming within 10 of it
        var die = Level.cameraDie;
        die.layer = LayerMask.NameToLayer("Ignore Raycast");
        var near = die.AddComponent<SphereCollider>();
        near.isTrigger = true;
        near.radius = 10f;
        die.AddComponent<Rigidbody>().isKinematic = true;
        die.AddComponent<CamTarget>();
    }
}
