/*
 * Hand trigger that damages only the local player: a touch disables the collider and reports
 * damage through DamageMan, and Update re-enables it a second later, but only while the zombie is
 * hunting. Each client therefore applies zombie hits to its own player.
 */
using UnityEngine;

public class ZombieWeapon : MonoBehaviour
{
    public SphereCollider collider;
    public Zombie parentZombie; //assign in editor

    private float lastHit;

    private void OnTriggerEnter(Collider c)
    {
        if (LocalPlayerMove.Instance != null && c.gameObject.transform == LocalPlayerMove.Instance.transform)
        {
            lastHit = Time.time;
            this.collider.enabled = false;
            DamageMan.instance.hit("zombie", "hand", (int)parentZombie.damageDone, transform.position, 0, "zombie", c.gameObject, transform.position, -parentZombie.transform.forward, 0.0f);
        }
    }

    private void Update()
    {
        if (parentZombie.currentState != Zombie.ZombieState.HuntingPlayer)
        {
            this.collider.enabled = false;
            return;
        }

        // Allows at most about one hit per second.
        if ((Time.time - lastHit) > 1)
        {
            this.collider.enabled = true;
        }
    }
}
