/*
 * Animator state behaviour for rising from the ground: on entry it disables the zombie's agent and
 * sinks it by underground units, raises it linearly back over the first half of the state, and
 * re-enables the agent on exit.
 */
using UnityEngine;

public class ZombieSpawn : StateMachineBehaviour
{
    private Zombie parentZombie;

    private Vector3 originalPosition;
    public float underground = 5f;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        parentZombie = animator.gameObject.GetComponent<Zombie>();
        parentZombie.agent.enabled = false;

        originalPosition = parentZombie.transform.position;
        parentZombie.transform.position -= Vector3.up * underground;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Doubling and clamping normalizedTime means that at 0.25 the zombie is halfway up (2.5
        // units down with the default 5), and from 0.5 on it stays at its original height.
        float t = Mathf.Clamp01(stateInfo.normalizedTime * 2);

        parentZombie.transform.position = originalPosition - Vector3.up * (1- t) * underground;
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        parentZombie.agent.enabled = true;
       
    }
}
