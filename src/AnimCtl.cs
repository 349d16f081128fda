/*
 * Tracks animators started through Play and runs each one's completion callback once Update finds
 * the animator stopped. One ordered dictionary maps each animator to its pending callback, and
 * IsPlaying reports only whether such an entry exists, not the animator's own state. Update first
 * gathers stopped animators into a scratch list, then removes and invokes them, so the dictionary
 * is never changed while it is being scanned by index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AnimCtl
{
    /// <summary>
    /// Ordered so Update can walk it by index; an entry stays until its animation is reported
    /// finished.
    /// </summary>
    private OrderedDictionary<Animator, Action> mAnimEndCallbackDict = new OrderedDictionary<Animator, Action>();
    private List<Animator> mEndAnimationList = new List<Animator>();

    public void Play(Animator animator, string name, Action completeAction = null)
    {
        // 再生中のアニメに対して終了コールバックがあったら呼び出す
        Action callback;
        if (mAnimEndCallbackDict.TryGetValue(animator, out callback))
        {
            // The interrupted play's callback runs now, because the assignment below overwrites
            // it.
            main.TryAction(callback);
        }

        // アニメーションと終了時に呼び出したいコールバックを登録する
        animator.Play(name, -1, 0.0f);

        if (null == completeAction)
        {
            // An empty action keeps an entry, so plays without a callback are still tracked by
            // IsPlaying and Update.
            completeAction = () => {};
        }
        mAnimEndCallbackDict[animator] = completeAction;
    }

    public bool IsPlaying(Animator animator)
    {
        Action callback;
        if (mAnimEndCallbackDict.TryGetValue(animator, out callback))
        {
            return true;
        }
        return false;
    }

    public void Update()
    {
        mEndAnimationList.Clear();

        for(int i = 0; i < mAnimEndCallbackDict.Count; i ++)
        {
            var kvp = mAnimEndCallbackDict.GetKeyValuePair(i);

            var animator = kvp.Key;

            // 再生中のアニメーションを検索
            if (!animator.IsPlaying())
            {
                mEndAnimationList.Add(animator);
            }
        }
        // Each entry goes before its callback runs, so a callback that plays the animator again
        // registers the new play; one that an earlier callback played again is left playing.
        for (int i = 0; i < mEndAnimationList.Count; i++)
        {
            var animator = mEndAnimationList[i];
            if (animator.IsPlaying()) { continue; }
            var callback = mAnimEndCallbackDict[animator];
            mAnimEndCallbackDict.Remove(animator);
            main.TryAction(callback);
        }
        mEndAnimationList.Clear();
    }
}
