using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// バトル発生時のメニュー
/// </summary>
public class SearchMapMenuBattle : SceneBase
{
}
