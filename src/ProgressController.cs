using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Progress of a loading step, from 0 to 1, for the progress bar. Either the caller drives it
/// (Start, rate, Complete), or it runs the processes given to EntryProcess one after another and
/// weighs their progress. processMax steps make up the whole bar.
/// </summary>
public class ProgressController : MonoBehaviour
{
	[Serializable]
	public class ValueChangedEvent : UnityEvent<float> { }

	/// <summary>
	/// Progress of one process: a coroutine's ends when it finishes, an action's when it calls
	/// Complete.
	/// </summary>
	public class Handle
	{
		public float rate { get; set; }
		public bool completed { get; private set; }

		public void Complete()
		{
			rate = 1f;
			completed = true;
		}
	}

	class Entry
	{
		public float weight;
		public Handle handle = new Handle();
		public Func<Handle, IEnumerator> process;
	}

	public UnityEvent onStart = new UnityEvent();
	public ValueChangedEvent onValueChanged = new ValueChangedEvent();
	public UnityEvent onComplete = new UnityEvent();

	public int processMax = 1;
	int mProcessCount;
	/// <summary>
	/// Set until Initialize, so the engine's own call of Start when the component starts fires
	/// nothing.
	/// </summary>
	bool mStarted = true;
	float mRate;
	List<Entry> mEntryList = new List<Entry>();

	/// <summary>
	/// True once every process entered has finished.
	/// </summary>
	public bool completed { get; private set; }

	public void Initialize(int processMax)
	{
		this.processMax = processMax;
		mProcessCount = 0;
		mStarted = false;
		mRate = 0f;
		mEntryList.Clear();
		completed = false;
	}

	/// <summary>
	/// Fires onStart once a run.
	/// </summary>
	public void Start()
	{
		if (mStarted)
		{
			return;
		}
		mStarted = true;
		onStart.Invoke();
	}

	/// <summary>
	/// Progress of the current step; the bar shows it after the steps already done.
	/// </summary>
	public float rate
	{
		get { return mRate; }
		set
		{
			mRate = Mathf.Clamp01(value);
			onValueChanged.Invoke(Mathf.Clamp01((mProcessCount + mRate) / Mathf.Max(1, processMax)));
		}
	}

	/// <summary>
	/// Ends the current step; onComplete fires after the last.
	/// </summary>
	public void Complete()
	{
		rate = 1f;
		++mProcessCount;
		mRate = 0f;
		if (processMax <= mProcessCount)
		{
			onComplete.Invoke();
		}
	}

	public void EntryProcess(float weight, IEnumerator process)
	{
		mEntryList.Add(new Entry { weight = weight, process = _ => process });
	}

	public void EntryProcess(float weight, Func<Handle, IEnumerator> process)
	{
		mEntryList.Add(new Entry { weight = weight, process = process });
	}

	/// <summary>
	/// The action starts the work and calls the handle's Complete when it is done.
	/// </summary>
	public void EntryProcess(float weight, Action<Handle> process)
	{
		mEntryList.Add(new Entry { weight = weight, process = handle => WaitComplete(handle, process) });
	}

	IEnumerator WaitComplete(Handle handle, Action<Handle> process)
	{
		process(handle);
		while (!handle.completed)
		{
			yield return null;
		}
	}

	public void StartProcess()
	{
		completed = false;
		Start();
		StartCoroutine(ProcessAsync(new List<Entry>(mEntryList)));
		mEntryList.Clear();
	}

	/// <summary>
	/// One at a time, in the order entered: a later entry may use what an earlier one set up.
	/// </summary>
	IEnumerator ProcessAsync(List<Entry> entryList)
	{
		float weightSum = 0f;
		foreach (var entry in entryList)
		{
			weightSum += entry.weight;
		}
		foreach (var entry in entryList)
		{
			var process = entry.process(entry.handle);
			while (process.MoveNext())
			{
				UpdateRate(entryList, weightSum);
				yield return process.Current;
			}
			entry.handle.Complete();
			UpdateRate(entryList, weightSum);
		}
		Complete();
		completed = true;
	}

	void UpdateRate(List<Entry> entryList, float weightSum)
	{
		if (weightSum <= 0f)
		{
			return;
		}
		float sum = 0f;
		foreach (var entry in entryList)
		{
			sum += entry.weight * entry.handle.rate;
		}
		rate = sum / weightSum;
	}
}
