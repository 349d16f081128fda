using System.Collections;

/// <summary>
/// The particle shown where the screen is touched. The choice is kept in
/// systemSaveData.touchEffect (an asset bundle path; empty for the default particle).
/// </summary>
public class TouchEffectCtl : ChangableEffectCtl
{
    static TouchEffectCtl sInstance;

    public static TouchEffectCtl GetInstance()
    {
        if (sInstance == null)
        {
            sInstance = new TouchEffectCtl();
        }
        return sInstance;
    }

    public string GetSavedValue()
    {
        return m.instance.systemSaveData.touchEffect;
    }

    protected override void OnCurrentChange(string assetBundlePath)
    {
        m.instance.systemSaveData.touchEffect = assetBundlePath ?? string.Empty;
    }

    /// <summary>
    /// Loads the particle and makes it the touch particle; an empty path restores the default.
    /// </summary>
    public IEnumerator Change(string assetBundlePath)
    {
        return GetEffect(assetBundlePath, m.instance.ChangeParticle);
    }
}
