using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using UniRx;
using Xunit;

public class ResourceLoadTests
{
	/// <summary>
	/// Runs the coroutine on the frames, doing main's per-frame call of ResourceCtl.Update. Files are
	/// read on other threads, so each frame also lets a millisecond pass.
	/// </summary>
	internal static void Run(IEnumerator coroutine)
	{
		bool done = false;
		coroutine.ToObservable().Subscribe(_ => { }, e => { throw e; }, () => done = true);
		Assert.True(Frames.RunUntil(() => { ResourceCtl.instance?.Update(); System.Threading.Thread.Sleep(1); return done; }, 3000));
	}

	[Fact]
	public void InitializeCachesEveryBundleAndLoadsByNameOrFolder()
	{
		Frames.Reset();
		var root = Path.Combine(Path.GetTempPath(), "ownres-" + Guid.NewGuid().ToString("N"));
		var content = Path.Combine(root, "content");
		Directory.CreateDirectory(Path.Combine(content, "main"));
		Directory.CreateDirectory(Path.Combine(content, "ui", "title"));
		File.WriteAllText(Path.Combine(content, "main", "main.txt"), "print(1)");
		File.WriteAllText(Path.Combine(content, "ui", "title", "title.txt"), "title");
		var platform = AppUtil.GetPlatformName();
		AssetBundleBuilder.Build(content, Path.Combine(root, "cdn"), platform);
		Application.persistentDataPath = Path.Combine(root, "data");
		main.nowLoading = new BusyEffectCtl().Entry(new GameObject("NowLoading"));

		var ctl = new ResourceLoadWWWOwnCache("file://" + Path.Combine(root, "cdn", platform) + "/");
		Assert.Same(ctl, ResourceCtl.instance);
		Run(ctl.Initialize());
		Assert.True(ctl.IsReady());

		int all = 0;
		Run(ctl.CacheAll((rate, now, count) => all = count));
		Assert.Equal(2, all);
		Assert.Equal(2, Directory.GetFiles(Path.Combine(root, "data", "Cache")).Length);
		Assert.Contains("ui/title", File.ReadAllText(Path.Combine(root, "data", "CacheAssetBundle.json")));

		string text = null, title = null;
		Run(ctl.LoadAssetBundleAssetAsync<TextAsset>("Main", "main", t => text = t.text));
		// "ui" is no bundle, so it is read as the folder of the bundle "ui/title".
		Run(ctl.LoadAssetBundleAssetAsync<TextAsset>("UI/Title", t => title = t.text));
		Assert.Equal("print(1)", text);
		Assert.Equal("title", title);
		Assert.True(ctl.Exist("ui", "title"));
		Assert.False(ctl.Exist("ui", "menu"));

		Assert.Equal(0, ctl.UnloadAssetBundle("ui", "title"));
		Assert.Equal(-1, ctl.UnloadAssetBundle("ui/title"));
		Directory.Delete(root, true);
	}
}
