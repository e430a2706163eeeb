/*
 * Animator state behaviour that writes a countdown of seconds since entry, starting at tJump, to
 * the tJump float parameter on every state update.
 */
using UnityEngine;

public class SetTJump1 : StateMachineBehaviour
{
    [SerializeField]
    private float tJump;

    private float tJump_;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        tJump_ = tJump;
        animator.SetFloat(AnimParam.tJump, tJump_);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // No clamp: the value goes negative once the time is used up; for example, tJump 0.3 reads
        // -0.2 half a second in.
        tJump_ -= Time.deltaTime;
        animator.SetFloat(AnimParam.tJump, tJump_);
    }
}
