// Stand-in for UniRx's Observable factories (UniRx not in the project): the sources the scripts start their
// streams from, run on the engine stand-in's frames through MainThreadDispatcher.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace UniRx {

	public static partial class Observable {
		internal static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) {
			return new AnonymousObservable<T>(subscribe);
		}

		internal static IObservable<T> Empty<T>() {
			return Create<T>(o => { o.OnCompleted(); return Disposable.Empty; });
		}

		public static IObservable<T> Return<T>(T value) {
			return Create<T>(o => { o.OnNext(value); o.OnCompleted(); return Disposable.Empty; });
		}

		public static IObservable<Unit> ReturnUnit() { return Return(Unit.Default); }

		/// The factory runs anew at each subscription.
		public static IObservable<T> Defer<T>(Func<IObservable<T>> observableFactory) {
			return Create<T>(o => {
				IObservable<T> source;
				try {
					source = observableFactory();
				} catch (Exception e) {
					o.OnError(e);
					return Disposable.Empty;
				}
				return source.Subscribe(o);
			});
		}

		// Frames: each counts from 0, one value a frame, never completing.
		public static IObservable<long> EveryUpdate() { return EveryFrame(d => d.update); }
		public static IObservable<long> EveryLateUpdate() { return EveryFrame(d => d.lateUpdate); }
		public static IObservable<long> EveryFixedUpdate() { return EveryFrame(d => d.fixedUpdate); }

		static IObservable<long> EveryFrame(Func<MainThreadDispatcher, Subject<Unit>> frames) {
			return Create<long>(o => {
				var count = 0L;
				return frames(MainThreadDispatcher.Instance).Subscribe(_ => o.OnNext(count++));
			});
		}

		/// One Unit in the frame after the one it was subscribed in, then done.
		public static IObservable<Unit> NextFrame() {
			return Create<Unit>(o => {
				var frame = Time.frameCount;
				var handle = new SingleAssignmentDisposable();
				handle.Disposable = MainThreadDispatcher.Instance.update.Subscribe(_ => {
					if (Time.frameCount == frame) return;
					handle.Dispose();
					o.OnNext(Unit.Default);
					o.OnCompleted();
				});
				return handle;
			});
		}

		/// 0 once dueTime of stand-in time has passed, then done.
		public static IObservable<long> Timer(TimeSpan dueTime) {
			return Create<long>(o => MainThreadDispatcher.Schedule((float)dueTime.TotalSeconds, () => {
				o.OnNext(0);
				o.OnCompleted();
			}));
		}

		/// 0, 1, 2... one each period of stand-in time (at most one a frame), never completing.
		public static IObservable<long> Interval(TimeSpan period) {
			return Create<long>(o => {
				var count = 0L;
				var serial = new SerialDisposable();
				Action tick = null;
				tick = () => {
					serial.Disposable = MainThreadDispatcher.Schedule((float)period.TotalSeconds, tick);
					o.OnNext(count++);
				};
				serial.Disposable = MainThreadDispatcher.Schedule((float)period.TotalSeconds, tick);
				return serial;
			});
		}

		/// Runs the coroutine on the dispatcher at each subscription; the coroutine reports through the
		/// observer it is given. An exception it throws ends the stream with OnError.
		public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, IEnumerator> coroutine) {
			return Create<T>(o => {
				var cancel = new AnonymousDisposable(null);
				MainThreadDispatcher.Run(Guard(coroutine(o), cancel, o.OnError, null));
				return cancel;
			});
		}

		/// Runs the routine as a coroutine on the dispatcher at each subscription: one Unit when it ends
		/// (or one at every yield when publishEveryYield), then done; an exception ends it with OnError.
		public static IObservable<Unit> ToObservable(this IEnumerator coroutine, bool publishEveryYield = false) {
			return Create<Unit>(o => {
				var cancel = new AnonymousDisposable(null);
				Action onYield = null;
				if (publishEveryYield) onYield = () => o.OnNext(Unit.Default);
				MainThreadDispatcher.Run(Guard(coroutine, cancel, o.OnError, onYield, () => {
					if (!publishEveryYield) o.OnNext(Unit.Default);
					o.OnCompleted();
				}));
				return cancel;
			});
		}

		/// Steps the routine and the routines it yields itself, so an exception anywhere in them reaches
		/// onError; other yield values go to the engine's coroutine runner. Stops once cancel is disposed.
		static IEnumerator Guard(IEnumerator routine, AnonymousDisposable cancel, Action<Exception> onError, Action onYield, Action onEnd = null) {
			var stack = new Stack<IEnumerator>();
			stack.Push(routine);
			while (stack.Count > 0) {
				if (cancel.isDisposed) yield break;
				bool moved;
				try {
					moved = stack.Peek().MoveNext();
				} catch (Exception e) {
					onError(e);
					yield break;
				}
				if (!moved) {
					stack.Pop();
					continue;
				}
				var current = stack.Peek().Current;
				if (current is IEnumerator nested) {
					stack.Push(nested);
					continue;
				}
				if (onYield != null) onYield();
				yield return current;
			}
			if (!cancel.isDisposed && onEnd != null) onEnd();
		}

		/// Starts the stream now, as a coroutine on the dispatcher, and ends when it ends: onResult gets the
		/// last value; an error goes to onError, or is thrown from the coroutine when there is none.
		public static Coroutine StartAsCoroutine<T>(this IObservable<T> source, Action<T> onResult = null, Action<Exception> onError = null) {
			return MainThreadDispatcher.Run(Await(source, onResult, onError));
		}

		static IEnumerator Await<T>(IObservable<T> source, Action<T> onResult, Action<Exception> onError) {
			var done = false;
			var hasValue = false;
			var last = default(T);
			Exception error = null;
			using (source.Subscribe(x => { hasValue = true; last = x; }, e => { error = e; done = true; }, () => done = true)) {
				while (!done) yield return null;
			}
			if (error != null) {
				if (onError == null) ExceptionDispatchInfo.Capture(error).Throw();
				onError(error);
			} else if (hasValue && onResult != null) {
				onResult(last);
			}
		}

		/// The last value of each source, in order, once all of them have completed.
		public static IObservable<T[]> WhenAll<T>(params IObservable<T>[] sources) {
			return Create<T[]>(o => {
				var values = new T[sources.Length];
				var left = sources.Length;
				var group = new CompositeDisposable();
				if (left == 0) {
					o.OnNext(values);
					o.OnCompleted();
				}
				for (var i = 0; i < sources.Length; i++) {
					var index = i;
					group.Add(sources[i].Subscribe(x => values[index] = x, o.OnError, () => {
						if (--left > 0) return;
						o.OnNext(values);
						o.OnCompleted();
					}));
				}
				return group;
			});
		}

		public static IObservable<Unit> WhenAll(params IObservable<Unit>[] sources) {
			return WhenAll<Unit>(sources).Select(_ => Unit.Default);
		}

		public static IObservable<T[]> WhenAll<T>(this IEnumerable<IObservable<T>> sources) {
			return WhenAll(new List<IObservable<T>>(sources).ToArray());
		}

		public static IObservable<Unit> WhenAll(this IEnumerable<IObservable<Unit>> sources) {
			return WhenAll(new List<IObservable<Unit>>(sources).ToArray());
		}
	}
}
