// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager (engine not in the project).
// Scenes are not files here: a scene is a build action registered with RegisterScene.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public static class SceneManager
	{
		static readonly List<KeyValuePair<string, Action>> sRegistered = new List<KeyValuePair<string, Action>>();
		static SceneLoader sLoader;

		public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityEngine.Events.UnityAction<Scene> sceneUnloaded;
		public static event UnityEngine.Events.UnityAction<Scene, Scene> activeSceneChanged;

		/// <summary>
		/// Adds a scene to the stand-in's build settings: loading it makes a new scene and runs build,
		/// whose new GameObjects join that scene. Registering a name again replaces its build.
		/// </summary>
		public static void RegisterScene(string name, Action build)
		{
			int i = sRegistered.FindIndex(p => p.Key == name);
			var entry = new KeyValuePair<string, Action>(name, build);
			if (i >= 0) sRegistered[i] = entry; else sRegistered.Add(entry);
		}

		internal static void ClearRegistered() { sRegistered.Clear(); }

		public static int sceneCount { get { return Scene.loaded.Length; } }
		public static int sceneCountInBuildSettings { get { return sRegistered.Count; } }
		public static Scene GetActiveScene() { return Scene.active; }
		public static Scene GetSceneAt(int index) { return Scene.loaded[index]; }
		public static Scene GetSceneByName(string name) { return Scene.loaded.FirstOrDefault(s => s.name == name || s.path == name); }
		public static Scene GetSceneByPath(string scenePath) { return Scene.loaded.FirstOrDefault(s => s.path == scenePath); }
		public static Scene GetSceneByBuildIndex(int buildIndex) { return Scene.loaded.FirstOrDefault(s => s.buildIndex == buildIndex); }

		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.IsValid() || !scene.isLoaded || scene == Scene.dontDestroyOnLoad) return false;
			var old = Scene.active;
			Scene.active = scene;
			if (old != scene && activeSceneChanged != null) activeSceneChanged(old, scene);
			return true;
		}

		/// <summary>Loads at the next frame, as Unity does.</summary>
		public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName, mode); }
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { LoadSceneAsync(sceneBuildIndex, mode); }

		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
		{
			if (sceneBuildIndex < 0 || sceneBuildIndex >= sRegistered.Count)
			{
				Debug.LogError("Scene with build index: " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			return Queue(sRegistered[sceneBuildIndex].Key, sceneBuildIndex, mode);
		}
		/// <summary>A scene not registered logs Unity's error and gives null.</summary>
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			int index = sRegistered.FindIndex(p => p.Key == sceneName || "Assets/Scenes/" + p.Key + ".unity" == sceneName);
			if (index < 0)
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.\nTo add a scene to the build settings use the menu File->Build Settings...");
				return null;
			}
			return Queue(sRegistered[index].Key, index, mode);
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
		public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { return UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex)); }
		/// <summary>Unloads at the next frame; a scene not loaded, or the last one, gives null.</summary>
		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			if (!scene.IsValid() || !scene.isLoaded)
			{
				Debug.LogError("Scene to unload is invalid");
				return null;
			}
			if (sceneCount <= 1)
			{
				Debug.LogError("Unloading the last loaded scene " + scene.path + "(" + scene.name + "), is not supported.");
				return null;
			}
			var op = new AsyncOperation();
			Loader().Add(op, () => Unload(scene));
			return op;
		}

		static SceneLoader Loader()
		{
			if (sLoader == null)
			{
				var go = new GameObject("SceneLoader") { hideFlags = HideFlags.HideAndDontSave };
				Object.DontDestroyOnLoad(go);
				sLoader = go.AddComponent<SceneLoader>();
			}
			return sLoader;
		}

		static AsyncOperation Queue(string name, int buildIndex, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			Loader().Add(op, () => Load(name, buildIndex, mode));
			return op;
		}

		static void Load(string name, int buildIndex, LoadSceneMode mode)
		{
			var build = sRegistered[buildIndex].Value;
			if (mode == LoadSceneMode.Single)
			{
				foreach (var old in Scene.loaded) Unload(old);
			}
			var scene = Scene.Create(name, buildIndex);
			var previous = Scene.active;
			Scene.active = scene;
			try { if (build != null) build(); }
			catch (Exception e) { Debug.LogException(e); }
			if (mode == LoadSceneMode.Single)
			{
				Time.MarkLevelLoad();
				if (activeSceneChanged != null) activeSceneChanged(previous, scene);
			}
			else
			{
				// Loading another scene beside the others keeps the active one.
				Scene.active = previous;
			}
			if (sceneLoaded != null) sceneLoaded(scene, mode);
		}

		static void Unload(Scene scene)
		{
			if (!scene.isLoaded) return;
			bool wasActive = scene == Scene.active;
			Scene.Unload(scene);
			if (wasActive)
			{
				var next = Scene.loaded.FirstOrDefault();
				if (next.IsValid()) Scene.active = next;
			}
			if (sceneUnloaded != null) sceneUnloaded(scene);
		}

		/// <summary>
		/// Runs the queued loads and unloads on the frames. A load whose allowSceneActivation is off
		/// waits at progress 0.9, as Unity's does.
		/// </summary>
		sealed class SceneLoader : MonoBehaviour
		{
			readonly List<KeyValuePair<AsyncOperation, Action>> mQueue = new List<KeyValuePair<AsyncOperation, Action>>();
			int mFrame = -1;

			public void Add(AsyncOperation op, Action action)
			{
				if (mQueue.Count == 0) mFrame = Time.frameCount;
				mQueue.Add(new KeyValuePair<AsyncOperation, Action>(op, action));
			}

			void Update()
			{
				// Operations queued in this frame run from the next one on, one after another in order.
				while (mQueue.Count > 0 && Time.frameCount > mFrame)
				{
					var entry = mQueue[0];
					if (!entry.Key.allowSceneActivation) { entry.Key.progress = 0.9f; return; }
					mQueue.RemoveAt(0);
					entry.Value();
					entry.Key.Complete();
				}
			}
		}
	}
}
