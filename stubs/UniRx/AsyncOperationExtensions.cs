// Stand-in for UniRx's AsyncOperation extensions (UniRx not in the project): an engine operation as a
// stream of one value, the operation itself once it is done.
using System;
using System.Collections;
using UnityEngine;

namespace UniRx {

	public static class AsyncOperationExtensions {
		public static IObservable<AsyncOperation> AsObservable(this AsyncOperation asyncOperation, IProgress<float> progress = null) {
			return asyncOperation.AsAsyncOperationObservable(progress);
		}

		public static IObservable<T> AsAsyncOperationObservable<T>(this T asyncOperation, IProgress<float> progress = null) where T : AsyncOperation {
			return Observable.FromCoroutine<T>(observer => WaitDone(asyncOperation, observer, progress));
		}

		/// Reports progress each frame until done.
		static IEnumerator WaitDone<T>(T asyncOperation, IObserver<T> observer, IProgress<float> progress) where T : AsyncOperation {
			while (!asyncOperation.isDone) {
				if (progress != null) progress.Report(asyncOperation.progress);
				yield return null;
			}
			if (progress != null) progress.Report(asyncOperation.progress);
			observer.OnNext(asyncOperation);
			observer.OnCompleted();
		}
	}
}
