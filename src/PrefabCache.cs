using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool of copies of one template, for list rows and effects. The template and the objects
/// already there are pooled too. Get hands back an inactive object under the template's parent;
/// the caller shows it.
/// </summary>
public class PrefabCache : IDisposable
{
	PrefabRootObject mTemplate;
	Transform mParent;
	List<PrefabRootObject> mFreeList = new List<PrefabRootObject>();
	/// <summary>
	/// Oldest first.
	/// </summary>
	List<PrefabRootObject> mUsingList = new List<PrefabRootObject>();

	public int usingCount
	{
		get { return mUsingList.Count; }
	}

	/// <summary>
	/// The children of parent become the pool, the first of them the template; copies are added
	/// until the pool holds count.
	/// </summary>
	public void InitializeFromChildlens(Transform parent, int count = 0)
	{
		Clear();
		mParent = parent;
		foreach (Transform child in parent)
		{
			var element = child.GetComponent<PrefabRootObject>();
			if (element != null)
			{
				if (mTemplate == null)
				{
					mTemplate = element;
				}
				Free(element);
			}
		}
		Fill(count);
	}

	/// <summary>
	/// The element is the template and the first pooled object.
	/// </summary>
	public void InitializeFromElement(PrefabRootObject element, int count)
	{
		Clear();
		mTemplate = element;
		mParent = element.transform.parent;
		Free(element);
		Fill(count);
	}

	void Clear()
	{
		mTemplate = null;
		mFreeList.Clear();
		mUsingList.Clear();
	}

	void Fill(int count)
	{
		while (mFreeList.Count < count)
		{
			Free(Create());
		}
	}

	PrefabRootObject Create()
	{
		var gameObject = UnityEngine.Object.Instantiate(mTemplate.gameObject, mParent, false);
		gameObject.SetActive(false);
		return gameObject.GetComponent<PrefabRootObject>();
	}

	void Free(PrefabRootObject element)
	{
		element.gameObject.SetActive(false);
		if (element.transform.parent != mParent)
		{
			element.transform.SetParent(mParent, false);
		}
		mFreeList.Add(element);
	}

	/// <summary>
	/// A free object, or a new copy when none is free, moved after its siblings so that rows show
	/// in the order they were got. Destroyed objects are dropped.
	/// </summary>
	public PrefabRootObject Get()
	{
		mFreeList.RemoveAll(element => element == null);
		PrefabRootObject result;
		if (0 < mFreeList.Count)
		{
			result = mFreeList[0];
			mFreeList.RemoveAt(0);
		}
		else
		{
			result = Create();
		}
		result.transform.SetAsLastSibling();
		mUsingList.Add(result);
		return result;
	}

	/// <summary>
	/// Like Get, but when nothing is free the oldest object in use is taken back, hidden, and
	/// handed out again.
	/// </summary>
	public PrefabRootObject GetOldest()
	{
		mFreeList.RemoveAll(element => element == null);
		mUsingList.RemoveAll(element => element == null);
		if (0 < mFreeList.Count || mUsingList.Count == 0)
		{
			return Get();
		}
		var result = mUsingList[0];
		mUsingList.RemoveAt(0);
		result.gameObject.SetActive(false);
		mUsingList.Add(result);
		return result;
	}

	/// <summary>
	/// Hides the object and pools it again; an object not in use is left alone.
	/// </summary>
	public void Release(PrefabRootObject element)
	{
		if (mUsingList.Remove(element) && element != null)
		{
			Free(element);
		}
	}

	public void ReleaseAll()
	{
		var usingList = mUsingList.ToArray();
		mUsingList.Clear();
		foreach (var element in usingList)
		{
			if (element != null)
			{
				Free(element);
			}
		}
	}

	/// <summary>
	/// Destroys every pooled object, the template included.
	/// </summary>
	public void Dispose()
	{
		foreach (var element in mFreeList)
		{
			if (element != null)
			{
				UnityEngine.Object.Destroy(element.gameObject);
			}
		}
		foreach (var element in mUsingList)
		{
			if (element != null)
			{
				UnityEngine.Object.Destroy(element.gameObject);
			}
		}
		Clear();
	}
}
