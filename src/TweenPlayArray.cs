using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TweenPlayArray : TweenPlayList
{
    public List<TweenStatus> TweenList;

    void OnEnable()
    {
        // Tweens are tagged with this component, so a replay restarts every tween it made.
        if (DOTween.IsTweening(this)) DOTween.Restart(this);
        else
        {
            foreach (TweenStatus tw in TweenList)
            {
                SetTweenStatus(tw);
            }
        }
    }
}
