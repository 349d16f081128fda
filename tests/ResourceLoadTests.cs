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

		// While the cache folder can't be made (a file stands in its place), each write is tried
		// again on a later frame, and goes through once it can.
		var cache = Path.Combine(root, "data", "Cache");
		Directory.Delete(cache);
		File.WriteAllText(cache, "");
		int all = 0;
		Assert.True(System.Threading.Tasks.Task.Run(() => Run(ctl.CacheAll((rate, now, count) => all = count))).Wait(10000));
		Assert.Equal(2, all);
		File.Delete(cache);
		Assert.True(Frames.RunUntil(() => Directory.Exists(cache) && Directory.GetFiles(cache).Length == 2, 10));
		Assert.Contains("ui/title", File.ReadAllText(Path.Combine(root, "data", "CacheAssetBundle.json")));
		// The own cache is up to date, so a second pass has nothing to download.
		all = 0;
		Run(ctl.CacheAll((rate, now, count) => all = count));
		Assert.Equal(0, all);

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
		// A folder left in the cache keeps the cache folder itself; the clean still ends, the bundles gone.
		Directory.CreateDirectory(Path.Combine(cache, "left"));
		Run(ctl.CleanCacheAsync());
		Assert.Empty(Directory.GetFiles(cache));
		Directory.Delete(root, true);
	}

	[Fact]
	public void PrefabServerLoadsFromABundleAndReusesReleasedCopies()
	{
		Frames.Reset();
		var root = Directory.CreateTempSubdirectory().FullName;
		var platform = AppUtil.GetPlatformName();
		Resources.rootPath = null;
		AssetBundleBuilder.Build(Path.Combine(Path.GetDirectoryName(Resources.rootPath), "ResourcesAssetBundleData"), Path.Combine(root, "cdn"), platform);
		Application.persistentDataPath = Path.Combine(root, "data");
		main.nowLoading = new BusyEffectCtl().Entry(new GameObject("NowLoading"));
		Run(new ResourceLoadWWWOwnCache("file://" + Path.Combine(root, "cdn", platform) + "/").Initialize());

		var server = new AssetBundlePrefabServer();
		GameObject loaded = null;
		Run(server.Initialize("effect/toucheffect/et_onion000", "et_onion000", g => loaded = g));
		Assert.Equal("et_onion000", loaded.name);
		var copy = server.Rental();
		copy.Release();
		// Already back in the pool, so a second release is refused; the next rental reuses it.
		Assert.False(server.Release(copy));
		Assert.Same(copy, server.Rental());
		Directory.Delete(root, true);
	}

	[Fact]
	public void PrefabCacheHandsOutCopiesAndTakesThemBack()
	{
		Frames.Reset();
		var parent = new GameObject("list").transform;
		var row = new GameObject("row", typeof(PrefabRootObject));
		row.transform.SetParent(parent, false);
		var cache = new PrefabCache();
		cache.InitializeFromChildlens(parent, 2);
		Assert.Equal(2, parent.childCount);

		var first = cache.Get();
		var second = cache.Get();
		var third = cache.Get();
		Assert.Equal(3, cache.usingCount);
		Assert.Equal(3, new[] { first, second, third }.Distinct().Count());
		Assert.All(new[] { first, second, third }, e => Assert.Same(parent, e.transform.parent));

		cache.Release(second);
		Assert.False(second.gameObject.activeSelf);
		Assert.Same(second, cache.Get());
		first.gameObject.SetActive(true);
		// Nothing is free, so the oldest in use is taken back and handed out hidden.
		Assert.Same(first, cache.GetOldest());
		Assert.False(first.gameObject.activeSelf);
		cache.ReleaseAll();
		Assert.Equal(0, cache.usingCount);
	}

	[Fact]
	public void ARootSetUpUnderAnotherParentMovesBackToTheFormerOne()
	{
		Frames.Reset();
		var list = new GameObject("list", typeof(RootObjectBase)).GetComponent<RootObjectBase>();
		var other = new GameObject("other", typeof(RootObjectBase)).transform;
		var row = new GameObject("row", typeof(PrefabRootObject)).GetComponent<PrefabRootObject>();
		row.Setup("row", list.transform);
		row.Setup("row", other);
		RootObjectBase.SetParent(row.transform, list.transform, false);
		Assert.Same(list.transform, row.transform.parent);
		Assert.Same(row.transform, list.childDict["row"]);
	}
}
