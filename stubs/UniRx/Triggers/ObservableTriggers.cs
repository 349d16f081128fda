// Stand-in for UniRx.Triggers (UniRx not in the project): small components that turn a GameObject's life
// cycle messages into streams, added to the GameObject on first use.
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace UniRx.Triggers {

	/// A trigger has one stream, completed when the GameObject is destroyed. It is kept outside the fields,
	/// so a copy made by Instantiate starts without observers, as the engine's copy does.
	public abstract class ObservableTriggerBase : MonoBehaviour {
		static readonly ConditionalWeakTable<ObservableTriggerBase, Subject<Unit>> sStreams = new ConditionalWeakTable<ObservableTriggerBase, Subject<Unit>>();

		protected IObservable<Unit> Stream() { return sStreams.GetValue(this, _ => new Subject<Unit>()); }

		protected void Raise() {
			Subject<Unit> s;
			if (sStreams.TryGetValue(this, out s)) s.OnNext(Unit.Default);
		}

		protected virtual void OnDestroy() {
			Subject<Unit> s;
			if (sStreams.TryGetValue(this, out s)) s.OnCompleted();
		}
	}

	public class ObservableUpdateTrigger : ObservableTriggerBase {
		void Update() { Raise(); }
		public IObservable<Unit> UpdateAsObservable() { return Stream(); }
	}

	public class ObservableLateUpdateTrigger : ObservableTriggerBase {
		void LateUpdate() { Raise(); }
		public IObservable<Unit> LateUpdateAsObservable() { return Stream(); }
	}

	public class ObservableEnableTrigger : ObservableTriggerBase {
		void OnDisable() { Raise(); }
		public IObservable<Unit> OnDisableAsObservable() { return Stream(); }
	}

	/// One Unit and completion when the GameObject is destroyed; at once if it already was.
	public class ObservableDestroyTrigger : ObservableTriggerBase {
		bool mCalled;

		protected override void OnDestroy() {
			if (mCalled) return;
			mCalled = true;
			Raise();
			base.OnDestroy();
		}

		public IObservable<Unit> OnDestroyAsObservable() {
			if (mCalled || this == null) return Observable.Return(Unit.Default);
			return Stream();
		}
	}

	public static class ObservableTriggerExtensions {
		static T GetOrAdd<T>(GameObject gameObject) where T : Component {
			var trigger = gameObject.GetComponent<T>();
			return trigger != null ? trigger : gameObject.AddComponent<T>();
		}

		public static IObservable<Unit> UpdateAsObservable(this GameObject gameObject) {
			if (gameObject == null) return Observable.Empty<Unit>();
			return GetOrAdd<ObservableUpdateTrigger>(gameObject).UpdateAsObservable();
		}
		public static IObservable<Unit> UpdateAsObservable(this Component component) {
			if (component == null) return Observable.Empty<Unit>();
			return component.gameObject.UpdateAsObservable();
		}

		public static IObservable<Unit> LateUpdateAsObservable(this Component component) {
			if (component == null) return Observable.Empty<Unit>();
			return GetOrAdd<ObservableLateUpdateTrigger>(component.gameObject).LateUpdateAsObservable();
		}

		public static IObservable<Unit> OnDisableAsObservable(this GameObject gameObject) {
			if (gameObject == null) return Observable.Empty<Unit>();
			return GetOrAdd<ObservableEnableTrigger>(gameObject).OnDisableAsObservable();
		}

		public static IObservable<Unit> OnDestroyAsObservable(this GameObject gameObject) {
			if (gameObject == null) return Observable.Return(Unit.Default);
			return GetOrAdd<ObservableDestroyTrigger>(gameObject).OnDestroyAsObservable();
		}
	}
}
