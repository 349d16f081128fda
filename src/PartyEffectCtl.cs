using System.Collections;
using UniRx;

/// <summary>
/// The effect that goes with the party on the search map. The choice is kept in
/// systemSaveData.partyEffect (an asset bundle path; empty for none).
/// </summary>
public class PartyEffectCtl : ChangableEffectCtl
{
    static PartyEffectCtl sInstance;

    public static PartyEffectCtl GetInstance()
    {
        if (sInstance == null)
        {
            sInstance = new PartyEffectCtl();
        }
        return sInstance;
    }

    public string GetSavedValue()
    {
        return m.instance.systemSaveData.partyEffect;
    }

    protected override void OnCurrentChange(string assetBundlePath)
    {
        m.instance.systemSaveData.partyEffect = assetBundlePath ?? string.Empty;
    }

    /// <summary>
    /// Shows the saved effect on the search map's menu canvas; without a search map there is
    /// nothing to show it on.
    /// </summary>
    public IEnumerator ApplyAsync()
    {
        if (SearchMap.instance == null)
        {
            yield break;
        }
        yield return GetEffect(GetSavedValue(), gameObject =>
        {
            if (gameObject != null && SearchMap.instance != null)
            {
                gameObject.transform.SetParent(SearchMap.instance.mInterface.canvas.transform, false);
            }
        });
    }

    public void Apply()
    {
        ApplyAsync().ToObservable().StartAsCoroutine();
    }
}
