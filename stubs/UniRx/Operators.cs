// Stand-in for UniRx's operators (UniRx not in the project): the ones the scripts chain, with Rx's meaning
// (values, one error or completion, disposal detaching from the source). Time is stand-in time.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx {

	public static partial class Observable {
		public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) {
			return Create<TR>(o => source.Subscribe(x => {
				TR r;
				try { r = selector(x); } catch (Exception e) { o.OnError(e); return; }
				o.OnNext(r);
			}, o.OnError, o.OnCompleted));
		}

		public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) {
			return Create<T>(o => source.Subscribe(x => {
				bool pass;
				try { pass = predicate(x); } catch (Exception e) { o.OnError(e); return; }
				if (pass) o.OnNext(x);
			}, o.OnError, o.OnCompleted));
		}

		/// Every value starts an inner stream; values of all inner streams are passed on as they come, and
		/// the result completes once the source and every inner stream have completed.
		public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector) {
			return Create<TR>(o => {
				var group = new CompositeDisposable();
				var active = 1;
				Action completeOne = () => { if (--active == 0) o.OnCompleted(); };
				var outer = new SingleAssignmentDisposable();
				group.Add(outer);
				outer.Disposable = source.Subscribe(x => {
					IObservable<TR> inner;
					try { inner = selector(x); } catch (Exception e) { o.OnError(e); return; }
					active++;
					var d = new SingleAssignmentDisposable();
					group.Add(d);
					d.Disposable = inner.Subscribe(o.OnNext, o.OnError, () => {
						group.Remove(d);
						completeOne();
					});
				}, o.OnError, completeOne);
				return group;
			});
		}

		/// Every value runs the coroutine the selector makes, as ToObservable does.
		public static IObservable<Unit> SelectMany<T>(this IObservable<T> source, Func<T, IEnumerator> selector) {
			return source.SelectMany(x => selector(x).ToObservable());
		}

		/// The first value, then done; an error if the source completes without one.
		public static IObservable<T> First<T>(this IObservable<T> source) {
			return Create<T>(o => source.Subscribe(x => {
				o.OnNext(x);
				o.OnCompleted();
			}, o.OnError, () => o.OnError(new InvalidOperationException("sequence is empty"))));
		}

		public static IObservable<T> First<T>(this IObservable<T> source, Func<T, bool> predicate) {
			return source.Where(predicate).First();
		}

		public static IObservable<T> Take<T>(this IObservable<T> source, int count) {
			if (count <= 0) return Empty<T>();
			return Create<T>(o => {
				var left = count;
				return source.Subscribe(x => {
					o.OnNext(x);
					if (--left == 0) o.OnCompleted();
				}, o.OnError, o.OnCompleted);
			});
		}

		public static IObservable<T> Skip<T>(this IObservable<T> source, int count) {
			return Create<T>(o => {
				var left = count;
				return source.Subscribe(x => {
					if (left > 0) left--; else o.OnNext(x);
				}, o.OnError, o.OnCompleted);
			});
		}

		/// Values while the predicate holds; completes at the first that fails it.
		public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate) {
			return Create<T>(o => source.Subscribe(x => {
				bool pass;
				try { pass = predicate(x); } catch (Exception e) { o.OnError(e); return; }
				if (pass) o.OnNext(x); else o.OnCompleted();
			}, o.OnError, o.OnCompleted));
		}

		public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) {
			return Create<T>(o => source.Subscribe(x => {
				try { onNext(x); } catch (Exception e) { o.OnError(e); return; }
				o.OnNext(x);
			}, o.OnError, o.OnCompleted));
		}

		public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, Action onCompleted) {
			return Create<T>(o => source.Subscribe(o.OnNext, o.OnError, () => {
				try { onCompleted(); } catch (Exception e) { o.OnError(e); return; }
				o.OnCompleted();
			}));
		}

		public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source) {
			return source.Select(_ => Unit.Default);
		}

		/// Each value and the completion come dueTime later; an error comes at once.
		public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) {
			var seconds = (float)dueTime.TotalSeconds;
			return Create<T>(o => {
				var group = new CompositeDisposable();
				group.Add(source.Subscribe(
					x => group.Add(MainThreadDispatcher.Schedule(seconds, () => o.OnNext(x))),
					o.OnError,
					() => group.Add(MainThreadDispatcher.Schedule(seconds, o.OnCompleted))));
				return group;
			});
		}

		/// Ends with a TimeoutException when dueTime passes without a value (counted from the subscription
		/// and from each value).
		public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime) {
			var seconds = (float)dueTime.TotalSeconds;
			return Create<T>(o => {
				var timer = new SerialDisposable();
				Action arm = () => timer.Disposable = MainThreadDispatcher.Schedule(seconds, () => o.OnError(new TimeoutException()));
				arm();
				var group = new CompositeDisposable();
				group.Add(timer);
				group.Add(source.Subscribe(x => { arm(); o.OnNext(x); }, e => { timer.Dispose(); o.OnError(e); }, () => { timer.Dispose(); o.OnCompleted(); }));
				return group;
			});
		}

		/// Subscribes again after an error, up to retryCount subscriptions in all; the last error is passed on.
		public static IObservable<T> Retry<T>(this IObservable<T> source, int retryCount) {
			return Create<T>(o => {
				var serial = new SerialDisposable();
				var count = 0;
				Action subscribe = null;
				subscribe = () => {
					var d = new SingleAssignmentDisposable();
					serial.Disposable = d;
					d.Disposable = source.Subscribe(o.OnNext, e => {
						if (++count < retryCount) subscribe(); else o.OnError(e);
					}, o.OnCompleted);
				};
				subscribe();
				return serial;
			});
		}

		/// On an error of type TException: onError is told, and after delay the source is subscribed again,
		/// without end. Other errors are passed on.
		public static IObservable<T> OnErrorRetry<T, TException>(this IObservable<T> source, Action<TException> onError, TimeSpan delay) where TException : Exception {
			var seconds = (float)delay.TotalSeconds;
			return Create<T>(o => {
				var serial = new SerialDisposable();
				Action subscribe = null;
				subscribe = () => {
					var d = new SingleAssignmentDisposable();
					serial.Disposable = d;
					d.Disposable = source.Subscribe(o.OnNext, e => {
						var ex = e as TException;
						if (ex == null) { o.OnError(e); return; }
						try { onError(ex); } catch (Exception e2) { o.OnError(e2); return; }
						serial.Disposable = MainThreadDispatcher.Schedule(seconds, subscribe);
					}, o.OnCompleted);
				};
				subscribe();
				return serial;
			});
		}

		/// The values of the latest inner stream only: each new one replaces the one before; done when the
		/// source is done and so is the latest inner stream.
		public static IObservable<T> Switch<T>(this IObservable<IObservable<T>> sources) {
			return Create<T>(o => {
				var inner = new SerialDisposable();
				bool outerDone = false, innerDone = true;
				var outer = sources.Subscribe(x => {
					innerDone = false;
					inner.Disposable = x.Subscribe(o.OnNext, o.OnError, () => { innerDone = true; if (outerDone) o.OnCompleted(); });
				}, o.OnError, () => { outerDone = true; if (innerDone) o.OnCompleted(); });
				var group = new CompositeDisposable();
				group.Add(outer);
				group.Add(inner);
				return group;
			});
		}

		/// On an error of type TException the stream goes on with the one errorHandler makes.
		public static IObservable<T> Catch<T, TException>(this IObservable<T> source, Func<TException, IObservable<T>> errorHandler) where TException : Exception {
			return Create<T>(o => {
				var serial = new SerialDisposable();
				var d = new SingleAssignmentDisposable();
				serial.Disposable = d;
				d.Disposable = source.Subscribe(o.OnNext, e => {
					var ex = e as TException;
					if (ex == null) { o.OnError(e); return; }
					IObservable<T> next;
					try { next = errorHandler(ex); } catch (Exception e2) { o.OnError(e2); return; }
					var d2 = new SingleAssignmentDisposable();
					serial.Disposable = d2;
					d2.Disposable = next.Subscribe(o);
				}, o.OnCompleted);
				return serial;
			});
		}

		/// The selector of the latest values of both, once both have one, at every value of either;
		/// completes when both have.
		public static IObservable<TR> CombineLatest<TL, TRight, TR>(this IObservable<TL> left, IObservable<TRight> right, Func<TL, TRight, TR> selector) {
			return Create<TR>(o => {
				var l = default(TL);
				var r = default(TRight);
				bool hasL = false, hasR = false;
				var open = 2;
				Action publish = () => {
					if (!hasL || !hasR) return;
					TR v;
					try { v = selector(l, r); } catch (Exception e) { o.OnError(e); return; }
					o.OnNext(v);
				};
				Action complete = () => { if (--open == 0) o.OnCompleted(); };
				var group = new CompositeDisposable();
				group.Add(left.Subscribe(x => { l = x; hasL = true; publish(); }, o.OnError, complete));
				group.Add(right.Subscribe(x => { r = x; hasR = true; publish(); }, o.OnError, complete));
				return group;
			});
		}

		/// The selected value now, then at each update where it differs; done once the source (an engine
		/// object) is destroyed.
		public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector) where TSource : class {
			return Create<TProperty>(o => {
				var unityObject = source as UnityEngine.Object;
				var comparer = EqualityComparer<TProperty>.Default;
				var last = propertySelector(source);
				o.OnNext(last);
				return EveryUpdate().Subscribe(_ => {
					if ((object)unityObject != null && unityObject == null) {
						o.OnCompleted();
						return;
					}
					var value = propertySelector(source);
					if (comparer.Equals(last, value)) return;
					last = value;
					o.OnNext(value);
				});
			});
		}
	}
}
