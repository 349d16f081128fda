/*
 * Fetches the app info JSON from a URL and enforces app updates. StartupAsync and CheckUpdateAsync
 * both reload appInfos through LoadAppInfos, then block in UpdateApp when the loaded data says an
 * update is needed. CheckUpdateAsync also compares the asset bundle number before and after the
 * reload. When that number changed, it shows a dialog whose OK resets the game. Each successful
 * load replaces appInfos with a new object, so references taken earlier keep the old one.
 */
using System.Collections;
using UnityEngine;
using UniRx;
using System.Collections.Generic;

public class AppInfoCtl
{
    private string appInfosUrl;

    /// <summary>
    /// Until the first load succeeds, the info describes the running build itself: its own version
    /// as the minimum and bundle number 0.
    /// </summary>
    public AppInfos appInfos = new AppInfos
    {
        minVersion = Application.version,
        appInfos = new AppInfo[]
        {
            new AppInfo
            {
                version = Application.version,
                abNumber = 0,
            }
        }
    };

    public AppInfoCtl(string appInfosUrl)
    {
        this.appInfosUrl = appInfosUrl;
    }

    public float updatedTime { get; protected set; }

    public AppInfo GetAppInfo()
    {
        return appInfos.GetAppInfo();
    }

    public void SaveAppInfoAsJson(string path)
    {
        appInfos.SaveAsJson(path);
    }

    public IEnumerator StartupAsync()
    {
        yield return LoadAppInfos();
        if (appInfos.IsNeedUpdateApp())
        {
            yield return UpdateApp();
        }

    }

    public IEnumerator CheckUpdateAsync()
    {
        var oldAppInfos = appInfos;
        yield return LoadAppInfos();
        if (appInfos.IsNeedUpdateApp())
        {
            yield return UpdateApp();
        }

        // oldAppInfos still points at the object held before the reload, because LoadAppInfos
        // assigns a new instance instead of editing the old one.
        if (oldAppInfos.GetAppInfo().abNumber != appInfos.GetAppInfo().abNumber)
        {
            main.sceneCtl.Dialog("DialogCommon", new Dictionary<string, object>() {
                { "title", "Update" },
                { "message", "新しいデータがあります。\nデータを更新します。" },
                { "ok", "OK" },
                { "cancel", string.Empty },
            }, (result) =>
            {
				main.instance.Reset();
            }).StartAsCoroutine();

            //UpdateはOKが確定しているので、返ってこないようにします
            while(true) yield return new WaitForSeconds(1);
        }
    }

    private IEnumerator LoadAppInfos()
    {
        using (main.nowLoading.Busy())
        {
            // The busy indicator stays up for the whole download. Errors raised by the download
            // observable are logged, and the request is resubscribed after a one-second delay.
            yield return ResourceLoadWWW.GetWWW(appInfosUrl, (www) =>
            {
                try
                {
                    // A parse failure is logged and reported to the loader as Failure, and
                    // appInfos keeps its previous value.
                    appInfos = AppInfos.LoadFromJson(www.text);
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e.ToString());
                    return ResourceCtl.Result.Failure;
                }
                return ResourceCtl.Result.Success;
            }).ToObservable().OnErrorRetry((System.Exception e) =>
            {
                Debug.LogError(e);
            }, System.TimeSpan.FromSeconds(1.0)).Retry(3)
                            .StartAsCoroutine();
        }
    }

    private IEnumerator UpdateApp()
    {
        while (true)
        {
            // Each pass shows the dialog again. OK opens the store page for this app's identifier,
            // and after one second the loop repeats, so control never returns to the caller.
            bool isOk = false;
            main.sceneCtl.Dialog("DialogCommon", new Dictionary<string, object>() {
                { "title", "Update" },
                { "message", "アプリのアップデートが必要です。\nストアにてアプリを\nアップデートしてください。" },
                { "ok", "OK" },
                { "cancel", string.Empty },
            }, (result) =>
            {
                isOk = true;
                Application.OpenURL("market://details?id=" + Application.identifier);
            }).StartAsCoroutine();
            while (isOk == false)
            yield return null;
            yield return new WaitForSeconds(1);
        }
    }
}
