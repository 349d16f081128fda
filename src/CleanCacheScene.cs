/*
 * Clears cached resources and restarts the game. It releases held resources, clears the cache
 * behind a progress dialog, then caches everything again and reboots. It then waits for the user
 * to confirm a completion dialog and jumps to the start scene with a white-out.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using SLua;
using UniRx;
using UniRx.Toolkit;

public class CleanCacheScene : SceneBase {

	public override IEnumerator StartAsync() {
		locked = true;
		// ResourceCtlに保有しているリソースを全て開放
		yield return m.instance.ReleaseAllResources();
		yield return ClearCacheAsync();
		yield return Demo.TakosanDemo.Initialize();
		// Prepare
		yield return m.instance.CacheAll();
		yield return m.instance.Reboot();
		Demo.TakosanDemo.instance.ReleaseAll();

		// cancel is empty, so DialogCommon shows only the OK button; the jump below waits until
		// this dialog returns.
		yield return main.sceneCtl.Dialog (
			"DialogCommon",
			new Dictionary<string, object> {
				{"title",string.Empty},
				{"message","終了しました。\nタイトルに戻ります"},
				{"ok","OK"},
				{"cancel",string.Empty},
			},
			result => {
				WindowSetting.PlaySe(WindowSetting.SePattern.Decide);
				Debug.Log("result:"+result.ToString());
			}).ToObservable().StartAsCoroutine();
		main.sceneCtl.Jump (this, m.instance.startSceneName, null, SceneCtl.Effect.WhiteOut).StartAsCoroutine ();
	}

	IEnumerator ClearCacheAsync() {
		// Waiting on a 0.5 second timer as well keeps the progress dialog up for at least half a
		// second, even if cleaning is faster.
		yield return Observable.WhenAll(
			ClearCacheInnerAsync().ToObservable(),
			Observable.Timer(TimeSpan.FromSeconds(0.5)).AsUnitObservable()
		).StartAsCoroutine();
	}
	IEnumerator ClearCacheInnerAsync() {
		SceneBase dialog = null;
		// The opened dialog is captured through the callback so that Return can close it once
		// cleaning ends.
		yield return main.sceneCtl.Overlap(this, "DialogCommon", new Dictionary<string, object> {
			{"title",string.Empty},
			{"message","キャッシュをクリアしています"},
			{"ok", string.Empty},
			{"cancel", string.Empty},
		}, null, null).StartAsCoroutine(a => dialog = a);
		yield return ResourceCtl.instance.CleanCacheAsync();
		yield return main.sceneCtl.Return(dialog).StartAsCoroutine();
	}
}
