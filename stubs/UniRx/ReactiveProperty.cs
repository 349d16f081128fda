// Stand-in for UniRx's reactive properties (UniRx not in the project): a value that tells its observers
// the value it holds when they subscribe and every change after.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UniRx {

	[Serializable]
	public class ReactiveProperty<T> : IObservable<T>, IDisposable {
		/// The observers are kept outside the fields, so a copy made by Instantiate starts without them, as
		/// the engine's copy does.
		static readonly ConditionalWeakTable<ReactiveProperty<T>, Subject<T>> sChanged = new ConditionalWeakTable<ReactiveProperty<T>, Subject<T>>();

		T mValue;
		bool mDisposed;

		Subject<T> changed { get { return sChanged.GetValue(this, _ => new Subject<T>()); } }

		public ReactiveProperty() : this(default(T)) {}
		public ReactiveProperty(T initialValue) { mValue = initialValue; }

		/// Setting a different value notifies the observers; setting the same one does nothing.
		public T Value {
			get { return mValue; }
			set {
				if (EqualityComparer<T>.Default.Equals(mValue, value)) return;
				mValue = value;
				if (!mDisposed) changed.OnNext(value);
			}
		}

		public IDisposable Subscribe(IObserver<T> observer) {
			if (mDisposed) {
				observer.OnCompleted();
				return Disposable.Empty;
			}
			var subscription = changed.Subscribe(observer);
			observer.OnNext(mValue);
			return subscription;
		}

		/// Completes the observers.
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		protected virtual void Dispose(bool disposing) {
			if (mDisposed) return;
			mDisposed = true;
			changed.OnCompleted();
		}

		public override string ToString() { return mValue == null ? "(null)" : mValue.ToString(); }
	}

	[Serializable]
	public class IntReactiveProperty : ReactiveProperty<int> {
		public IntReactiveProperty() {}
		public IntReactiveProperty(int initialValue) : base(initialValue) {}
	}

	[Serializable]
	public class BoolReactiveProperty : ReactiveProperty<bool> {
		public BoolReactiveProperty() {}
		public BoolReactiveProperty(bool initialValue) : base(initialValue) {}
	}

	[Serializable]
	public class FloatReactiveProperty : ReactiveProperty<float> {
		public FloatReactiveProperty() {}
		public FloatReactiveProperty(float initialValue) : base(initialValue) {}
	}

	/// Follows a source: Value is its latest value; observers get that value on subscribing (once there
	/// is one) and every change after.
	public class ReadOnlyReactiveProperty<T> : IObservable<T>, IDisposable {
		T mValue;
		bool mHasValue;
		Subject<T> mChanged = new Subject<T>();
		IDisposable mSource;

		public ReadOnlyReactiveProperty(IObservable<T> source) {
			mSource = source.Subscribe(x => {
				if (mHasValue && EqualityComparer<T>.Default.Equals(mValue, x)) return;
				mValue = x;
				mHasValue = true;
				mChanged.OnNext(x);
			}, mChanged.OnError, mChanged.OnCompleted);
		}

		public T Value { get { return mValue; } }

		public IDisposable Subscribe(IObserver<T> observer) {
			if (mHasValue) observer.OnNext(mValue);
			return mChanged.Subscribe(observer);
		}

		public void Dispose() {
			mSource.Dispose();
			mChanged.OnCompleted();
		}

		public override string ToString() { return mValue == null ? "(null)" : mValue.ToString(); }
	}

	public static class ReactivePropertyExtensions {
		public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source) {
			return new ReadOnlyReactiveProperty<T>(source);
		}
	}
}
