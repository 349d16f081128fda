/*
 * Scene with no setup work: its preparation step ends at once without waiting any frames.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using SearchMapScenes.Data;

public class SearchMapMenuOverlap : SceneBase
{
	/// <summary>
	/// 準備
	/// </summary>
	public override IEnumerator PrepareAsync()
	{
		yield break;
	}
}
