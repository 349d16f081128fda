// Stand-in for UniRx's Subject (UniRx not in the project): an observable that hands on what it is told.
using System;
using System.Collections.Generic;

namespace UniRx {

	/// Notifies the observers subscribed when a notification starts; one that unsubscribes meanwhile is
	/// skipped. After OnError/OnCompleted, a new observer gets that end at once.
	public class Subject<T> : IObservable<T>, IObserver<T>, IDisposable {
		class Subscription : IDisposable {
			public Subject<T> subject;
			public IObserver<T> observer;
			public void Dispose() {
				if (subject == null) return;
				subject.mSubscriptions.Remove(this);
				subject = null;
			}
		}

		List<Subscription> mSubscriptions = new List<Subscription>();
		bool mStopped;
		Exception mError;

		public IDisposable Subscribe(IObserver<T> observer) {
			if (mStopped) {
				if (mError != null) observer.OnError(mError); else observer.OnCompleted();
				return Disposable.Empty;
			}
			var s = new Subscription { subject = this, observer = observer };
			mSubscriptions.Add(s);
			return s;
		}

		public void OnNext(T value) {
			if (mStopped) return;
			foreach (var s in mSubscriptions.ToArray()) {
				if (s.subject != null) s.observer.OnNext(value);
			}
		}
		public void OnError(Exception error) {
			if (mStopped) return;
			mStopped = true;
			mError = error;
			foreach (var s in Detach()) s.observer.OnError(error);
		}
		public void OnCompleted() {
			if (mStopped) return;
			mStopped = true;
			foreach (var s in Detach()) s.observer.OnCompleted();
		}
		public void Dispose() {
			mStopped = true;
			Detach();
		}

		Subscription[] Detach() {
			var all = mSubscriptions.ToArray();
			mSubscriptions.Clear();
			foreach (var s in all) s.subject = null;
			return all;
		}
	}
}
