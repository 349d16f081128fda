// Stand-in for UniRx's observers and Subscribe overloads (UniRx not in the project), over System.IObserver<T>.
using System;
using System.Runtime.ExceptionServices;

namespace UniRx {

	/// An observer made of three delegates. A missing onError rethrows, as an unhandled stream error does.
	internal class AnonymousObserver<T> : IObserver<T> {
		Action<T> mOnNext;
		Action<Exception> mOnError;
		Action mOnCompleted;
		public AnonymousObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted) {
			mOnNext = onNext;
			mOnError = onError;
			mOnCompleted = onCompleted;
		}
		/// <summary>
		/// Unlike UniRx's subscribe observers, which ignore every call after the first OnError or
		/// OnCompleted, this one passes each call on; only a SafeObserver wrapped around it stops
		/// them.
		/// </summary>
		public void OnNext(T value) { if (mOnNext != null) mOnNext(value); }
		public void OnError(Exception error) {
			if (mOnError == null) ExceptionDispatchInfo.Capture(error).Throw();
			mOnError(error);
		}
		public void OnCompleted() { if (mOnCompleted != null) mOnCompleted(); }
	}

	/// Passes notifications on until the first OnError/OnCompleted or until disposed; then it detaches
	/// from its source. Every observable made by Observable.Create hands its observer one of these.
	internal class SafeObserver<T> : IObserver<T>, IDisposable {
		IObserver<T> mObserver;
		IDisposable mSource;
		bool mStopped;
		public SafeObserver(IObserver<T> observer) { mObserver = observer; }
		public void SetSource(IDisposable source) {
			if (mStopped) { if (source != null) source.Dispose(); return; }
			mSource = source;
		}
		public void OnNext(T value) {
			if (mStopped) return;
			try {
				mObserver.OnNext(value);
			} catch {
				Dispose();
				throw;
			}
		}
		public void OnError(Exception error) {
			if (mStopped) return;
			var o = mObserver;
			Dispose();
			o.OnError(error);
		}
		public void OnCompleted() {
			if (mStopped) return;
			var o = mObserver;
			Dispose();
			o.OnCompleted();
		}
		public void Dispose() {
			if (mStopped && mSource == null) return;
			mStopped = true;
			var s = mSource;
			mSource = null;
			if (s != null) s.Dispose();
		}
	}

	internal class AnonymousObservable<T> : IObservable<T> {
		Func<IObserver<T>, IDisposable> mSubscribe;
		public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) { mSubscribe = subscribe; }
		public IDisposable Subscribe(IObserver<T> observer) {
			var safe = new SafeObserver<T>(observer);
			safe.SetSource(mSubscribe(safe));
			return safe;
		}
	}

	public static class ObservableExtensions {
		public static IDisposable Subscribe<T>(this IObservable<T> source) {
			return source.Subscribe(new AnonymousObserver<T>(null, null, null));
		}
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) {
			return source.Subscribe(new AnonymousObserver<T>(onNext, null, null));
		}
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) {
			return source.Subscribe(new AnonymousObserver<T>(onNext, onError, null));
		}
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted) {
			return source.Subscribe(new AnonymousObserver<T>(onNext, null, onCompleted));
		}
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted) {
			return source.Subscribe(new AnonymousObserver<T>(onNext, onError, onCompleted));
		}
	}
}
