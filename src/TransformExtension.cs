/*
 * Transform hierarchy helpers. GetChildList snapshots the direct children, which lets
 * DestroyAllChildImmediate destroy them without walking a hierarchy that is changing. GetChildDict
 * maps names to transforms depth-first through GetChildDictInner and does not descend below
 * children that carry RootObjectBase. The two parent searches walk up the parent chain and return
 * the first matching component, or null.
 */
using UnityEngine;
using System.Collections.Generic;

public static class TransformExtension
{
	/// <summary>
	/// Includes direct children only, in sibling order; grandchildren are not included.
	/// </summary>
	public static List<T> GetChildList<T>(this T parent) where T : Transform
	{
		List<T> children = new List<T> (parent.childCount);
		foreach (T child in parent)
		{
			children.Add (child);
		}
		return children;
	}

	public static void DestroyAllChildImmediate(this Transform parent)
	{
		var children = parent.GetChildList ();
		foreach (Transform child in children) {
			GameObject.DestroyImmediate (child.gameObject);
		}
	}

	public static Dictionary<string,Transform> GetChildDict(this Transform parent)
	{
		var dict = new Dictionary<string, Transform> ();
		dict [parent.name] = parent;
		GetChildDictInner (ref dict, parent);
		return dict;
	}

	static void GetChildDictInner(ref Dictionary<string,Transform> dict,Transform parent)
	{
		foreach(Transform child in parent)
		{
			Transform old;
			if (dict.TryGetValue (child.name, out old) && old == child) 
				continue;
			// Same-named transforms overwrite each other, so the one visited last in the
			// depth-first walk keeps the name.
			dict [child.name] = child;

			//勝手に入ってくる子RootObjectは除外
			RootObjectBase root = child.GetComponent<RootObjectBase>();
			// Example: A → B → C gives {A, B, C}. If B carries RootObjectBase, B is kept but C is
			// not, giving {A, B}.
			if (root == null)
			{
				GetChildDictInner (ref dict,child);
			}
		}
	}

	/// <summary>
	/// コンポーネントをトランスフォームの階層を調べて処理していく
	/// </summary>
	public static T GetComponentInParentWithoutSelf<T>(this Transform self) where T:Component
	{
		// Starts at the parent rather than self and ignores active state.
		for(Transform t=self.parent;t!=null;t=t.parent)
		{
			T component = t.GetComponent<T>();
			if (component != null) {
				return component;
			}
		}
		return null;
	}

	/// <summary>
	/// コンポーネントをトランスフォームの階層を調べて処理していく
	/// </summary>
	public static T GetComponentInParent<T>(this Transform self, bool includeInactive) where T : Component
	{
		Transform t = self;
		do
		{
			// Self is checked first. With includeInactive false, a level whose own activeSelf is
			// false is skipped, but the climb continues past it.
			if(includeInactive || t.gameObject.activeSelf)
			{
				T component = t.GetComponent<T>();
				if (component != null) {
					return component;
				}
			}
			t = t.parent;
		}while(t!=null);
		return null;
	}
}
