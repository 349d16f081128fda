/*
 * Drives SceneCtl through jumps, overlaps, calls, dialogs and locked scenes, with each registered
 * scene name built as a TestScene that records its life-cycle steps. Setup resets the frame clock,
 * registers the factories and boots a root whose GameObject is inactive, so the SceneCtl in use is
 * the one Boot assigns. Run then advances frames until a stream completes and hands back its last
 * value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;
using Xunit;

public class SceneCtlTests
{
	/// <summary>A screen that notes its life cycle.</summary>
	public class TestScene : SceneBase
	{
		/// <summary>
		/// Filled in the order prepare, ready, start; the tests wait for Count == 3 to know a scene
		/// has fully started.
		/// </summary>
		public List<string> steps = new List<string>();
		/// <summary>
		/// The yield makes preparation take at least one frame.
		/// </summary>
		public override IEnumerator PrepareAsync() { steps.Add("prepare"); yield return null; }
		public override IEnumerator ReadyAsync() { steps.Add("ready"); yield break; }
		public override IEnumerator StartAsync() { steps.Add("start"); yield break; }
	}

	/// <summary>Sets main's statics the way main.Start does, on a root that never starts.</summary>
	class Root : main
	{
		public static SceneCtl Boot()
		{
			var go = new GameObject("m");
			// Inactive, so main's Start never runs and only the statics set below are in place.
			go.SetActive(false);
			instance = go.AddComponent<Root>();
			sceneCtl = new SceneCtl();
			return sceneCtl;
		}
	}

	static SceneCtl Setup()
	{
		Frames.Reset();
		foreach (var name in new[] { "A", "B", "C", "DialogCommon" })
		{
			// foreach gives each iteration its own name variable, so each factory builds a scene
			// under its own name.
			SceneManager.RegisterScene(name, () => new GameObject(name).AddComponent<TestScene>());
		}
		return Root.Boot();
	}

	static T Run<T>(IObservable<T> stream) where T : class
	{
		T result = null;
		bool done = false;
		// Errors are rethrown into the test, and the last emitted value is kept, so a stream that
		// completes without a value returns null.
		stream.Subscribe(x => result = x, e => { throw e; }, () => done = true);
		Assert.True(Frames.RunUntil(() => done, 100));
		return result;
	}

	[Fact]
	public void JumpReplacesTheScenesOverlapStaysOverItsParent()
	{
		var ctl = Setup();
		var a = (TestScene)Run(ctl.Jump(null, "A"));
		Assert.Equal(new[] { "prepare", "ready", "start" }, a.steps);
		Assert.Equal("A", a.gameObject.scene.name);

		var c = Run(ctl.Overlap(a, "C", "arg", null, new SceneCtl.SceneOffset(2)));
		Assert.Same(a, c.parentScene);
		Assert.Equal("arg", c.argument);
		Assert.Equal(-2f, c.transform.position.z);
		// Moved to another offset, the scene shifts by the change alone.
		c.ApplySceneOffset(new SceneCtl.SceneOffset(3));
		Assert.Equal(-3f, c.transform.position.z);
		Assert.Equal(3 * SceneCtl.SceneOffset.offsetOrderInLayerBase, c.rendererOrderInLayer);
		Assert.Equal(new SceneBase[] { a, c }, ctl.sceneList);

		var b = Run(ctl.Jump(a, "B", null, SceneCtl.Effect.None));
		// One more frame lets the destroyed scenes go; after that, Unity's overloaded == makes a
		// and c compare equal to null.
		Frames.Step();
		Assert.Equal(new SceneBase[] { b }, ctl.sceneList);
		Assert.True(a == null && c == null);
		Assert.False(SceneManager.GetSceneByName("A").isLoaded);
	}

	[Fact]
	public void CallEndsWhenTheCalledSceneReturns()
	{
		var ctl = Setup();
		var a = Run(ctl.Jump(null, "A"));
		SceneBase called = null, back = null;
		bool done = false;
		ctl.Call(a, "B").Subscribe(s => called = s, () => done = true);
		Assert.True(Frames.RunUntil(() => ctl.sceneList.Count == 2, 100));
		// Five more frames show that Call doesn't complete while B is still open.
		Frames.Step(5);
		Assert.False(done);

		object returned = null;
		var b = ctl.sceneList[1];
		b.onReturn = r => returned = r;
		// Return emits the scene that control goes back to, and passes "ok" to b.onReturn.
		back = Run(ctl.Return(b, "ok"));
		Assert.True(Frames.RunUntil(() => done, 10));
		Assert.Same(a, back);
		Assert.Same(b, called);
		Assert.Equal("ok", returned);
		Assert.Equal(new SceneBase[] { a }, ctl.sceneList);
	}

	[Fact]
	public void DialogHandsOnItsResultAboveTheOtherScenes()
	{
		var ctl = Setup();
		var a = Run(ctl.Jump(null, "A"));
		Run(ctl.Overlap(a, "C", null, null, new SceneCtl.SceneOffset(3)));
		object result = null;
		ctl.Dialog("DialogCommon", new Dictionary<string, object> { { "title", "t" } }, r => result = r).StartAsCoroutine();
		Assert.True(Frames.RunUntil(() => ctl.sceneList.Count == 3 && ((TestScene)ctl.sceneList[2]).steps.Count == 3, 100));
		var dialog = ctl.sceneList[2];
		// The dialog sits one offset above C's offset of 3.
		Assert.Equal(4 * SceneCtl.SceneOffset.offsetOrderInLayerBase, dialog.sceneOffset.offsetOrderInLayer);

		ctl.Return(dialog, "cancel").Subscribe();
		Assert.True(Frames.RunUntil(() => result != null, 10));
		Assert.Equal("cancel", result);
	}

	[Fact]
	public void AStartupSceneIsAdoptedAndALockedSceneOutlivesJumps()
	{
		Frames.Reset();
		SceneManager.RegisterScene("B", () => new GameObject("B").AddComponent<TestScene>());
		var startup = new GameObject("A").AddComponent<TestScene>();
		var ctl = Root.Boot();
		// With a startup scene already present, the jump adopts that object instead of loading
		// "Main".
		var a = Run(ctl.Jump(null, "Main"));
		Assert.Same(startup, a);
		Assert.True(a.isStartupScene);

		a.locked = true;
		var b = Run(ctl.Overlap(null, "B"));
		// Jumping from b replaces it with a new B, but the locked startup scene stays first in the
		// list.
		Run(ctl.Jump(b, "B"));
		Assert.Equal(2, ctl.sceneList.Count);
		Assert.Same(a, ctl.sceneList[0]);
		ctl.RemoveAll();
		Assert.Equal(new SceneBase[] { a }, ctl.sceneList);
	}
}
