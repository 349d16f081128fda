/*
 * Checks that ProgressController runs its registered entries one after another and scales the bar
 * by each entry's weight. An entry can be a plain coroutine that counts only when it ends, a
 * coroutine given a Handle to report a rate, or an action that finishes only when its Handle's
 * Complete is called. Listeners record the start, each value and the completion.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ProgressControllerTests
{
	/// <summary>
	/// This takes two frames and reports no rate, so its weight counts only once it ends.
	/// </summary>
	static IEnumerator Frames2()
	{
		yield return null;
		yield return null;
	}

	/// <summary>
	/// This reports half at once, then runs two more frames.
	/// </summary>
	static IEnumerator Half(ProgressController.Handle handle)
	{
		handle.rate = 0.5f;
		yield return null;
		yield return null;
	}

	[Fact]
	public void EntriesRunInTurnAndWeighTheBar()
	{
		Frames.Reset();
		var progress = new GameObject("m").AddComponent<ProgressController>();
		var values = new List<float>();
		int started = 0, done = 0;
		progress.onStart.AddListener(() => started++);
		progress.onValueChanged.AddListener(values.Add);
		progress.onComplete.AddListener(() => done++);
		// One frame passes before the controller is set up.
		Frames.Step();

		ProgressController.Handle last = null;
		progress.Initialize(1);
		// The weights 1, 3 and 4 total 8. The first entry gives 1/8 = 0.125, half of the second
		// gives (1 + 1.5)/8 = 0.3125, and the end of the second gives 4/8 = 0.5.
		progress.EntryProcess(1f, Frames2());
		progress.EntryProcess(3f, Half);
		progress.EntryProcess(4f, handle => last = handle);
		progress.StartProcess();
		Frames.Step(10);

		// 1 of 8 after the first, then half of the next 3, then 4 of 8; the action's part waits.
		Assert.Contains(0.125f, values);
		Assert.Contains(0.3125f, values);
		Assert.Equal(0.5f, values[values.Count - 1]);
		Assert.False(progress.completed);
		Assert.Equal(1, started);

		// Completing the action's handle adds its 4 of 8, so the bar reaches 1 and onComplete
		// fires once.
		last.Complete();
		Assert.True(Frames.RunUntil(() => progress.completed, 10));
		Assert.Equal(1f, values[values.Count - 1]);
		Assert.Equal(1, done);
	}
}
