// Stand-in for UniRx's ObservableWWW and WWWErrorException (UniRx not in the project): downloads through
// the engine stand-in's WWW as streams of one value.
using System;
using System.Collections;
using UnityEngine;

namespace UniRx {

	public static class ObservableWWW {
		/// The finished WWW; a WWWErrorException when it has an error.
		public static IObservable<WWW> GetWWW(string url, IProgress<float> progress = null) {
			return Observable.FromCoroutine<WWW>(observer => Fetch(() => new WWW(url), www => www, observer, progress));
		}

		/// The bundle from the stand-in's cache or the download; a WWWErrorException when it has an error.
		public static IObservable<AssetBundle> LoadFromCacheOrDownload(string url, Hash128 hash128, IProgress<float> progress = null) {
			return Observable.FromCoroutine<AssetBundle>(observer => Fetch(() => WWW.LoadFromCacheOrDownload(url, hash128), www => www.assetBundle, observer, progress));
		}

		/// Starts the request on subscription, reports its progress each frame, then hands on the result.
		static IEnumerator Fetch<T>(Func<WWW> request, Func<WWW, T> result, IObserver<T> observer, IProgress<float> progress) {
			var www = request();
			while (!www.isDone) {
				if (progress != null) progress.Report(www.progress);
				yield return null;
			}
			if (progress != null) progress.Report(www.progress);
			if (!string.IsNullOrEmpty(www.error)) {
				observer.OnError(new WWWErrorException(www));
				yield break;
			}
			observer.OnNext(result(www));
			observer.OnCompleted();
		}
	}

	public class WWWErrorException : Exception {
		public WWW WWW { get; private set; }
		public string RawErrorMessage { get; private set; }

		public WWWErrorException(WWW www) : base(www.error) {
			WWW = www;
			RawErrorMessage = www.error;
		}
	}
}
