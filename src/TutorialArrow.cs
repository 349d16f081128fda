/*
 * Keeps two pools of tutorial arrows, normal and long, built from templates in the shared asset
 * bundle. The Initialize coroutine loads both templates under a parent transform. Entry and
 * EntryLong take an arrow from a pool, place and rotate it, and return it; ReleaseAll returns
 * every arrow, and Destroy disposes both caches.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Async;
using UniRx.Triggers;

public class TutorialArrow
{
	public static TutorialArrow instance;

	private PrefabCache cacheNormal;
	private PrefabCache cacheLong;
	private static readonly string panelAssetBundleName = "SearchMap/Common";

	public static IEnumerator Initialize(Transform parent)
    {
		instance = new TutorialArrow();

		yield return ResourceCtl.instance.LoadAssetBundleAssetAsync<GameObject>(panelAssetBundleName, "panel_tutorialarrow", (gameObject) =>
		{
			instance.cacheNormal = InitializePrefabCache(gameObject, parent);
		});
		yield return ResourceCtl.instance.LoadAssetBundleAssetAsync<GameObject>(panelAssetBundleName, "panel_tutorialarrowlong", (gameObject) =>
		{
			instance.cacheLong = InitializePrefabCache(gameObject, parent);
		});
    }

	private static PrefabCache InitializePrefabCache(GameObject gameObject, Transform parent)
	{
		var template = GameObject.Instantiate(gameObject);
        template.transform.SetParent(parent);
        template.OnDestroyAsObservable().Subscribe(_ => ResourceCtl.instance.UnloadAssetBundle(panelAssetBundleName));

        var cache = new PrefabCache();
		cache.InitializeFromElement(template.GetComponent<PrefabRootObject>(), 0);
		return cache;
	}

    private void Dispose()
    {
        cacheNormal.Dispose();
        cacheLong.Dispose();
    }

    public static void Destroy()
    {
        if (instance != null)
        {
            instance.Dispose();
            instance = null;
        }
    }

    public GameObject Entry(Vector3 position, Vector3 euler)
    {
        var prefab = cacheNormal.Get();
        prefab.gameObject.SetActive(true);
        prefab.transform.localPosition = position;
        prefab.transform.localEulerAngles = euler;
        return prefab.gameObject;
    }

    public GameObject EntryLong(Vector3 position, Vector3 euler)
    {
        var prefab = cacheLong.Get();
        prefab.gameObject.SetActive(true);
        prefab.transform.localPosition = position;
        prefab.transform.localEulerAngles = euler;
        return prefab.gameObject;
    }

    public void ReleaseAll()
    {
        cacheNormal.ReleaseAll();
        cacheLong.ReleaseAll();
    }
}
