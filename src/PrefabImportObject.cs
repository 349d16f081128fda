/*
 * In Awake, swaps this placeholder for a prefab instance with its position, rotation, parent and
 * name, hands over the sorting layer, then destroys itself.
 */
using UnityEngine;

public class PrefabImportObject : MonoBehaviour {
	public GameObject prefab;

	[SpriteSortingLayer]
	public int spriteSortingLayer;

	void Awake()
	{
		if (null != prefab)
		{
			var go = Instantiate(prefab, transform.position, transform.rotation);
			go.transform.parent = transform.parent;
			go.name = name;

			var root = go.GetComponent<PrefabRootObject>();
			if (null != root)
			{
				root.spriteSortingLayer = spriteSortingLayer;
			}
			Destroy(gameObject);
		}
	}
}
