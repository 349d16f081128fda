/*
 * Animator helpers: IsPlaying reports whether layer 0 is part-way through a non-looping state, and
 * End jumps the current state to its end and freezes the animator.
 */
using UnityEngine;

public static class AnimatorExtension
{
    public static bool IsPlaying(this Animator animator)
    {
        if (!animator.gameObject.activeInHierarchy)
            return false;

        AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
        // Looping states count as not playing; a one-shot state at normalizedTime 0.4 with speed 1
        // is playing, but at 1.0 it is not.
        if (0.0f != stateInfo.speed && !stateInfo.loop && stateInfo.normalizedTime < 1.0f)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public static void End(this Animator animator)
    {
        AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
        animator.Play(stateInfo.fullPathHash, -1, 1.0f);
        // The animator speed stays 0 after this call, and nothing here restores it.
        animator.speed = 0.0f;
    }
}
