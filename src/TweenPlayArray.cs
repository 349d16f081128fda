using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TweenPlayArray : TweenPlayList
{
    public List<TweenStatus> TweenList;

    void OnEnable()
    {
        // Tweens are tagged with the object name, so a replay restarts every tween tagged with
        // that name.
        if (DOTween.IsTweening(name)) DOTween.Restart(name);
        else
        {
            foreach (TweenStatus tw in TweenList)
            {
                SetTweenStatus(tw);
            }
        }
    }
}
