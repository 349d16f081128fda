// Stand-in for UniRx's disposables (UniRx not in the project): Disposable, CompositeDisposable and the holders the operators use.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx {

	public static class Disposable {
		public static readonly IDisposable Empty = new AnonymousDisposable(null);
		public static IDisposable Create(Action dispose) { return new AnonymousDisposable(dispose); }
	}

	/// Runs its action once, on the first Dispose.
	internal class AnonymousDisposable : IDisposable {
		Action mDispose;
		public AnonymousDisposable(Action dispose) { mDispose = dispose; }
		public bool isDisposed { get; private set; }
		public void Dispose() {
			if (isDisposed) return;
			isDisposed = true;
			var d = mDispose;
			mDispose = null;
			if (d != null) d();
		}
	}

	/// Disposes everything added to it, and anything added after it was disposed at once.
	public class CompositeDisposable : IDisposable {
		List<IDisposable> mList = new List<IDisposable>();
		public bool IsDisposed { get; private set; }
		public void Add(IDisposable item) {
			if (IsDisposed) { item.Dispose(); return; }
			mList.Add(item);
		}
		public bool Remove(IDisposable item) {
			if (!mList.Remove(item)) return false;
			item.Dispose();
			return true;
		}
		public void Dispose() {
			if (IsDisposed) return;
			IsDisposed = true;
			var items = mList.ToArray();
			mList.Clear();
			foreach (var d in items) d.Dispose();
		}
	}

	/// Holds one disposable that may arrive after Dispose was called (then it is disposed on arrival).
	internal class SingleAssignmentDisposable : IDisposable {
		IDisposable mCurrent;
		public bool isDisposed { get; private set; }
		public IDisposable Disposable {
			get { return mCurrent; }
			set {
				if (isDisposed) { if (value != null) value.Dispose(); return; }
				mCurrent = value;
			}
		}
		public void Dispose() {
			if (isDisposed) return;
			isDisposed = true;
			if (mCurrent != null) mCurrent.Dispose();
			mCurrent = null;
		}
	}

	/// Holds the current disposable; setting a new one disposes the old one.
	internal class SerialDisposable : IDisposable {
		IDisposable mCurrent;
		public bool isDisposed { get; private set; }
		public IDisposable Disposable {
			get { return mCurrent; }
			set {
				if (isDisposed) { if (value != null) value.Dispose(); return; }
				var old = mCurrent;
				mCurrent = value;
				if (old != null) old.Dispose();
			}
		}
		public void Dispose() {
			if (isDisposed) return;
			isDisposed = true;
			if (mCurrent != null) mCurrent.Dispose();
			mCurrent = null;
		}
	}

	public static class DisposableExtensions {
		/// Disposed when the GameObject is destroyed (at once when it is already gone).
		public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable {
			if (gameObject == null) {
				disposable.Dispose();
				return disposable;
			}
			Triggers.ObservableTriggerExtensions.OnDestroyAsObservable(gameObject).Subscribe(_ => disposable.Dispose());
			return disposable;
		}

		public static T AddTo<T>(this T disposable, Component component) where T : IDisposable {
			if (component == null) {
				disposable.Dispose();
				return disposable;
			}
			return disposable.AddTo(component.gameObject);
		}
	}
}
