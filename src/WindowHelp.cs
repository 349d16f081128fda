/*
 * Loads the help window as an overlay scene at offset 12 and keeps a single live instance. A
 * duplicate disposes itself during preparation, and Dispose clears the static reference so the
 * window can be loaded again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UniRx;

public class WindowHelp : SceneBase
{
	public static WindowHelp instance { get; protected set; }

	/// <summary>
	/// ヘルプウィンドウを開く
	/// 外部から呼ぶなら、ヘルプのアセットが揃っていることを認識した上で。
	/// なんらかのロック判定を呼び出すまえにしておかなければ、
	/// エラーが発生するかもしれない。
	/// </summary>
	public static IEnumerator InitializeAsync(SceneBase baseScene)
	{
		if (instance != null)
		{
			yield break;
		}

		// 知恵物古文のページ含め、画像は3Mほど。開くのが遅くなるので、注意。
		// ロックウィンドウを開いた状態で、開かせてみようか。
		yield return  main.sceneCtl.Overlap(baseScene, "WindowHelp", null, null, new SceneCtl.SceneOffset(12)).StartAsCoroutine();
	}

	/// <summary>
	/// .instance = thisを忘れずに
	/// </summary>
	public override IEnumerator PrepareAsync()
	{
		if (instance != null)
		{
			this.Dispose();
			yield break;
		}

		instance = this;
		var ws = GetComponentInChildren<WindowSetting>();
		ws.setWindowSetting();

		// 一瞬だけロックウィンドウと被る
		ws.Close();
	}

	/// <summary>
	/// 破棄されたら、nullに
	/// </summary>
	public override void Dispose()
	{
		base.Dispose();
		if (instance == this) instance = null;
	}
}
