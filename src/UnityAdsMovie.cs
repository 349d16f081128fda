/*
 * Wraps a result callback for rewarded ads; ShowRewardedAd reports Finished straight away.
 */
using System;
using SLua;

public class UnityAdsMovie
{
    public enum Result
    {
        Finished=0, // 最後まで見た
        Skipped, // スキップされた
        Failed, // 失敗した
    }

    Action<Result> mGetRewardedAction;

    public UnityAdsMovie(Action<Result> getRewardedAction)
    {
        this.mGetRewardedAction = getRewardedAction;
    }

    /// <summary>
    /// Calls the stored callback synchronously without a null check, so the constructor must
    /// receive a non-null action.
    /// </summary>
    public void ShowRewardedAd()
    {
        this.mGetRewardedAction(Result.Finished);
    }
}
