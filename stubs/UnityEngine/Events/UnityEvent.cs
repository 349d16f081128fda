// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent) (engine not in the project).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

	/// <summary>
	/// Listeners in the order added; Invoke runs a copy, so listeners may add or remove others.
	/// They are held beside the event, not in a field, so a copy of the event (Instantiate) starts
	/// without the runtime listeners, as in Unity.
	/// </summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		static readonly System.Runtime.CompilerServices.ConditionalWeakTable<UnityEventBase, List<Delegate>> sListeners = new System.Runtime.CompilerServices.ConditionalWeakTable<UnityEventBase, List<Delegate>>();
		List<Delegate> mListeners { get { return sListeners.GetOrCreateValue(this); } }

		protected void Add(Delegate call) { if (call != null) mListeners.Add(call); }
		protected void Remove(Delegate call) { mListeners.Remove(call); }
		protected Delegate[] Calls() { return mListeners.ToArray(); }
		public void RemoveAllListeners() { mListeners.Clear(); }
		public int GetPersistentEventCount() { return 0; }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call); }
		public void RemoveListener(UnityAction call) { Remove(call); }
		public void Invoke() { foreach (UnityAction a in Calls()) a(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Add(call); }
		public void RemoveListener(UnityAction<T0> call) { Remove(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Calls()) a(arg0); }
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) { Add(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }
		public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> a in Calls()) a(arg0, arg1); }
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2> call) { Add(call); }
		public void RemoveListener(UnityAction<T0, T1, T2> call) { Remove(call); }
		public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (UnityAction<T0, T1, T2> a in Calls()) a(arg0, arg1, arg2); }
	}
}
