using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

/// <summary>
/// Runs the streams it is given one after another, each subscribed when the one before has ended,
/// so queued file writes never overlap.
/// </summary>
public class SequenceStreamPlayer
{
	Queue<IObservable<Unit>> mQueue = new Queue<IObservable<Unit>>();
	bool mPlaying;

	/// <summary>
	/// True until the queue has drained.
	/// </summary>
	public bool isBusy
	{
		get { return mPlaying || 0 < mQueue.Count; }
	}

	public void Entry(IObservable<Unit> stream)
	{
		mQueue.Enqueue(stream);
		if (!mPlaying)
		{
			PlayNext();
		}
	}

	void PlayNext()
	{
		if (mQueue.Count == 0)
		{
			mPlaying = false;
			return;
		}
		mPlaying = true;
		// An error ends only that stream; the next one still runs.
		mQueue.Dequeue().Subscribe(_ => { }, exception =>
		{
			Debug.LogError(exception.ToString());
			PlayNext();
		}, PlayNext);
	}
}
