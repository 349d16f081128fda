// Stand-in for UniRx's ScheduledNotifier (UniRx not in the project): a progress report that observers hear.
using System;

namespace UniRx {

	public class ScheduledNotifier<T> : IObservable<T>, IProgress<T> {
		Subject<T> mReports = new Subject<T>();

		public void Report(T value) { mReports.OnNext(value); }
		public IDisposable Subscribe(IObserver<T> observer) { return mReports.Subscribe(observer); }
	}
}
