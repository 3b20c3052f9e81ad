/*
 * Once the animator state's normalized time reaches 1, the end of its first play, this calls
 * PlayDieAnimation on the parent Nexus exactly once.
 */
using UnityEngine;

public class OnNexusAnimationDie : StateMachineBehaviour
{
    /// <summary>
    /// Set after the first call, so later updates of the state do nothing.
    /// </summary>
    private bool dead;

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (dead)
            return;

        var stateTime = stateInfo.normalizedTime;
        if (stateTime >= 1)
        {
            dead = true;
            animator.GetComponentInParent<Nexus>().PlayDieAnimation();
        }
    }
}
