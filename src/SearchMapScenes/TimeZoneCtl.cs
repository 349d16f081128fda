/*
 * Holds LUT textures, each tagged with the last time it applies to, and looks one up by time or by
 * texture name. Entries come either from an asset bundle loaded by name or from a texture handed
 * in directly. Release unloads only the bundle-loaded entries and empties the list; Dispose does
 * the same.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace SearchMapScenes
{
	public class TimeZoneCtl : System.IDisposable
	{
		public class TimeZone
		{
			public int endTime;
			public string name;
			public Texture2D texture2d;
		}
		List<TimeZone> timeZoneList = new List<TimeZone>();

		static readonly string assetBundleName = "LutTexture";

		public static IEnumerator LoadLutTextureAsync(string texName, System.Action<Texture2D> compFunc)
		{
			yield return ResourceCtl.instance.LoadAssetBundleAssetAsync<Texture2D>(assetBundleName, texName, (Texture2D asset)=>
			{
				compFunc(asset);
			}).ToObservable().StartAsCoroutine();
		}

		/// <summary>
		/// The zone is appended inside the load callback, so it exists only once the load
		/// completes.
		/// </summary>
		public IEnumerator Entry(int endTime, string name)
		{
			yield return LoadLutTextureAsync(name, (asset) =>
			{
				TimeZone  timeZone = new TimeZone();
				timeZone.endTime = endTime;
				timeZone.name = name;
				timeZone.texture2d = asset;
				timeZoneList.Add(timeZone);
			});
		}

		public void Entry(int endTime, Texture2D texture2d)
		{
			TimeZone timeZone = new TimeZone();
			timeZone.endTime = endTime;
			timeZone.texture2d = texture2d;
			timeZoneList.Add(timeZone);
		}

		/// <summary>
		/// Returns the first zone, in list order, whose endTime is at or above time: with zones 5,
		/// 9 and 12, time 7 gives the second and 13 gives null.
		/// </summary>
		public Texture2D GetLutTexture(int time)
		{
			foreach (var timezone in timeZoneList)
			{
				if (time <= timezone.endTime)
				{
					return timezone.texture2d;
				}
			}

			return null;
		}

		/// <summary>
		/// Matches the texture asset's own name, not TimeZone.name.
		/// </summary>
		public Texture2D GetLutTexture(string name)
		{
			foreach (var timezone in timeZoneList)
			{
				if (timezone.texture2d.name == name)
					return timezone.texture2d;
			}

			return null;
		}

		public void Release()
		{
			var ctl = ResourceCtl.instance;

			foreach (var timezone in timeZoneList)
			{
				if (string.IsNullOrEmpty(timezone.name) == true) { continue; }
				ctl.UnloadAssetBundle(assetBundleName, timezone.name);
			}

			timeZoneList.Clear();
		}

		public void Dispose()
		{
			Release();
		}
	}
}
