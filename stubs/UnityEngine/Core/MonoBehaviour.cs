// Stand-in for Unity's UnityEngine.MonoBehaviour and its script life cycle (engine not in the project).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	/// A script component: life cycle messages found by reflection (public or not), coroutines, Invoke.
	public class MonoBehaviour : Behaviour {
		internal bool mStarted;

		public bool useGUILayout { get; set; } = true;

		internal override void AwakeCalled() { LifeCycle.Call(this, "Awake"); }
		internal override void OnEnableCalled() { LifeCycle.Call(this, "OnEnable"); }
		internal override void OnDisableCalled() { LifeCycle.Call(this, "OnDisable"); }
		internal override void DestroyComponent() {
			if (mAwoken) LifeCycle.Call(this, "OnDestroy");
			base.DestroyComponent();
		}
		/// Runs Start (as a coroutine when it returns IEnumerator).
		internal void RunStart() {
			mStarted = true;
			if (LifeCycle.Call(this, "Start") is IEnumerator e) StartCoroutine(e);
		}
		/// Calls a method by name (SendMessage); false when the script has none.
		internal bool CallByName(string methodName, object arg) {
			var m = LifeCycle.Find(GetType(), methodName, true);
			if (m == null) return false;
			LifeCycle.Invoke(this, m, m.GetParameters().Length == 0 ? null : new[] { arg });
			return true;
		}

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) {
			if (routine == null) throw new NullReferenceException("routine is null");
			if (mGameObject == null || !mGameObject.activeInHierarchy || mDestroyed) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine);
			Frames.sCoroutines.Add(co);
			co.Advance();
			return co;
		}
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value) {
			var m = LifeCycle.Find(GetType(), methodName, value != null);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var e = LifeCycle.Invoke(this, m, m.GetParameters().Length == 0 ? null : new[] { value }) as IEnumerator;
			if (e == null) return null;
			var co = StartCoroutine(e);
			if (co != null) co.mMethodName = methodName;
			return co;
		}
		public void StopCoroutine(IEnumerator routine) { foreach (var co in Frames.sCoroutines) if (co.mOwner == this && co.mRoutine == routine) co.Stop(); }
		public void StopCoroutine(Coroutine routine) { if (routine != null && routine.mOwner == this) routine.Stop(); }
		public void StopCoroutine(string methodName) { foreach (var co in Frames.sCoroutines) if (co.mOwner == this && co.mMethodName == methodName) co.Stop(); }
		public void StopAllCoroutines() { foreach (var co in Frames.sCoroutines) if (co.mOwner == this) co.Stop(); }

		public void Invoke(string methodName, float time) { StartInvoke(methodName, time, -1); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { StartInvoke(methodName, time, repeatRate); }
		public void CancelInvoke() { foreach (var co in Frames.sCoroutines) if (co.mOwner == this && co.mInvoke != null) co.Stop(); }
		public void CancelInvoke(string methodName) { foreach (var co in Frames.sCoroutines) if (co.mOwner == this && co.mInvoke == methodName) co.Stop(); }
		public bool IsInvoking() { return Frames.sCoroutines.Any(co => co.mOwner == this && co.mInvoke != null && !co.mDone); }
		public bool IsInvoking(string methodName) { return Frames.sCoroutines.Any(co => co.mOwner == this && co.mInvoke == methodName && !co.mDone); }
		void StartInvoke(string methodName, float time, float rate) {
			if (mGameObject == null || !mGameObject.activeInHierarchy) return;
			var co = new Coroutine(this, InvokeRoutine(methodName, time, rate));
			co.mInvoke = methodName;
			Frames.sCoroutines.Add(co);
			co.Advance();
		}
		IEnumerator InvokeRoutine(string methodName, float time, float rate) {
			if (time > 0) yield return new WaitForSeconds(time); else yield return null;
			do {
				if (enabled || rate < 0) CallByName(methodName, null);
				if (rate >= 0) yield return new WaitForSeconds(rate);
			} while (rate >= 0);
		}
	}

	/// Finds and calls the life cycle methods of scripts, as Unity does by name.
	internal static class LifeCycle {
		static readonly Dictionary<(Type, string, bool), MethodInfo> sCache = new Dictionary<(Type, string, bool), MethodInfo>();

		/// The instance method of that name, with no parameter or (withArg) one, on the type or a base type
		/// below the engine's own classes.
		internal static MethodInfo Find(Type type, string name, bool withArg = false) {
			if (sCache.TryGetValue((type, name, withArg), out var m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType) {
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length <= (withArg ? 1 : 0))
					.OrderBy(x => -x.GetParameters().Length).FirstOrDefault();
				if (m != null) break;
			}
			sCache[(type, name, withArg)] = m;
			return m;
		}
		/// Calls a message method (Awake, Update...) if the script has one; with an argument, a method taking one is preferred.
		internal static object Call(object target, string name) { return Call(target, name, false, null); }
		internal static object Call(object target, string name, object arg) { return Call(target, name, true, arg); }
		static object Call(object target, string name, bool withArg, object arg) {
			var m = Find(target.GetType(), name, withArg);
			if (m == null) return null;
			return Invoke(target, m, m.GetParameters().Length == 0 ? null : new[] { arg });
		}
		/// Calls the method; an exception is logged, as the engine does, and the frame goes on.
		internal static object Invoke(object target, MethodInfo m, object[] args) {
			try {
				return m.Invoke(target, args);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}
	}

	/// Base of the things a coroutine can yield.
	public class YieldInstruction { }

	/// Resumes the coroutine after the given stand-in time (scaled).
	public sealed class WaitForSeconds : YieldInstruction {
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	/// Resumes the coroutine after the frame's LateUpdate.
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	/// A yield that waits while keepWaiting is true (checked once a frame).
	public abstract class CustomYieldInstruction : IEnumerator {
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}
	public sealed class WaitUntil : CustomYieldInstruction {
		readonly Func<bool> mPredicate;
		public WaitUntil(Func<bool> predicate) { mPredicate = predicate; }
		public override bool keepWaiting { get { return !mPredicate(); } }
	}
	public sealed class WaitWhile : CustomYieldInstruction {
		readonly Func<bool> mPredicate;
		public WaitWhile(Func<bool> predicate) { mPredicate = predicate; }
		public override bool keepWaiting { get { return mPredicate(); } }
	}
	/// Waits unscaled stand-in time.
	public class WaitForSecondsRealtime : CustomYieldInstruction {
		float mUntil = -1;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting {
			get {
				if (mUntil < 0) mUntil = Time.realtimeSinceStartup + waitTime;
				if (Time.realtimeSinceStartup < mUntil) return true;
				mUntil = -1;
				return false;
			}
		}
	}

	/// An operation that finishes later; yielding it waits until isDone.
	public class AsyncOperation : YieldInstruction {
		bool mDone;
		float mProgress;
		Action<AsyncOperation> mCompleted;

		public virtual bool isDone { get { return mDone; } }
		public virtual float progress { get { return mDone ? 1f : mProgress; } internal set { mProgress = value; } }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
		/// Runs when the operation completes (at once if it already has).
		public event Action<AsyncOperation> completed {
			add { if (mDone) value?.Invoke(this); else mCompleted += value; }
			remove { mCompleted -= value; }
		}
		/// Marks the operation done and runs the completed listeners.
		internal void Complete() {
			if (mDone) return;
			mDone = true;
			mProgress = 1;
			var c = mCompleted;
			mCompleted = null;
			c?.Invoke(this);
		}
	}

	/// A running coroutine: a stack of enumerators (a yielded IEnumerator runs inline) and what it waits for.
	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour mOwner;
		internal IEnumerator mRoutine;
		internal string mMethodName, mInvoke;
		internal bool mDone;
		readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		object mWait;
		int mWaitFrame;
		float mWaitUntil;
		bool mRunning;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
			mOwner = owner;
			mRoutine = routine;
			mStack.Push(routine);
		}

		/// Has the coroutine run to its end (or been stopped)?
		internal bool finished { get { return mDone; } }

		internal void Stop() { mDone = true; mStack.Clear(); mWait = null; }

		/// Can it go on now? endOfFrame: the WaitForEndOfFrame phase, else the phase after Update.
		internal bool Ready(bool endOfFrame) {
			if (mDone || mRunning) return false;
			if (mWait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || Time.frameCount <= mWaitFrame) return false;
			if (mWait is WaitForSeconds) return Time.time >= mWaitUntil;
			if (mWait is AsyncOperation op) return op.isDone;
			if (mWait is Coroutine co) return co.mDone;
			return true;
		}

		/// Runs the coroutine until it yields something to wait for, or ends.
		internal void Advance() {
			mRunning = true;
			try {
				while (!mDone && mStack.Count > 0) {
					var top = mStack.Peek();
					bool more;
					try {
						more = top.MoveNext();
					} catch (Exception e) {
						Debug.LogException(e);
						Stop();
						break;
					}
					if (mDone) break;
					if (!more) { mStack.Pop(); continue; }
					object y = top.Current;
					if (y is IEnumerator nested) { mStack.Push(nested); continue; }
					if (y is Coroutine child && child.mDone) continue;
					mWait = y;
					mWaitFrame = Time.frameCount;
					if (y is WaitForSeconds w) mWaitUntil = Time.time + w.m_Seconds;
					return;
				}
			} finally {
				mRunning = false;
			}
			Finish();
		}

		void Finish() {
			if (mFinished) return;
			mDone = true;
			mFinished = true;
			mWait = null;
			// A coroutine waiting for this one goes on at once, as in the engine.
			foreach (var co in Frames.sCoroutines.ToArray()) if (co.mWait == (object)this && !co.mDone && !co.mRunning) co.Advance();
		}
		bool mFinished;
	}
}
