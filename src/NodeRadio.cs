/*
 * Shows the child of this object chosen by name and hides the rest. Select records the chosen
 * name, which OnValidate reapplies after inspector edits; no match records an empty string.
 */
using UnityEngine;

public class NodeRadio : MonoBehaviour
{
	[SelectChild]
	public string selectedChildName;

	public static GameObject Select(Transform transform, string name)
	{
		GameObject selected = null;
		foreach (Transform child in transform)
		{
			// Children sharing the name all become active, and the last one is returned.
			if (name == child.name)
			{
				child.gameObject.SetActive(true);
				selected = child.gameObject;
			}
			else
			{
				child.gameObject.SetActive(false);
			}
		}

		return selected;
	}

	public GameObject current { get; protected set; }
	public void Change(string name)
	{
		Select(name);
	}
	public GameObject Select(string name)
	{
		var selected = Select(transform, name);
		if (null != selected)
		{
			selectedChildName = selected.name;
		}
		else
		{
			selectedChildName = string.Empty;
		}

		current = selected;

		return selected;
	}

	public GameObject Get(string name)
	{
		var tr = transform.Find(name);
		if (null != tr)
		{
			return tr.gameObject;
		}

		return null;
	}

	void OnValidate()
	{
		Select(selectedChildName);
	}
}
