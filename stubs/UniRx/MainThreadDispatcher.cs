// Stand-in for UniRx's MainThreadDispatcher (UniRx not in the project): the hidden MonoBehaviour on whose
// frames UniRx's frame and time based streams and its coroutines run.
using System;
using System.Collections;
using UnityEngine;

namespace UniRx {

	public class MainThreadDispatcher : MonoBehaviour {
		static MainThreadDispatcher sInstance;

		internal readonly Subject<Unit> update = new Subject<Unit>();
		internal readonly Subject<Unit> lateUpdate = new Subject<Unit>();
		internal readonly Subject<Unit> fixedUpdate = new Subject<Unit>();

		/// Made on first use on a GameObject kept across scene loads, and made again once destroyed.
		public static MainThreadDispatcher Instance {
			get {
				if (sInstance == null) {
					var go = new GameObject("MainThreadDispatcher");
					DontDestroyOnLoad(go);
					sInstance = go.AddComponent<MainThreadDispatcher>();
				}
				return sInstance;
			}
		}

		void Update() { update.OnNext(Unit.Default); }
		void LateUpdate() { lateUpdate.OnNext(Unit.Default); }
		void FixedUpdate() { fixedUpdate.OnNext(Unit.Default); }

		/// Runs the routine as a coroutine of the dispatcher.
		public static Coroutine Run(IEnumerator routine) { return Instance.StartCoroutine(routine); }

		/// Runs the action once the given seconds of stand-in time have passed, counted from the next
		/// update on (so 0 runs at the next update).
		internal static IDisposable Schedule(float seconds, Action action) {
			var left = seconds;
			var handle = new SingleAssignmentDisposable();
			handle.Disposable = Instance.update.Subscribe(_ => {
				left -= Time.deltaTime;
				if (left > 1e-5f) return;
				handle.Dispose();
				action();
			});
			return handle;
		}
	}
}
