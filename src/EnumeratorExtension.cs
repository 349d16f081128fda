using System;
using System.Collections;
using UnityEngine;
using UniRx;

public static class EnumeratorExtension
{
	/// <summary>
	/// Runs the coroutine on UniRx's dispatcher rather than on the caller, so it goes on when the
	/// caller is destroyed. An error is thrown on.
	/// </summary>
	public static Coroutine StartAsCoroutine(this IEnumerator coroutine)
	{
		return coroutine.ToObservable().StartAsCoroutine();
	}

	public static Coroutine StartAsCoroutine(this IEnumerator coroutine, Action<Unit> onResult, Action<Exception> onError)
	{
		return coroutine.ToObservable().StartAsCoroutine(onResult, onError);
	}
}
