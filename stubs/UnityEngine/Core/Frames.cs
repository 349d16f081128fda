// Stand-in for the engine's player loop and UnityEngine.Time (engine not in the project).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	/// Steps the engine's frames: Start, FixedUpdate, Update, coroutines, LateUpdate, end of frame, destroys.
	/// A frame is 1/60 s of stand-in time, so runs repeat; the Player paces them, tests step them at will.
	public static class Frames {
		internal static List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> sCoroutines = new List<Coroutine>();
		static List<KeyValuePair<Object, float>> sDestroys = new List<KeyValuePair<Object, float>>();
		/// The engine's own end-of-frame work (screenshots), run after the end-of-frame coroutines.
		internal static List<Action> sEndOfFrame = new List<Action>();

		/// Set once Application.Quit has been called: the Player stops.
		public static bool quitRequested { get; internal set; }

		/// Sends OnApplicationPause(paused) to the active scripts, as the player does when the app goes to the background and back.
		public static void SendApplicationPause(bool paused) {
			foreach (var b in sBehaviours.ToArray()) if (!b.mDestroyed && b.gameObject.activeInHierarchy) LifeCycle.Call(b, "OnApplicationPause", paused);
		}

		/// Runs one frame.
		public static void Step() {
			Time.Advance();
			sBehaviours.RemoveAll(b => b.mDestroyed);
			var list = sBehaviours.ToArray();
			foreach (var b in list) if (!b.mStarted && b.isActiveAndEnabled) b.RunStart();
			while (Time.sFixedTime + Time.fixedDeltaTime <= Time.time) {
				Time.sFixedTime += Time.fixedDeltaTime;
				Call(list, "FixedUpdate");
			}
			Call(list, "Update");
			ResumeCoroutines(false);
			Call(list, "LateUpdate");
			ResumeCoroutines(true);
			var endOfFrame = sEndOfFrame.ToArray();
			sEndOfFrame.Clear();
			foreach (var action in endOfFrame) action();
			RunDestroys();
		}
		public static void Step(int n) { for (int i = 0; i < n; i++) Step(); }

		/// Steps frames until done() holds; false if maxFrames ran first.
		public static bool RunUntil(Func<bool> done, int maxFrames = 100000) {
			for (int i = 0; !done(); i++) {
				if (i >= maxFrames) return false;
				Step();
			}
			return true;
		}

		/// Destroys every object and clears the engine's state (time, scenes, coroutines, settings).
		public static void Reset() {
			foreach (var go in GameObject.sAll.ToArray()) {
				if (go.mDestroyed || go.transform.mParent != null) continue;
				try { go.DestroyNow(); } catch (Exception e) { Debug.LogException(e); }
			}
			GameObject.sAll.Clear();
			GameObject.sSuspendLifeCycle = 0;
			sBehaviours.Clear();
			sCoroutines.Clear();
			sDestroys.Clear();
			sEndOfFrame.Clear();
			quitRequested = false;
			Time.Reset();
			Random.Reset();
			SceneManagement.Scene.ResetAll();
			Resources.Reset();
			Application.Reset();
			Screen.Reset();
			AssetBundle.UnloadAllAssetBundles(false);
			SceneManagement.SceneManager.ClearRegistered();
		}

		static void Call(MonoBehaviour[] list, string method) {
			foreach (var b in list) if (b.mStarted && b.isActiveAndEnabled) LifeCycle.Call(b, method);
		}

		static void ResumeCoroutines(bool endOfFrame) {
			foreach (var co in sCoroutines.ToArray()) if (co.Ready(endOfFrame)) co.Advance();
			sCoroutines.RemoveAll(co => co.mDone);
		}

		internal static void ScheduleDestroy(Object obj, float delay) {
			sDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}
		static void RunDestroys() {
			var due = sDestroys.Where(d => d.Value <= Time.time).ToArray();
			sDestroys.RemoveAll(d => d.Value <= Time.time);
			foreach (var d in due) {
				if (d.Key.mDestroyed) continue;
				try { d.Key.DestroyNow(); } catch (Exception e) { Debug.LogException(e); }
			}
		}
	}

	/// Stand-in time: each frame is 1/60 s unscaled.
	public static class Time {
		const float kFrame = 1f / 60f;
		static float sTime, sUnscaledTime, sLevelLoadTime;
		internal static float sFixedTime;
		static int sFrameCount;

		public static float deltaTime { get { return kFrame * timeScale; } }
		public static float unscaledDeltaTime { get { return kFrame; } }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float time { get { return sTime; } }
		public static float unscaledTime { get { return sUnscaledTime; } }
		public static float realtimeSinceStartup { get { return sUnscaledTime; } }
		public static float timeSinceLevelLoad { get { return sTime - sLevelLoadTime; } }
		public static float fixedTime { get { return sFixedTime; } }
		public static float fixedUnscaledTime { get { return sFixedTime; } }
		public static int frameCount { get { return sFrameCount; } }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 1f / 3f;
		public static int captureFramerate { get; set; }

		internal static void Advance() {
			sFrameCount++;
			sTime += deltaTime;
			sUnscaledTime += kFrame;
		}
		/// Scene loading marks the level start (timeSinceLevelLoad).
		internal static void MarkLevelLoad() { sLevelLoadTime = sTime; }
		internal static void Reset() {
			sTime = sUnscaledTime = sLevelLoadTime = sFixedTime = 0;
			sFrameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			maximumDeltaTime = 1f / 3f;
		}
	}
}
