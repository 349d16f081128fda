using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using SLua;

/// <summary>
/// Keeps a separate pair list to remember insertion order; only changes through these hidden
/// members update it.
/// </summary>
public class OrderedDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
	/// <summary>
	/// Each entry keeps its key's first position and its latest value.
	/// </summary>
	private List<KeyValuePair<TKey, TValue>> mPairList = new List<KeyValuePair<TKey, TValue>>();

	public OrderedDictionary() : base()
	{
	}

	new public void Clear()
	{
        base.Clear();
		mPairList.Clear();
	}

	/// <summary>
	/// Drops the first list entry with a matching key, so both stores stay in step.
	/// </summary>
	new public bool Remove(TKey key)
	{
		if (base.Remove(key))
		{
			for (int i = 0; i < mPairList.Count; ++i)
			{
				if (key.Equals(mPairList[i].Key))
				{
					mPairList.RemoveAt(i);
					break;
				}
			}

			return true;
		}
		return false;
	}

	new public TValue this[TKey key]
	{
		get {
			return base[key];
		}
		set {
			TValue oldValue;
			// A key is appended to the order list only on first insertion, so overwriting keeps
			// its position and replaces its value there.
			if (!TryGetValue(key, out oldValue) ) {
				mPairList.Add (new KeyValuePair<TKey, TValue> (key, value));
			}
			else {
				mPairList[mPairList.FindIndex(pair => key.Equals(pair.Key))] = new KeyValuePair<TKey, TValue> (key, value);
			}
			base [key] = value;
			}
	}

	/// <summary>
	/// Indexes the insertion or sorted order, not the dictionary order.
	/// </summary>
	public KeyValuePair<TKey, TValue> GetKeyValuePair(int index)
	{
		return mPairList [index];
	}

	/// <summary>
	/// Reorders only the pair list; lookups by key are unaffected.
	/// </summary>
	public void Sort<TSortValue>(Func<KeyValuePair<TKey, TValue>, TSortValue> compare)
	{
		mPairList = 
			mPairList.OrderBy (pair => compare (pair))
			.ToList ();
	}
}
