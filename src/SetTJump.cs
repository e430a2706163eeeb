/*
 * Animator state behaviour that sets the movedByRMotion flag to the "in" value on entry, then to
 * the "out" value after tJump seconds or on exit, whichever comes first.
 */
using UnityEngine;

public class SetTJump : StateMachineBehaviour
{
    public float tJump;

    private float t_;
    private bool isDone;

    [SerializeField]
    private bool movedByRMotionIn;
    [SerializeField]
    private bool movedByRMotionOut;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Resets the one-shot switch and the timer on each entry, so every pass through the state
        // gets the full delay.
        isDone = false;
        t_ = tJump;
        animator.SetBool(AnimParam.movedByRMotion, movedByRMotionIn);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Once the timer has fired, later updates do nothing until the next entry.
        if (isDone) return;

        t_ -= Time.deltaTime;
        if (t_ < 0)
        {
            isDone = true;
            animator.SetBool(AnimParam.movedByRMotion, movedByRMotionOut);
        }
    }

    /// <summary>
    /// Also applies the "out" value if the state ends before the timer runs out.
    /// </summary>
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool(AnimParam.movedByRMotion, movedByRMotionOut);
    }
}
