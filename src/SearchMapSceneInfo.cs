using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SearchMapSceneInfo
{
	public List<SearchMapPartsInfo> p;

	// ダンジョン情報
	public string tags;
}

[System.Serializable]
public class SearchMapPartsInfo
{
	public string n; // 名前
	public string abn; // アセットバンドル名
	public string an; // アセット名
	/// <summary>
	/// Defaults to empty rather than null when not set in serialized data.
	/// </summary>
	public string pt = string.Empty; // アセットパス

	public int l; // 階層

	// 配置
	public Vector3 p;
	public Vector3 s;
	public Vector3 r;

	// 扉の扱い
	public string ls; // 扉のリンク先シーン
}
