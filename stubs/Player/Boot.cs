// The start: stands in for the engine's player loading the game's boot object (the scene and the
// prefab that hold it are not in the project), with a folder standing in for the game's CDN.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public static class Boot
{
	/// <summary>Folder under the data folder that stands in for the CDN (AssetBundles/, AppInfos/).</summary>
	public const string CdnFolder = "cdn";
	/// <summary>Folder under the data folder that is persistentDataPath.</summary>
	public const string PersistentFolder = "persistent";
	/// <summary>The bundles the last Setup built.</summary>
	public static string[] bundles { get; private set; }

	/// <summary>
	/// Builds the bundles into dataDir/cdn, lists Application.version in its appInfos.json, points
	/// m's URLs at it, sets persistentDataPath to dataDir/persistent and creates the boot object.
	/// Its scripts wake at once; main.Start runs at the next frame.
	/// </summary>
	public static GameObject Setup(string dataDir)
	{
		dataDir = Path.GetFullPath(dataDir);
		string cdn = Path.Combine(dataDir, CdnFolder);
		bundles = AssetBundleBuilder.Build(FindUp(Path.Combine("src", "ResourcesAssetBundleData")), Path.Combine(cdn, "AssetBundles"), AppUtil.GetPlatformName());
		WriteAppInfos(dataDir, Application.version);

		m.assetBundleServerUrl = new Uri(cdn + Path.DirectorySeparatorChar).AbsoluteUri;
		m.appInfosUrl = m.assetBundleServerUrl + "AppInfos/appInfos.json";
		Application.persistentDataPath = Path.Combine(dataDir, PersistentFolder);
		return CreateBootObject();
	}

	/// <summary>
	/// Writes the stand-in server's appInfos.json, listing the versions given (minimum: the first)
	/// with the unnumbered bundle folder (abNumber -1).
	/// </summary>
	public static void WriteAppInfos(string dataDir, params string[] versions)
	{
		var appInfos = new AppInfos { minVersion = versions[0], appInfos = new AppInfo[0] };
		foreach (var version in versions)
		{
			appInfos.Entry(version, -1);
		}
		string path = Path.Combine(dataDir, CdnFolder, "AppInfos", "appInfos.json");
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		appInfos.SaveAsJson(path);
	}

	/// <summary>
	/// The boot object: m and ProgressController on the root, and the children main.cs, m.cs, the
	/// components on them and the screens look up by name, each with the component asked for. It is built
	/// inactive and then activated, as a loaded scene wakes all its objects together.
	/// </summary>
	static GameObject CreateBootObject()
	{
		var root = new GameObject("m");
		root.SetActive(false);
		root.AddComponent<m>();
		root.AddComponent<ProgressController>();

		// m.CameraPlay/UiCameraPlay play the cameras' Animators; SearchMap takes the split screen.
		var camera = Child(root, "Main Camera", typeof(Camera), typeof(Lib.AlphaBlend), typeof(AmplifyColorEffect), typeof(Animator), typeof(CameraFilterPack_Blend2Camera_SplitScreen));
		camera.tag = "MainCamera";
		Child(root, "CrossFadeCamera", typeof(Camera), typeof(AmplifyColorEffect));
		Child(root, "CameraUI", typeof(Camera), typeof(Animator));
		Child(root, "CameraFinish", typeof(Camera));

		var canvas = Child(root, "CanvasOverlay", typeof(Canvas), typeof(CanvasScaler));
		Child(canvas, "RawImage", typeof(RawImage));
		Child(canvas, "ImageFade", typeof(Image));
		Child(canvas, "NowLoading").SetActive(false);
		Child(canvas, "Wait").SetActive(false);
		Child(canvas, "Saving").SetActive(false);
		Child(canvas, "EventLock");
		// Adv.Initialize puts the tutorial arrows under it.
		Child(canvas, "EffectRoot");
		var progressBar = Child(canvas, "ProgressBar");
		progressBar.SetActive(false);
		Child(progressBar, "ImageProgressGage", typeof(Image));
		Child(progressBar, "TextProgress", typeof(Text));
		Child(canvas, "DownloadingBg").SetActive(false);
		var downloading = Child(canvas, "DownloadingAssetBundles");
		downloading.SetActive(false);
		Child(downloading, "text_assetCount", typeof(Text));
		var error = Child(canvas, "ErrorMessage");
		error.SetActive(false);
		Child(error, "button_error", typeof(Button));
		// ParticleTouch.Start takes the ParticleSystem beside it.
		Child(canvas, "ParticleTouch", typeof(ParticleSystem), typeof(ParticleTouch));
		// WebView.Start looks these up below itself; it sizes its header by the CanvasScaler above it.
		var webView = Child(canvas, "WebView", typeof(WebView));
		Child(webView, "ImageBack").SetActive(false);
		Child(webView, "ButtonPrev", typeof(Button));
		Child(webView, "ButtonNext", typeof(Button));
		Child(webView, "ButtonClose", typeof(Button));

		root.SetActive(true);
		return root;
	}

	static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		foreach (var type in components)
		{
			go.AddComponent(type);
		}
		return go;
	}

	/// <summary>The first folder of that relative path found upward from the program's folder or the current one.</summary>
	static string FindUp(string relative)
	{
		foreach (var from in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
		{
			for (var d = new DirectoryInfo(from); d != null; d = d.Parent)
			{
				string path = Path.Combine(d.FullName, relative);
				if (Directory.Exists(path))
				{
					return path;
				}
			}
		}
		throw new DirectoryNotFoundException(relative + " not found above " + AppContext.BaseDirectory);
	}
}
