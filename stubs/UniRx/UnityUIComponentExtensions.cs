// Stand-in for UniRx's UnityUIComponentExtensions (UniRx not in the project): a UI control's onValueChanged
// event as a stream, for as long as the subscription lasts.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UniRx {

	public static class UnityUIComponentExtensions {
		/// isOn now, then at every change.
		public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle) {
			return Observable.Create<bool>(o => {
				o.OnNext(toggle.isOn);
				return toggle.onValueChanged.AsObservable().Subscribe(o);
			});
		}

		/// text now, then at every change.
		public static IObservable<string> OnValueChangedAsObservable(this InputField inputField) {
			return Observable.Create<string>(o => {
				o.OnNext(inputField.text);
				return inputField.onValueChanged.AsObservable().Subscribe(o);
			});
		}

		/// The scroll position at every change.
		public static IObservable<Vector2> OnValueChangedAsObservable(this ScrollRect scrollRect) {
			return scrollRect.onValueChanged.AsObservable();
		}

		/// Each invocation of the event, while subscribed.
		static IObservable<T> AsObservable<T>(this UnityEvent<T> unityEvent) {
			return Observable.Create<T>(o => {
				UnityAction<T> listener = o.OnNext;
				unityEvent.AddListener(listener);
				return Disposable.Create(() => unityEvent.RemoveListener(listener));
			});
		}
	}
}
