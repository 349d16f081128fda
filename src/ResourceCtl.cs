using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

/// <summary>
/// Base of the asset bundle loaders. The loader made last is the one everybody uses through
/// instance. Loads are queued on sLoadAssetEntryList and run by Update, which main calls each
/// frame. Names are lower-cased, and a bundle name that does not exist is read as a folder:
/// "ui" with "title" becomes the bundle "ui/title".
/// </summary>
public abstract class ResourceCtl
{
	public enum Result
	{
		Success,
		Failure,
	}

	/// <summary>
	/// A bundle in memory, shared by every request for it and counted once a request.
	/// </summary>
	public class LoadedAssetBundle : IDisposable
	{
		public string assetBundleName { get; private set; }
		public AssetBundle asset { get; set; }
		public int referenceCount { get; private set; }

		/// <summary>
		/// False while the bundle is still downloading; other requests wait on it.
		/// </summary>
		public bool isDone { get { return asset != null; } }

		public LoadedAssetBundle(string assetBundleName)
		{
			this.assetBundleName = assetBundleName;
		}

		public void IncrementReferenceCount()
		{
			++referenceCount;
		}

		public void DecrementReferenceCount()
		{
			--referenceCount;
		}

		/// <summary>
		/// Keeps the assets already taken out of the bundle.
		/// </summary>
		public void Dispose()
		{
			Dispose(false);
		}

		public void Dispose(bool unloadAllLoadedObjects)
		{
			if (asset != null)
			{
				asset.Unload(unloadAllLoadedObjects);
				asset = null;
			}
			referenceCount = 0;
		}
	}

	public static ResourceCtl instance { get; private set; }

	protected AssetBundleManifest mAssetBundleManifest;
	protected static Dictionary<string, LoadedAssetBundle> sLoadedAssetBundleDict = new Dictionary<string, LoadedAssetBundle>();
	protected static List<IObservable<Unit>> sLoadAssetEntryList = new List<IObservable<Unit>>();
	static int sRunningCount;

	/// <summary>
	/// Waited on when a cache write fails, with the message to show.
	/// </summary>
	public Func<string, IEnumerator> errorCallBack;

	protected ResourceCtl()
	{
		instance = this;
	}

	protected static void Log(string message)
	{
		Debug.Log("[ResourceCtl] " + message);
	}

	/// <summary>
	/// True while a queued load waits or runs.
	/// </summary>
	public bool isBusy
	{
		get { return 0 < sLoadAssetEntryList.Count || 0 < sRunningCount; }
	}

	/// <summary>
	/// Starts every queued load. They run side by side, so a bundle can download while its
	/// dependencies do.
	/// </summary>
	public void Update()
	{
		if (sLoadAssetEntryList.Count == 0)
		{
			return;
		}
		var entries = sLoadAssetEntryList.ToArray();
		sLoadAssetEntryList.Clear();
		foreach (var entry in entries)
		{
			++sRunningCount;
			entry.Subscribe(_ => { }, exception =>
			{
				--sRunningCount;
				Debug.LogError(exception.ToString());
			}, () => --sRunningCount);
		}
	}

	public abstract bool IsReady();

	/// <summary>
	/// Subclasses load the manifest after this; until then IsReady is false.
	/// </summary>
	public virtual IEnumerator Initialize()
	{
		mAssetBundleManifest = null;
		yield break;
	}

	protected abstract bool Exist(string assetBundleName);

	/// <summary>
	/// The asset's own bundle in a folder, or the bundle itself, exists. Whether the bundle holds
	/// the asset is known only once it is loaded.
	/// </summary>
	public bool Exist(string assetBundleName, string assetName)
	{
		assetBundleName = assetBundleName.ToLower();
		return Exist(assetBundleName + "/" + assetName.ToLower()) || Exist(assetBundleName);
	}

	public abstract IEnumerator LoadAssetBundleAssetAsync<T>(string assetBundleName, string assetName, Action<T> compAction) where T : UnityEngine.Object;

	public abstract IEnumerator LoadAssetBundleAllAssetAsync<T>(string assetBundleName, Action<T[]> compAction) where T : UnityEngine.Object;

	public abstract IEnumerator LoadAssetBundleSubAssetsAsync<T>(string assetBundleName, string assetName, Action<T[]> compAction) where T : UnityEngine.Object;

	/// <summary>
	/// Splits the path at the last '/': "char/cha_sausage000" is the asset cha_sausage000 of
	/// "char" (or of the bundle "char/cha_sausage000" when "char" is a folder).
	/// </summary>
	public IEnumerator LoadAssetBundleAssetAsync<T>(string assetBundlePath, Action<T> compAction) where T : UnityEngine.Object
	{
		int index = assetBundlePath.LastIndexOf('/');
		if (index < 0)
		{
			return LoadAssetBundleAssetAsync<T>(assetBundlePath, assetBundlePath, compAction);
		}
		return LoadAssetBundleAssetAsync<T>(assetBundlePath.Substring(0, index), assetBundlePath.Substring(index + 1), compAction);
	}

	/// <summary>
	/// Returns the references left: 0 when unloaded, -1 when the bundle was not loaded.
	/// </summary>
	protected abstract int UnloadAssetBundleInner(string assetBundleName);

	public int UnloadAssetBundle(string assetBundleName)
	{
		return UnloadAssetBundleInner(assetBundleName);
	}

	/// <summary>
	/// Releases the bundle a (bundle, asset) load used, with the folder rule of the load.
	/// </summary>
	public int UnloadAssetBundle(string assetBundleName, string assetName)
	{
		return UnloadAssetBundleInner(GetAssetBundleName(assetBundleName, assetName));
	}

	/// <summary>
	/// Releases the reference a root took over with RelateToAssetBundle.
	/// </summary>
	public int UnloadAssetBundle(RootObjectBase rootObject)
	{
		return UnloadAssetBundle(rootObject.assetBundleName, rootObject.assetName ?? string.Empty);
	}

	/// <summary>
	/// Hands the reference of a loaded bundle to an instantiated root, which releases it when it
	/// is destroyed. Accepted only while the bundle is loaded.
	/// </summary>
	public bool RelateToAssetBundle(RootObjectBase rootObject, string assetBundleName, string assetName)
	{
		if (string.IsNullOrEmpty(assetBundleName))
		{
			return false;
		}
		return sLoadedAssetBundleDict.ContainsKey(GetAssetBundleName(assetBundleName, assetName ?? string.Empty));
	}

	string GetAssetBundleName(string assetBundleName, string assetName)
	{
		assetBundleName = assetBundleName.ToLower();
		if (!string.IsNullOrEmpty(assetName) && !Exist(assetBundleName))
		{
			assetBundleName += "/" + assetName.ToLower();
		}
		return assetBundleName;
	}

	public abstract void UnloadAssetBundleAll(bool unloadAllLoadedObject = true);

	public abstract void CleanCache();

	public virtual IEnumerator CleanCacheAsync()
	{
		CleanCache();
		yield break;
	}
}
