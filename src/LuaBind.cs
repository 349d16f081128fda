/*
 * Exposes game functions to Lua scripts as static methods of one class that SLua binds through
 * [CustomLuaClass]. Calls fall into groups: audio and scene fades through main's controllers,
 * color, alpha and transform tweens on GameObjects through DOTween, search-map queries and UI
 * through SearchMap.instance, and ADV message, character and highlight control through Adv.
 * Methods returning IEnumerator are coroutines that Lua steps; many poll a flag or state once per
 * frame, and others turn a UniRx observable into a coroutine with StartAsCoroutine. Waits on
 * player input are bracketed by main.UnlockEventSystem and PopLockEventSystem, and
 * SmOpenMessageWindow and SmCloseMessageWindow split that pair between them. LuaPersistence writes
 * a Lua table back out as Lua source text.
 */
using UnityEngine;
using SLua;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using DG.Tweening;
using System;
using UniRx;

/// <summary>
/// Lua用のバインド関数
/// [ご注意] 関数の引数にObjectを使わないようにしてください。
/// </summary>
[CustomLuaClass]
public static class LuaBind
{
	/// <summary>
	/// Reads the static flag on Gear.GearBase directly, so Lua gets its value at the moment of the
	/// call; nothing is cached here.
	/// </summary>
	public static bool IsOpenAllGear()
	{
		return Gear.GearBase.isOpenAllGear;
	}

	/// <summary>
	/// adBannerOn
	/// </summary>
	public static void AdBannerOn()
	{
	}
	/// <summary>
	/// adBannerOff
	/// </summary>
	public static void AdBannerOff()
	{
	}

	/// <summary>
	/// 広告動画再生
	/// </summary>
	public static IEnumerator AdMovie(int minTicket, int maxTicket, LuaFunction luaFunc)
	{
		// Input is unlocked for the ticket movie and popped again only after the callback has
		// fired and Lua has been told the count, so the pair encloses the whole wait.
		main.UnlockEventSystem();
		bool isBusy = true;
		int tickets = 0;
		// ShowMovie reports the granted count through this callback; isBusy and tickets are
		// captured locals, so the loop below sees the change on its next frame.
		WindowTicket.instance.ShowMovie(minTicket, maxTicket, (int getedTickets)=>{
			tickets = getedTickets;
			isBusy = false;
		});
		while( isBusy ) {
			yield return null;
		}
		// A null Lua function is allowed; the movie still plays and the lock is still popped.
		if (luaFunc != null) {
			luaFunc.call(tickets);
		}
		main.PopLockEventSystem ();
	}

	/// <summary>
	/// シーンフェードイン呼び出し
	/// </summary>
	public static void FadeIn( double time)
	{
		// Lua numbers arrive as double and are narrowed to float for main. FadeIn, BlackOut and
		// WhiteOut only start the fade; WaitFade is the way to block until it ends.
		main.FadeIn( (float)time);
	}

	/// <summary>
	/// シーンの黒フェードアウト呼び出し
	/// </summary>
	public static void BlackOut(double time)
	{
		main.BlackOut( (float)time);
	}

	/// <summary>
	/// シーンの白フェードアウト呼び出し
	/// </summary>
	public static void WhiteOut(double time)
	{
		main.WhiteOut( (float)time);
	}

	/// <summary>
	/// フェード完了待ち
	/// </summary>
	public static IEnumerator WaitFade()
	{
		// Polls once per frame; if no fade is running the coroutine ends on its first step without
		// yielding.
		while( main.IsFading() ) {
			yield return null;
		}
	}

	/// <summary>
	/// BGM再生
	/// </summary>
	public static void BgmPlay(string assetName, string tag)
	{
		// The tag string is passed through unchanged to main.bgmCtl, as it is in the other BGM and
		// SE helpers below.
		main.bgmCtl.Play( assetName, tag);
	}

	/// <summary>
	/// BGMフェードアウト待ち
	/// </summary>
	public static IEnumerator BgmFadeOutAsync(string time, string tag)
	{
		// time is a string so Lua can pass nil or an empty string to get the 0.6 second default;
		// any other text goes through float.Parse, so a value such as "abc" throws
		// FormatException.
		if (string.IsNullOrEmpty(time)) {
			yield return main.bgmCtl.FadeOutObservable( 0.6f, tag).StartAsCoroutine(); // UGUIのWindowを消す予定のため、その演出時間と同じだけのタイミングで実行。
		}
		else {
			yield return main.bgmCtl.FadeOutObservable( float.Parse(time), tag).StartAsCoroutine(); // UGUIのWindowを消す予定のため、その演出時間と同じだけのタイミングで実行。
		}
	}

	/// <summary>
	/// BGM 再生待ち
	/// </summary>
	public static IEnumerator BgmWaitStart( string tag )
	{
		// Converts the controller's observable into a coroutine so Lua can wait until the tagged
		// BGM has started.
		yield return main.bgmCtl.WaitStartObservable(tag).StartAsCoroutine();
	}

	/// <summary>
	/// BGM フェード
	/// </summary>
	public static void BgmFade( float volume, float time, string tag = null)
	{
		// tag defaults to null when Lua omits it, and the controller receives that null as is.
		main.bgmCtl.Fade(volume, time, tag);
	}

	/// <summary>
	/// BGM ループオフ
	/// </summary>
	public static void BgmLoopOff( string tag)
	{
		main.bgmCtl.LoopOff(tag);
	}

	/// <summary>
	/// SEバンク読み込み
	/// </summary>
	public static IEnumerator SeEntryBankAsync(string assetBundleName)
	{
		// Yields whatever EntryBank returns, so the bank is in place when this coroutine resumes;
		// SeReleaseBank with the same bundle name undoes it.
		yield return main.seCtl.EntryBank( assetBundleName);
	}

	/// <summary>
	/// SEバンク開放
	/// </summary>
	public static void SeReleaseBank(string assetBundleName)
	{
		main.seCtl.ReleaseBank( assetBundleName);
	}

	/// <summary>
	/// SE再生
	/// </summary>
	public static void SePlay(string assetPath, string tag)
	{
		main.seCtl.Play( assetPath, tag);
	}


	/// <summary>
	/// SEフェードアウト
	/// </summary>
	public static void SeFadeOut(float time, string tag)
	{
		main.seCtl.FadeOut( time, tag);
	}

	/// <summary>
	/// ダイアログ表示
	/// </summary>
	static IEnumerator Dialog(IObserver<object> observer, string title, string message, string ok, string cancel)
	{
		// The four texts travel to the DialogCommon scene as a dictionary keyed title, message, ok
		// and cancel. The result callback pushes the answer into the observer and completes it,
		// which is what ends the FromCoroutine stream built by the public overload.
		yield return main.sceneCtl.Dialog("DialogCommon", new Dictionary<string, object>(){
			{"title", title},
			{"message", message},
			{"ok", ok},
			{"cancel", cancel}
		}, (object result)=>{
			Debug.Log("result:" + result.ToString());
			observer.OnNext( result);
			observer.OnCompleted();
		}, null);
	}
	/// <summary>
	/// Lua-facing overload: wraps the private coroutine in Observable.FromCoroutine and subscribes,
	/// so the Lua callback and PopLockEventSystem run when the dialog reports its answer.
	/// </summary>
	public static IEnumerator Dialog(string title, string message, string ok, string cancel, LuaFunction luaCompFunc)
	{
		main.UnlockEventSystem();
		var subscription = Observable.FromCoroutine<object>((observer)=> Dialog(observer, title, message, ok, cancel))
			.Subscribe((object result)=>{
				if (luaCompFunc != null) {
					luaCompFunc.call(result);
				}
				// The lock taken above is released inside the subscriber, after the answer
				// arrives, and only if the dialog emits a result.
				main.PopLockEventSystem();
			});

		yield return subscription;
	}

	/// <summary>
	/// カメラアニメ再生
	/// </summary>
	public static void CameraAnimationPlay(string state)
	{
		// Uses the Animator on the main camera; the empty completion callback means the end of the
		// animation is found only by polling in CameraAnimationWait.
		var camera = m.instance.mainCamera;
		var animator = camera.GetComponent<Animator>();
		main.animCtl.Play(animator, state, ()=>{
		});
	}
	/// <summary>
	/// カメラアニメ待ち
	/// </summary>
	public static IEnumerator CameraAnimationWait()
	{
		var camera = m.instance.mainCamera;
		var animator = camera.GetComponent<Animator>();
		// Looks up the same Animator and polls it each frame, ending once main.animCtl no longer
		// reports it playing, whichever state was started.
		while( main.animCtl.IsPlaying(animator) ) {
			yield return null;
		}
	}

	/// <summary>
	/// カメラのLutTexture変更
	/// </summary>
	public static IEnumerator CameraSetLutTexture( string texName)
	{
		// The texture is applied to the main camera inside the load callback, so it takes effect
		// only once LoadLutTextureAsync has delivered it.
		yield return SearchMapScenes.TimeZoneCtl.LoadLutTextureAsync( texName, (Texture2D tex2d)=>{
			m.instance.SetLutTexture( m.instance.mainCamera, tex2d);
		});
	}
	/// <summary>
	/// UIカメラアニメ再生
	/// </summary>
	public static void CameraUiAnimationPlay(string state)
	{
		// Same as CameraAnimationPlay but on the UI camera; pair it with CameraUiAnimationWait.
		var camera = m.instance.uiCamera;
		var animator = camera.GetComponent<Animator>();
		main.animCtl.Play(animator, state, ()=>{
		});
	}
	/// <summary>
	/// UIカメラアニメ待ち
	/// </summary>
	public static IEnumerator CameraUiAnimationWait()
	{
		var camera = m.instance.uiCamera;
		var animator = camera.GetComponent<Animator>();
		while( main.animCtl.IsPlaying(animator) ) {
			yield return null;
		}
	}

	/// <summary>
	/// カラー設定
	/// </summary>
	public static void ColorSet(GameObject gameObject, Color color)
	{
		// A null object is ignored. A PrefabRootObject takes precedence: when present its
		// SetMaterialColor is used and any Renderer on the same object is left alone.
		if (gameObject == null) {
			return;
		}

		PrefabRootObject prefab = gameObject.GetComponent<PrefabRootObject>();
		if (prefab != null) {
			prefab.SetMaterialColor(color);
		}
		else {
			Renderer renderer = gameObject.GetComponent<Renderer>();
			if (renderer != null) {
				// Renderer.material returns the renderer's own material instance, so other
				// renderers sharing the material asset are not recolored.
				renderer.material.color = color;
			}
		}
	}

	/// <summary>
	/// カラー変更アニメーション
	/// </summary>
	public static IEnumerator ColorAnime(GameObject gameObject, Color color, float time)
	{
		// Returns at once for null, without waiting a frame.
		if (gameObject == null) {
			yield break;
		}

		//	同じ対象にアルファのアニメーションをさせないため完了命令を出す
		ColorAnimeComplete( gameObject);

		//	アニメーションをするゲームオブジェクトは PrefabRootObject か Renderer であることが前提
		PrefabRootObject prefab = gameObject.GetComponent<PrefabRootObject>();
		Tweener tweener = null;
		if (prefab != null) {
			// The prefab path tweens through PrefabRootObject.DOColor and sets no id here, so
			// ColorAnimeComplete reaches it through a DOAlpha call on the prefab instead of
			// DOTween.Complete.
			tweener = prefab.DOColor(color, time);
		}
		else {
			Renderer renderer = gameObject.GetComponent<Renderer>();
			if (renderer != null) {
				// Renderer tweens are tagged with a name-based id so ColorAnimeComplete can find
				// them: an object named Door gets Door.color. Objects sharing a name share the id.
				string id = ColorAnimeId(gameObject);
				SpriteRenderer spriteRenderer = renderer as SpriteRenderer;
				// A SpriteRenderer is tinted through its color property rather than through its
				// material.
				if (spriteRenderer != null) {
					tweener = DOTween.To(()=>spriteRenderer.color, value=>spriteRenderer.color = value, color, time).SetId(id);
				}
				else {
					tweener = DOTween.To(()=>renderer.material.color, value=>renderer.material.color = value, color, time).SetId(id);
				}
			}
		}
		// With neither PrefabRootObject nor Renderer, tweener stays null and the coroutine ends
		// without waiting. Otherwise it checks IsPlaying on every Update, so a tween that is
		// completed or killed early also ends the wait.
		if (tweener != null) {
			//	描画の都合でフレームが終わるまで処理は戻さない
			yield return Observable.EveryUpdate()
				.Where(_=>!tweener.IsPlaying())
					.First()
				.StartAsCoroutine();
		}
	}
	/// <summary>
	/// The id is rebuilt from the current name each time, so ColorAnimeComplete finds a tween only
	/// if the object's name is the same as when ColorAnime started it.
	/// </summary>
	static string ColorAnimeId(GameObject gameObject)
	{
		return gameObject.name + ".color";
	}

	/// <summary>
	/// カラー変更アニメーション完了
	/// </summary>
	public static void ColorAnimeComplete(GameObject gameObject)
	{
		if (gameObject == null) {
			return;
		}

		//	アニメーションをするゲームオブジェクトは PrefabRootObject か Renderer であることが前提
		PrefabRootObject prefabRootObject = gameObject.GetComponent<PrefabRootObject>();
		if (prefabRootObject != null) {
			// For prefabs, issues a zero-duration DOAlpha to the prefab's current materialAlpha,
			// keeping the present alpha; AlphaAnimeComplete uses the same call.
			prefabRootObject.DOAlpha( prefabRootObject.materialAlpha, 0f);
		}
		else {
			Renderer renderer = gameObject.GetComponent<Renderer>();
			if (renderer != null) {
				// Completes any tween carrying this object's .color id, jumping it to its end
				// value.
				DOTween.Complete(ColorAnimeId(gameObject), false);
			}
		}
	}

	/// <summary>
	/// アルファ値変更アニメーション
	/// </summary>
	public static IEnumerator AlphaAnime(GameObject gameObject, float alpha, float time, System.Action compAction = null)
	{
		if (gameObject == null) {
			// A null object still runs compAction, so work chained after the fade goes ahead.
			main.TryAction( compAction);
			yield break;
		}

		//	同じ対象にアルファのアニメーションをさせないため完了命令を出す
		AlphaAnimeComplete( gameObject);

		//	アニメーションをするゲームオブジェクトは PrefabRootObject か Renderer であることが前提
		PrefabRootObject prefab = gameObject.GetComponent<PrefabRootObject>();
		Tweener tweener = null;
		bool busy = true;	//	SpriteRenderer なんかの場合で Obsurver から c# 側でアニメーションを止めると、無限に時間が掛かるようになってしまうため、非同期命令を使う
		if (prefab != null) {
			// The prefab path always animates through DOAlpha, even for time 0, and relies on its
			// callback to run compAction and clear busy.
			tweener = prefab.DOAlpha(alpha, time, ()=>{
				main.TryAction( compAction);
				busy = false;
			});
		}
		else {
			Renderer renderer = gameObject.GetComponent<Renderer>();
			if (renderer != null) {
				// With zero duration on a plain Renderer, the alpha is written straight into the
				// material and the action runs in this same frame, with no DOTween involved.
				if (time == 0f) {
					Color color = renderer.material.color;
					color.a = alpha;
					renderer.material.color = color;
					main.TryAction( compAction);
					busy = false;
				}
				else {
					// Only the alpha channel is tweened; each step rereads the material color, so
					// RGB changes made meanwhile are kept.
					tweener = DOTween.To(()=>renderer.material.color.a, value=>{
						Color color = renderer.material.color;
						color.a = value;
						renderer.material.color = color;
					}, alpha, time).SetId(AlphaAnimeId(gameObject)).OnComplete(()=>{
						main.TryAction( compAction);
						busy = false;
					});
				}
			}
			else {
				// With nothing to fade, the completion action still runs, as for a null object.
				main.TryAction( compAction);
				busy = false;
			}
		}
		//	描画の都合でフレームが終わるまで処理は戻さない
		yield return Observable.EveryUpdate()
			.Where(_=>!busy)
				.First()
			.StartAsCoroutine();
	}
	/// <summary>
	/// Id for alpha tweens, for example Door.alpha, kept apart from the .color id so a color tween
	/// and an alpha tween on one object are completed separately.
	/// </summary>
	static string AlphaAnimeId(GameObject gameObject)
	{
		return gameObject.name + ".alpha";
	}

	/// <summary>
	/// アルファ値変更アニメーション完了
	/// </summary>
	public static void AlphaAnimeComplete(GameObject gameObject)
	{
		if (gameObject == null) {
			return;
		}

		//	アニメーションをするゲームオブジェクトは PrefabRootObject か Renderer であることが前提
		PrefabRootObject prefabRootObject = gameObject.GetComponent<PrefabRootObject>();
		// Same two paths as ColorAnimeComplete, except that the Renderer path completes the .alpha
		// id.
		if (prefabRootObject != null) {
			prefabRootObject.DOAlpha( prefabRootObject.materialAlpha, 0f);
		}
		else {
			Renderer renderer = gameObject.GetComponent<Renderer>();
			if (renderer != null) {
				DOTween.Complete( AlphaAnimeId(gameObject), false);
			}
		}
	}

	/// <summary>
	/// フェードアウト
	/// </summary>
	public static void GoFadeOut(GameObject gameObject, float time)
	{
		// The fade is started as a separate coroutine and this method returns at once; the object
		// is deactivated in the completion action after alpha reaches 0.
		AlphaAnimeComplete( gameObject);
		AlphaAnime( gameObject, 0f, time, ()=>{
			gameObject.SetActive(false);
		}).ToObservable().StartAsCoroutine();
	}

	/// <summary>
	/// フェードイン
	/// </summary>
	public static IEnumerator GoFadeIn(GameObject gameObject, float time)
	{
		// The object is activated before fading. Alpha is first snapped to 0 by a zero-length
		// AlphaAnime, and SelectMany starts the fade to 1 only after that first one finishes.
		AlphaAnimeComplete( gameObject);
		gameObject.SetActive(true);
		yield return AlphaAnime( gameObject, 0f, 0f).ToObservable()
			.SelectMany(_=>AlphaAnime( gameObject, 1f, time).ToObservable())
				.StartAsCoroutine();
	}

	/// <summary>
	/// アニメーションをPlay
	/// </summary>
	public static void GoAnimationPlay(GameObject gameObject, string state, string nodeName)
	{
		// Plays from the start: layer -1 lets Unity take the first layer holding that state, and
		// normalized time 0 restarts it even if it is already playing.
		var animator = gameObject.GetComponent<Animator>();
		if (animator != null) {
			animator.Play(state, -1, 0f);
		}
	}

	/// <summary>
	/// アニメーションをPlay
	/// </summary>
	public static void GoAnimationPlayChild(GameObject gameObject, string nodeName, string state)
	{
		// Works only through a PrefabRootObject, whose children are searched for an Animator by
		// nodeName; without that component nothing happens. Note the argument order is the reverse
		// of GoAnimationPlay.
		Animator animator = null;
		PrefabRootObject prefab = gameObject.GetComponent<PrefabRootObject>();
		if (prefab != null) {
			animator = prefab.GetComponentInChildren<Animator>( nodeName);
			if (animator != null) {
				animator.Play(state, -1, 0f);
			}
		}
	}
	/// <summary>
	/// アニメーションを途中で止めた時のための回避策 Animator.speed が java.lang.NullPointerException: Attempt to invoke interface method 'void .Animator.set_speed(float)' on a null object reference を発生させてしまうため
	/// </summary>
	public static double GoAnimationSpeed(GameObject gameObject, double speed)
	{
		// Returns the speed before the change so Lua can restore it later; with no Animator
		// nothing changes and 1 is returned. Pausing with speed 0 an Animator running at 1.5
		// returns 1.5.
		var animator = gameObject.GetComponent<Animator>();
		double orgSpeed = 1;
		if (animator != null) {
			orgSpeed = animator.speed;
			animator.speed = (float)speed;
		}
		return orgSpeed;
	}

	/// <summary>
	/// アニメーション完了待ち
	/// </summary>
	public static IEnumerator GoAnimationWait(GameObject gameObject)
	{
		// Without an Animator the coroutine ends immediately; otherwise one frame passes before
		// the IsPlaying extension is polled.
		var animator = gameObject.GetComponent<Animator>();
		if (animator != null) {
			//	Animation が確実に開始するまで1フレームあけます
			yield return null;
			while( animator.IsPlaying() ) {
				yield return null;
			}
		}
	}

	/// <summary>
	/// アニメーション終了時に破棄
	/// </summary>
	public static void GoEndDestroy(GameObject gameObject)
	{
		// Expects a PrefabRootObject on the object; DestroyWhenAnimationEnds is asked to remove it
		// and this method returns immediately.
		PrefabRootObject prefab = gameObject.GetComponent<PrefabRootObject>();
		prefab.DestroyWhenAnimationEnds();
	}

	/// <summary>
	/// オブジェクトをローカル移動
	/// </summary>
	public static object GoLocalMove(GameObject gameObject, Vector3 endValue, float time, Ease ease)
	{
		// The transform helpers return the DOTween tween typed as object, or null for a null
		// GameObject, so Lua can hand the result to TweenLoops or TweenRelative.
		if (gameObject == null) {
			return null;
		}
		else {
			return gameObject.transform.DOLocalMove( endValue, time).SetEase(ease);
		}
	}

	/// <summary>
	/// オブジェクトをローカルジャンプ
	/// </summary>
	public static object GoLocalJump(GameObject gameObject, Vector3 endValue, float jumpPower, int numJumps, float time, int loops = 1, Ease ease = Ease.OutQuad) {
		Tween tweenCore = null;
		if (gameObject != null) {
			tweenCore = gameObject.transform.DOLocalJump( endValue, jumpPower, numJumps, time);
			// SetLoops is applied only when loops differs from 1; under DOTween's convention -1
			// means loop forever.
			if (loops != 1) {
				tweenCore.SetLoops( loops);
			}
			tweenCore.SetEase( ease);
		}
		return tweenCore;
	}

	/// <summary>
	/// オブジェクトを大きさ移動
	/// </summary>
	public static object GoScale(GameObject gameObject, Vector3 endValue, float time, Ease ease)
	{
		if (gameObject == null) {
			return null;
		}
		else {
			return gameObject.transform.DOScale( endValue, time).SetEase(ease);
		}
	}

	/// <summary>
	/// オブジェクトを大きさゆれ
	/// </summary>
	public static object GoPunchScale(GameObject gameObject, Vector3 endValue, float time, int loops = 1, Ease ease = Ease.OutQuad)
	{
		if (gameObject == null) {
			return null;
		}
		else {
			// DOPunchScale treats endValue as the punch added to the current scale, and the scale
			// returns to where it started.
			var tweenCore = gameObject.transform.DOPunchScale( endValue, time);
			if (loops != 1) {
				tweenCore.SetLoops( loops);
			}
			tweenCore.SetEase( ease);
			return tweenCore;
		}
	}

	/// <summary>
	/// オブジェクトを大きさで揺らす
	/// </summary>
	public static object GoShakeScale(GameObject gameObject, float time, float strength, int vibrato, float randomness, bool fadeOut, int loops = 1, Ease ease = Ease.OutQuad)
	{
		if (gameObject == null) {
			return null;
		}
		else {
			var tweenCore = gameObject.transform.DOShakeScale( time, strength, vibrato, randomness, fadeOut);
			if (loops != 1) {
				tweenCore.SetLoops( loops);
			}
			tweenCore.SetEase( ease);
			return tweenCore;
		}
	}

	/// <summary>
	/// オブジェクトを回転移動
	/// </summary>
	public static object GoRotate(GameObject gameObject, Vector3 endValue, float time, Ease ease)
	{
		if (gameObject == null) {
			return null;
		}
		else {
			return gameObject.transform.DORotate( endValue, time).SetEase(ease);
		}
	}

	/// <summary>
	/// オブジェクトを回転で揺らす
	/// </summary>
	public static object GoShakeRotate(GameObject gameObject, float time, float strength, int vibrato, float randomness, bool fadeOut, int loops = 1, Ease ease = Ease.OutQuad)
	{
		if (gameObject == null) {
			return null;
		}
		else {
			var tweenCore = gameObject.transform.DOShakeRotation( time, strength, vibrato, randomness, fadeOut);
			if (loops != 1) {
				tweenCore.SetLoops( loops);
			}
			tweenCore.SetEase( ease);
			return tweenCore;
		}
	}

	/// <summary>
	/// ループ設定
	/// </summary>
	public static object TweenLoops(object tween, int loops, LoopType loopType)
	{
		// Casts the handle from a Go* helper back to Tween and returns it, so calls can be
		// chained, for example TweenLoops(GoScale(...), 2, LoopType.Yoyo).
		return (tween as Tween).SetLoops( loops, loopType);
	}

	/// <summary>
	/// 相対設定
	/// </summary>
	public static object TweenRelative(object tween)
	{
		// SetRelative turns the end value into an offset from the start value; DOTween applies it
		// only to a tween that has not yet started.
		return (tween as Tween).SetRelative();
	}

	/// <summary>
	/// DOTweenAnimation Play
	/// </summary>
	public static void GoTweenPlay(GameObject gameObject)
	{
		// Play, Pause and Restart act on a DOTweenAnimation on the object itself; a null object or
		// a missing component is ignored.
		if (gameObject == null) {
			return;
		}
		var animation = gameObject.GetComponent<DOTweenAnimation>();
		if (animation != null) {
			animation.DOPlay();
		}
	}

	/// <summary>
	/// DOTweenAnimation Pause
	/// </summary>
	public static void GoTweenPause(GameObject gameObject)
	{
		if (gameObject == null) {
			return;
		}
		var animation = gameObject.GetComponent<DOTweenAnimation>();
		if (animation != null) {
			animation.DOPause();
		}
	}

	/// <summary>
	/// DOTweenAnimation Restart
	/// </summary>
	public static void GoTweenRestart(GameObject gameObject)
	{
		if (gameObject == null) {
			return;
		}
		var animation = gameObject.GetComponent<DOTweenAnimation>();
		if (animation != null) {
			animation.DORestart(false);
		}
	}

	/// <summary>
	/// 子のDOTweenAnimation Play
	/// </summary>
	public static void GoTweenPlayChild(GameObject gameObject, string childName)
	{
		if (gameObject == null) {
			return;
		}
		// The child variants find the child by name in RootObjectBase.childDict; an unknown name
		// does nothing.
		var root = gameObject.GetComponent<RootObjectBase>();
		Transform child;
		if (root.childDict.TryGetValue( childName, out child)) {
			var animation = child.GetComponent<DOTweenAnimation>();
			if (animation != null) {
				animation.DOPlay();
			}
		}
	}
	/// <summary>
	/// 子のDOTweenAnimation Pause
	/// </summary>
	public static void GoTweenPauseChild(GameObject gameObject, string childName)
	{
		if (gameObject == null) {
			return;
		}
		var root = gameObject.GetComponent<RootObjectBase>();
		Transform child;
		if (root.childDict.TryGetValue( childName, out child)) {
			var animation = child.GetComponent<DOTweenAnimation>();
			if (animation != null) {
				animation.DOPause();
			}
		}
	}

	/// <summary>
	/// 子のDOTweenAnimation Restart
	/// </summary>
	public static void GoTweenRestartChild(GameObject gameObject, string childName)
	{
		if (gameObject == null) {
			return;
		}
		var root = gameObject.GetComponent<RootObjectBase>();
		Transform child;
		if (root.childDict.TryGetValue( childName, out child)) {
			var animation = child.GetComponent<DOTweenAnimation>();
			if (animation != null) {
				animation.DORestart(false);
			}
		}
	}

	/// <summary>
	/// パーティクルPlay
	/// </summary>
	public static void GoParticlePlay(GameObject gameObject, string childName)
	{
		// A null or empty childName targets the object's own ParticleSystem; otherwise the child
		// comes from childDict. A missing system is skipped silently.
		ParticleSystem particleSystem = null;
		if (string.IsNullOrEmpty(childName)) {
			particleSystem = gameObject.GetComponent<ParticleSystem>();
		}
		else {
			var root = gameObject.GetComponent<RootObjectBase>();
			Transform child;
			if (root.childDict.TryGetValue( childName, out child)) {
				particleSystem = child.GetComponent<ParticleSystem>();
			}
		}
		if (particleSystem != null) {
			particleSystem.Play();
		}
	}
	/// <summary>
	/// パーティクル待ち
	/// </summary>
	public static IEnumerator GoParticleWait(GameObject gameObject)
	{
		// An inactive object ends the wait at once. Otherwise one frame passes before the first
		// check, then it waits while any particle system of the root is still playing.
		var root = gameObject.GetComponent<RootObjectBase>();
		if (!gameObject.activeSelf) {
			yield break;
		}
		yield return null;
		while( IsPariclePlaying(root) ) {
			yield return null;
		}
	}
	/// <summary>
	/// Scans the root's ParticleSystem dictionary and returns true at the first system that is
	/// active itself and playing; systems on inactive objects do not count, and an empty dictionary
	/// gives false.
	/// </summary>
	static bool IsPariclePlaying(RootObjectBase root) {
		var list = root.GetComponentDict<ParticleSystem>();
		foreach (var pair in list) {
			var ps = pair.Value;
			if (ps.gameObject.activeSelf && ps.isPlaying) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 子の機能のOn/Off
	/// </summary>
	public static void GoEnableChild(GameObject gameObject, string childName, bool enable)
	{
		// This child helper also returns when the object has no RootObjectBase.
		var root = gameObject.GetComponent<RootObjectBase>();
		if (root == null) {
			return;
		}
		Transform child;
		if (root.childDict.TryGetValue( childName, out child)) {
			child.gameObject.SetActive( enable);
		}
	}

	/// <summary>
	/// Windowを開いてボタンを押すまで待ちます
	/// </summary>
	public static IEnumerator WinOpen(string sceneName, string buttonName)
	{
		// The window is found by root object name through GetWindowSetting; if there is none the
		// coroutine ends at once without pressing anything.
		WindowSetting windowSetting = GetWindowSetting( sceneName);
		if (windowSetting == null) {
			yield break;
		}

		bool isClosed = false;
		// The close handler is installed before the button is pressed, so a close that happens
		// inside PushButton is still seen.
		windowSetting.onCloseOnce = ()=>{
			isClosed = true;
		};

		// The level returned by UnlockEventSystem is handed back to PopLockEventSystem once the
		// window has closed.
		int level = main.UnlockEventSystem();
		windowSetting.PushButton( buttonName);
		while( !isClosed ) {
			yield return null;
		}
		main.PopLockEventSystem( level);
	}

	/// <summary>
	/// Windowを開いてボタンを押すまで待ちます
	/// </summary>
	public static IEnumerator WinSelect(string sceneName, string nodeName, string title, string closeText, bool footer)
	{
		WindowSetting windowSetting = GetWindowSetting( sceneName);
		if (windowSetting == null) {
			yield break;
		}

		bool isClosed = false;
		windowSetting.onCloseOnce = ()=>{
			isClosed = true;
		};

		int level = main.UnlockEventSystem();
		// Shows the window's select state with the given node, title, close text and footer flag,
		// then waits for onCloseOnce the same way WinOpen does.
		windowSetting.selectWindowState( nodeName, title, closeText, footer);
		while( !isClosed ) {
			yield return null;
		}
		main.PopLockEventSystem( level);
	}
	static WindowSetting GetWindowSetting(string sceneName)
	{
		// The leading slash makes GameObject.Find match only root objects, so sceneName must name
		// a top-level object.
		var scene = GameObject.Find( "/" + sceneName);
		if (scene == null) {
			return null;
		}
		var root = scene.GetComponent<RootObjectBase>();
		if (root == null) {
			return null;
		}
		// Returns the first WindowSetting in the root's component dictionary; when there are
		// several, which one comes first depends on the dictionary's order.
		var dict = root.GetComponentDict<WindowSetting>();
		foreach (var item in dict) {
			return item.Value;
		}
		return null;
	}

	/// <summary>
	/// ボタンのロックのスイッチ処理
	/// </summary>
	public static void BcLockButton(string name, bool isLock)
	{
		// Buttons are found by name under BaseCampMainMenu.instance; with no menu or no such
		// button the call does nothing.
		var baseCampMainMenu = BaseCampMainMenu.instance;
		if (baseCampMainMenu == null) {
			return;
		}
		var button = baseCampMainMenu.GetComponentInChildren<Button>( name);
		if (button != null) {
			// interactable is the inverse of isLock: true locks the button, false unlocks it.
			button.interactable = !isLock;
		}
	}

	/// <summary>
	/// ボタンのハイライト処理
	/// </summary>
	public static void BcHighLightButton(string name)
	{
		var baseCampMainMenu = BaseCampMainMenu.instance;
		if (baseCampMainMenu == null) {
			return;
		}
		var button = baseCampMainMenu.GetComponentInChildren<Button>( name);
		if (button != null) {
			Adv.HighLightButton( button);
		}
	}

	/// <summary>
	/// ボタンのハイライト取り外し処理
	/// </summary>
	public static void BcRemoveHighLight()
	{
		Adv.RemoveHighLightAll();
	}

	/// <summary>
	/// ADVキャラクター表示処理(BaseCamp)
	/// </summary>
	public static IEnumerator BcAdvCharShow(string name, string face, string position, float alpha = 1f)
	{
		var advChar = BaseCampMainMenu.instance.advChar;
		yield return advChar.Entry( name, face, position, alpha, false);
	}

	/// <summary>
	/// ADVキャラクター位置とスケール調整(BaseCamp)
	/// </summary>
	public static void BcAdvCharCustomize(string name, Vector3 offsetPosition, Vector3 scale)
	{
		var advChar = BaseCampMainMenu.instance.advChar;
		advChar.EntryCharacterCustomize(name, offsetPosition, scale);
	}

	/// <summary>
	/// ADVメッセージウィンドウを閉じる
	/// </summary>
	public static void BcAdvMessClose()
	{
		var baseCampMainMenu = BaseCampMainMenu.instance;
		baseCampMainMenu.CloseMessageWindow.Invoke();
	}
	/// <summary>
	/// ADVメッセージウィンドウにメッセージを出す
	/// </summary>
	public static void BcAdvMessage(string message)
	{
		var baseCampMainMenu = BaseCampMainMenu.instance;
		baseCampMainMenu.OpenMessageWindow.Invoke();
		// The window is opened before the text is set; the balloon's Text is found by its child
		// name text_charaballoon.
		baseCampMainMenu.GetComponentInChildren<Text>( "text_charaballoon").text = message;
	}

	/// <summary>
	/// ベースキャンプの進行時間を取得
	/// </summary>
	public static float BcGetTime()
	{
		var baseCampMainMenu = BaseCampMainMenu.instance;
		return baseCampMainMenu.time;
	}

	/// <summary>
	/// 外部通信解放されているかどうか
	/// </summary>
	public static bool BcIsOpenNotReleaseExtention()
	{
		// Returns false for every call.
		return false;
	}

	/// <summary>
	/// 簡易版のセーブを行う
	/// </summary>
	public static IEnumerator SmSave(int mapNo)
	{
		// Returns SaveSaveData's enumerator directly instead of yielding it, so the save advances
		// only as the caller steps it.
		return SearchMap.SaveSaveData( mapNo, false);
	}
	
	/// <summary>
	/// TableをLuaの形式で保存
	/// </summary>
	public static void LuaPersistence(LuaStringWriter writer, LuaTable luaTable)
	{
		// The output is a Lua chunk that returns the table: a table with a=1 and [2]="x" becomes
		// the comment line, then return {["a"]=1,[2]="x"}, with entries in the table's enumeration
		// order.
		writer.write("-- Persistent Data\n");
		writer.write("return {");
		LuaPersistenceInner(writer, luaTable);
		writer.write("}");
	}

	static void LuaPersistenceInner(LuaStringWriter writer, LuaTable luaTable)
	{
		// isFirst puts a comma before every entry except the first, so there is never a trailing
		// comma.
		bool isFirst = true;
		foreach (LuaTable.TablePair pair in luaTable) {
			if ( !isFirst ) {
				writer.write(",");
			}

			writer.write("[");
			// String keys are quoted and escaped. Other keys, such as numbers, are written with
			// ToString, in the invariant culture.
			if (pair.key.GetType() == typeof(string)) {
				writer.write("\"");
				writer.write( LuaEscape( pair.key.ToString()));
				writer.write("\"");
			}
			else {
				// Numeric keys arrive as double, so key 2 is written as [2], and the invariant
				// culture writes 1.5 rather than 1,5.
				writer.write( System.Convert.ToString( pair.key, System.Globalization.CultureInfo.InvariantCulture));
			}
			writer.write("]=");

			var value = pair.value;
			// Types are matched exactly with GetType, one branch per supported type; anything else
			// falls to the nil branch at the end.
			if (value.GetType() == typeof(bool)) {
				writer.write( (bool)value ? "true" : "false" );
			}
			else if (value.GetType() == typeof(double)) {
				// Lua numbers arrive as double and are written with ToString, in the invariant culture
				// so that a decimal point is written whatever the device's language.
				writer.write( ((double)value).ToString(System.Globalization.CultureInfo.InvariantCulture) );
			}
			else if (value.GetType() == typeof(string)) {
				writer.write("\"");
				writer.write( LuaEscape( value.ToString()) );
				writer.write("\"");
			}
			else if (value.GetType() == typeof(Vector3)) {
				Vector3 position = (Vector3)value;
				// Vector3 and Color are written as constructor calls such as Vector3(1,2.5,0), so
				// loading the chunk back needs Vector3 and Color callable in that Lua environment.
				writer.write( string.Format(System.Globalization.CultureInfo.InvariantCulture, "Vector3({0},{1},{2})",
					position.x, position.y, position.z) );
			}
			else if (value.GetType() == typeof(Color)) {
				Color color = (Color)value;
				writer.write( string.Format(System.Globalization.CultureInfo.InvariantCulture, "Color({0},{1},{2},{3})",
					color.r, color.g, color.b, color.a) );
			}
			else if (value.GetType() == typeof(LuaTable)) {
				writer.write("{");
				LuaPersistenceInner(writer, (LuaTable)value);
				writer.write("}");
			}
			else {
				// Unsupported value types are logged and written as nil, so the chunk still loads.
				Debug.LogError( "not support type:" + value.GetType());
				writer.write("nil");
			}
			isFirst = false;
		}
	}

	/// <summary>
	/// Backslashes are doubled first, so the backslashes added for quotes and line breaks are not
	/// doubled again: a"b\c becomes a\"b\\c, and a line feed becomes \n.
	/// </summary>
	static string LuaEscape(string text)
	{
		return text.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "\\r");
	}

	/// <summary>
	/// 現在イベントを再生しているかどうか
	/// </summary>
	public static bool SmIsDisableEvent()
	{
		return SearchMap.instance.disableEvent;
	}

	/// <summary>
	/// 現在のMAP情報を取得
	/// </summary>
	public static SearchMapInfo SmGetMapInfo()
	{
		return SearchMap.instance.mapInfo;
	}

	/// <summary>
	/// 現在のMAP番号を取得
	/// </summary>
	public static int SmGetMapNo()
	{
		var searchMap = SearchMap.instance;
		return searchMap.mapNo;
	}
	
	/// <summary>
	/// 現在のNode番号を設定する
	/// </summary>
	public static void SmSetNodeNo(int nodeNo)
	{
		var searchMap = SearchMap.instance;
		if (searchMap == null) {
			return;
		}
		searchMap.SetNodeNo( nodeNo);
	}

	/// <summary>
	/// 現在のNode番号を取得
	/// </summary>
	public static int SmGetNodeNo()
	{
		var searchMap = SearchMap.instance;
		if (searchMap == null) {
			// -1 is returned when there is no SearchMap.
			return -1;
		}
		return searchMap.nodeNo;
	}

	/// <summary>
	/// タイプ別にNode番号を取得
	/// </summary>
	/// <see cref="SoSearchMapSettings.NodeTypeListUpdate()"/>
	public static int SmGetNodeNoByType(string type)
	{
		var searchMap = SearchMap.instance;
		// Only "portal" is handled specially, giving the antenna's portal node; any other type,
		// null included, returns the current node.
		switch (type) {
			case "portal":
				return searchMap.mInterface.antenna.portalNodeNo;
			default:
				return searchMap.nodeNo;
		}
	}

	/// <summary>
	/// 現在いるNodeから任意の方向にあるNode番号を取得
	/// </summary>
	public static int SmGetDirectionNodeNo(int direction)
	{
		var searchMap = SearchMap.instance;
		// direction is a Lua integer cast straight to SearchMap.Direction, so it has to match that
		// enum's numeric values.
		return searchMap.GetNextNodeNo((SearchMap.Direction)direction);
	}
	/// <summary>
	/// 任意のNodeから任意の方向にあるNode番号を取得
	/// </summary>
	public static int SmGetNodeDirectionNodeNo(int nodeNo, int direction)
	{
		var searchMap = SearchMap.instance;
		return searchMap.GetNextNodeNo(nodeNo, (SearchMap.Direction)direction);
	}

	/// <summary>
	/// 指定したNode番号を画面表示に使用する文字列に変換。<see cref="SearchMapData.Format.ExecFormat_S()"/>と同じ形式です
	/// </summary>
	public static string SmGetNodeNoString(int nodeNo)
	{
		return SearchMap.GetNodeNoString( nodeNo);
	}

	/// <summary>
	/// 現在シーンNo
	/// </summary>
	public static int SmGetSceneNo()
	{
		var searchMap = SearchMap.instance;
		return searchMap.sceneNo;
	}

	/// <summary>
	/// 指定した座標が含まれるNode番号を取得する
	/// </summary>
	public static int SmGetNodeNoFromPosition(double x, double y)
	{
		var searchMap = SearchMap.instance;
		// The int cast truncates toward zero: 3.9 becomes 3 and -3.9 becomes -3.
		return searchMap.GetNodeNoFromPosition((int)x, (int)y);
	}

	/// <summary>
	/// 指定したNode番号の中心座標を取得する
	/// </summary>
	public static int[] SmGetPositionFromNodeNo(double nodeNo)
	{
		var searchMap = SearchMap.instance;
		int[] array = new int[2];
		// nodeNo is floored rather than truncated: 12.7 gives 12 and -0.5 gives -1. The two out
		// values fill a new two-element array, x first and y second.
		searchMap.GetPositionFromNodeNo( Mathf.FloorToInt((float)nodeNo), out array[0], out array[1]);
		return array;
	}

	/// <summary>
	/// 現在いるNodeから移動できるNodeを配列で返す
	/// </summary>
	public static LuaTable SmGetMovableNodeList()
	{
		var searchMap = SearchMap.instance;
		var array = searchMap.GetMovableNodeList();
		var luaTable = new LuaTable(m.lua.luaState);
		// Copies into a 1-based Lua table: the array {5, 9} becomes t[1]=5, t[2]=9, which is what
		// Lua's # and ipairs expect.
		for (int i = 0; i < array.Length; ++i) {
			luaTable[ i + 1] = array[i];
		}
		return luaTable;
	}

	/// <summary>
	/// 現在いるNodeから指定したNodeへの移動コストを返す
	/// </summary>
	public static int SmGetMoveCost(int nextNodeNo)
	{
		var searchMap = SearchMap.instance;
		var direction = searchMap.GetMoveDirection(searchMap.nodeNo, nextNodeNo);
		// A node that cannot be reached costs int.MaxValue, which compares larger than any cost
		// GetMoveCost returns.
		if (direction == SearchMap.Direction.Unable) {
			return int.MaxValue;
		}
		return searchMap.GetMoveCost(searchMap.nodeNo, direction);
	}

	/// <summary>
	/// シーンのオブジェクトを取得
	/// </summary>
	public static GameObject SmGetSceneObject( string name)
	{
		var searchMap = SearchMap.instance;
		// Names resolve through the childDict of the RootObjectBase on the scene root; an unknown
		// name gives null.
		var root = searchMap.GetSceneRootTransform().GetComponent<RootObjectBase>();
		Transform child;
		if (!root.childDict.TryGetValue( name, out child)) {
			return null;
		}
		return child.gameObject;
	}

	/// <summary>
	/// シーンのオブジェクトの子を取得
	/// </summary>
	public static GameObject SmGetSceneObjectChild( string name, string childName)
	{
		// Two-level lookup: the named scene object must itself carry a RootObjectBase whose
		// childDict holds childName.
		var parent = SmGetSceneObject( name);
		if (parent == null) {
			return null;
		}
		var root = parent.GetComponent<RootObjectBase>();
		Transform child;
		if (!root.childDict.TryGetValue( childName, out child)) {
			return null;
		}
		return child.gameObject;
	}

	/// <summary>
	/// シーンにオブジェクトを配置
	/// </summary>
	public static IEnumerator SmEntryCustomObject(string id, string path, string layerName, LuaFunction compLuaFunc)
	{
		var searchMap = SearchMap.instance;
		// The Lua callback is given null when EntryCustomGameObject delivers no root; otherwise it
		// gets the placed GameObject, after the sorting layer has been set when layerName is not
		// empty.
		yield return searchMap.EntryCustomGameObject( id, path, (Transform partsRoot) => {
			if (partsRoot == null) {
				compLuaFunc.call((object[])null);
			}
			else {
				if (!string.IsNullOrEmpty( layerName)) {
					partsRoot.GetComponent<PrefabRootObject>().SetSortingLayerName( layerName);
				}
				compLuaFunc.call(partsRoot.gameObject);
			}
		}, null).ToObservable().StartAsCoroutine();
	}

	/// <summary>
	/// シーンからオブジェクト削除
	/// </summary>
	public static void SmDeleteCustomObject(string id)
	{
		var searchMap = SearchMap.instance;
		if (searchMap == null) {
			return;
		}
		searchMap.DeleteCustomGameObject( id);
	}

	/// <summary>
	/// シーンからオブジェクト取得
	/// </summary>
	public static GameObject SmGetCustomObject(string id)
	{
		// Custom objects are found the same way as scene objects, by id in the scene root's
		// childDict.
		return SmGetSceneObject( id);
	}

	/// <summary>
	/// シーンからオブジェクトの子取得
	/// </summary>
	public static GameObject SmGetCustomObjectChild(string id, string childName)
	{
		return SmGetSceneObjectChild( id, childName);
	}

	/// <summary>
	/// 探しているオブジェクトを取得
	/// </summary>
	public static GameObject SmGetSearchingGameObject()
	{
		var search = SearchMap.instance;
		return search.mInterface.searchingGameObject;
	}

	/// <summary>
	/// 探すオブジェクト名を指定
	/// </summary>
	public static void SmSetSearchingGameObject(string gameObjectName)
	{
		var search = SearchMap.instance;
		search.mInterface.SelectObject( gameObjectName);
	}

	/// <summary>
	/// 探し終わったと設定
	/// </summary>
	public static void SmSetSearchedObject(string gameObjectName)
	{
		var search = SearchMap.instance;
		search.mInterface.SetSearchedObject( gameObjectName);
	}

	/// <summary>
	/// 存在しているオブジェクトを表示・非表示する
	/// </summary>
	public static GameObject SmEnableCustomObject(string id, bool enable = true)
	{
		var gameObject = SmGetSceneObject( id);
		if (gameObject != null) {
			// Returns the object even after deactivating it, or null for an unknown id.
			gameObject.SetActive( enable);
		}
		return gameObject;
	}

	/// <summary>
	/// オブジェクトのCollider2Dを有効、無効にする
	/// </summary>
	public static GameObject SmEnableCustomObjectCollider(string id, bool enable)
	{
		var obj = SmGetSceneObject(id);
		if (obj == null) {
			return null;
		}
		// Null is returned both for an unknown id and for an object without PrefabRootObject;
		// otherwise every Collider2D in its dictionary gets the same enabled flag.
		var prefab = obj.GetComponent<PrefabRootObject>();
		if (prefab == null) {
			return null;
		}
		var children = prefab.GetComponentDict<Collider2D>();
		foreach (var pair in children) {
			var collider = pair.Value;
			collider.enabled = enable;
		}
		return obj;
	}

	/// <summary>
	/// Dataウィンドウを表示する
	/// </summary>
	public static IEnumerator SmOpenSearchObjectDataWindow(LuaTable luaDatas, bool detail)
	{
		if (luaDatas == null) {
			yield break;
		}
		// Every table value is converted to a string in enumeration order, but only the first is
		// shown; with an empty table, datas[0] throws IndexOutOfRangeException.
		var datas = luaDatas.Select( a=>a.value.ToString()).ToArray();
		var dataScene = SearchMapScenes.Data.SearchMapData.instance;
		if (dataScene != null) {
			// Input is unlocked only while the data window is showing, and only when
			// SearchMapData.instance exists.
			main.UnlockEventSystem();
			yield return dataScene.ShowSimpleAsync( datas[0], detail);
			main.PopLockEventSystem();
		}
	}

	/// <summary>
	/// シーンに配置したプレハブの子削除
	/// </summary>
	public static void SmReleaseCustomSceneObject(GameObject obj)
	{
		var searchMap = SearchMap.instance;
		searchMap.ReleaseCustomSceneGameObject( obj);
	}

	/// <summary>
	/// UIボタンをロック(ロックされたボタンはメニュー表示に連動)
	/// </summary>
	public static void SmUiLockButton(string name)
	{
		var searchMap = SearchMap.instance;
		searchMap.mInterface.LockButton( name, true);
	}
	/// <summary>
	/// UIボタンをアンロック
	/// </summary>
	public static void SmUiUnlockButton(string name)
	{
		var searchMap = SearchMap.instance;
		searchMap.mInterface.LockButton( name, false);
	}

	/// <summary>
	/// UIアニメーション再生
	/// </summary>
	public static void SmUiPlayAnim(string stateName)
	{
		var searchMap = SearchMap.instance;
		if (string.IsNullOrEmpty( stateName)) {
			// A null or empty state clears the stored state and sets updateGageReq; any other name
			// is stored and played by its Animator hash, with 1f passed through.
			searchMap.mInterface.uiBackColorAnimationState = null;
			searchMap.mInterface.updateGageReq = true;
		}
		else {
			searchMap.mInterface.uiBackColorAnimationState = stateName;
			searchMap.mInterface.PlayUiColorAnimation( UnityEngine.Animator.StringToHash(stateName), 1f);
		}
	}
	/// <summary>
	/// UIアニメーション再生待ち
	/// </summary>
	public static IEnumerator SmUiWaitAnim()
	{
		var searchMap = SearchMap.instance;
		// Polls IsPlayingUiColorAnimation once per frame until it reports false.
		while( searchMap.mInterface.IsPlayingUiColorAnimation() ) {
			yield return null;
		}
	}

	/// <summary>
	/// 暗号解析結果に文章 Log に表示
	/// </summary>
	public static void SmLogMessage(string message)
	{
		var searchMap = SearchMap.instance;
		if (searchMap == null) {
			return;
		}
		// SmLogWait polls the same logScreen's isBusy to wait for this message.
		searchMap.mInterface.logScreen.text = message;
	}

	/// <summary>
	/// ログ表示が終わるまで待ち
	/// </summary>
	public static IEnumerator SmLogWait()
	{
		var searchMap = SearchMap.instance;
		while( searchMap.mInterface.logScreen.isBusy ) {
			yield return null;
		}
	}

	/// <summary>
	/// データエリアのログテーブルへ追加
	/// </summary>
	public static void SmLogEntryData(string category, string name, string message)
	{
		var searchMap = SearchMap.instance;
		if (searchMap == null) {
			return;
		}
		searchMap.mInterface.logScreen.AddDataMessage( category, name, message);
	}

	/// <summary>
	/// 着信を開始
	/// </summary>
	public static IEnumerator SmCallStart(string name)
	{
		var searchMap = SearchMap.instance;
		yield return searchMap.mInterface.CallStart(name);
	}

	/// <summary>
	/// 通話開始から一定時間で着信に応答待ち
	/// </summary>
	public static IEnumerator SmCallWaitReceive(float autoReceiveTime)
	{
		var searchMap = SearchMap.instance;
		// Input is unlocked only while waiting for the call to be answered; SmCallStart,
		// SmCallReceive and SmCallEnd leave the lock as it is.
		main.UnlockEventSystem();
		yield return searchMap.mInterface.CallWaitReceive(autoReceiveTime);
		main.PopLockEventSystem();
	}

	/// <summary>
	/// 着信に応答する待ち
	/// </summary>
	public static IEnumerator SmCallReceive()
	{
		var searchMap = SearchMap.instance;
		yield return searchMap.mInterface.CallReceive();
	}

	/// <summary>
	/// 通話 UI 非表示
	/// </summary>
	public static void SmCallDisp(bool isDisp)
	{
		var searchMap = SearchMap.instance;
		searchMap.mInterface.CallDisp(isDisp);
	}

	/// <summary>
	/// 通話終了し、ウィンドウを閉じる
	/// </summary>
	public static IEnumerator SmCallEnd()
	{
		var searchMap = SearchMap.instance;
		yield return searchMap.mInterface.CallEnd();
	}

	/// <summary>
	/// ギアのダイアログ
	/// </summary>
	public static IEnumerator SmOpenGearMessageDialog(string title, string message)
	{
		main.UnlockEventSystem();

		var searchMap = SearchMap.instance;
		// The dialog is opened and then polled with IsDialogOpen, with input unlocked for as long
		// as it is shown.
		searchMap.gearScene.OpenMessageDialog( title, message);
		while( searchMap.gearScene.IsDialogOpen() ) {
			yield return null;
		}

		main.PopLockEventSystem();
	}

	/// <summary>
	/// ギア画面内のダイアログを閉じる
	/// </summary>
	public static void SmCloseGearDialog()
	{
		var searchMap = SearchMap.instance;
		searchMap.gearScene.CloseDialog();
	}

	/// <summary>
	/// ギア画面を閉じる
	/// </summary>
	public static void SmCloseGearWindow()
	{
		var searchMap = SearchMap.instance;
		// Only sets closeRequest and returns; nothing here waits for the window to close.
		searchMap.gearScene.closeRequest = true;
	}

	/// <summary>
	/// ミニ情報を消す
	/// </summary>
	public static void SmClearInfo()
	{
		var searchMap = SearchMap.instance;
		if (searchMap == null) {
			return;
		}
		searchMap.mInterface.ClearMiniInfomation();
	}

	/// <summary>
	/// ミニ情報更新
	/// </summary>
	public static void SmUpdateInfo()
	{
		var searchMap = SearchMap.instance;
		if (searchMap == null) {
			return;
		}
		searchMap.mInterface.UpdateMiniInfomation();
	}

	/// <summary>
	/// マップをスライドさせる
	/// </summary>
	public static IEnumerator SmMapPosition(int nodeNo, float time)
	{
		bool isBusy = true;
		var searchMap = SearchMap.instance;
		// MoveTo's tween gets an OutQuad ease and clears isBusy from OnComplete, and the loop
		// below polls that flag each frame.
		searchMap.mapScene.MoveTo(nodeNo, time).SetEase( Ease.OutQuad).OnComplete(()=>{
			isBusy = false;
		});
		while( isBusy ) {
			yield return null;
		}
	}

	/// <summary>
	/// 座標が移動可能かどうか判断する
	/// </summary>
	public static bool SmIsMovable(int node1, int node2)
	{
		var searchMap = SearchMap.instance;
		return searchMap.IsMovable( node1, node2);
	}

	/// <summary>
	/// 座標が移動可能かどうか判断する(向きで判定)
	/// </summary>
	public static bool SmIsMovableDirection(int direction)
	{
		var searchMap = SearchMap.instance;
		// Checks from the current node in the given direction; the int is again cast straight to
		// SearchMap.Direction.
		return searchMap.IsMovable( searchMap.nodeNo, (SearchMap.Direction)direction);
	}

	/// <summary>
	/// スクリプタブルオブジェクトの設定
	/// </summary>
	public static SoSearchMapSettings GetSoSearchMapSettings()
	{
		return SearchMap.settings;
	}

	/// <summary>
	/// 検索オブジェクト表示を消す
	/// </summary>
	public static void SmHideSelectedObjectsState()
	{
		var searchMap = SearchMap.instance;
		if (searchMap == null) {
			return;
		}
		searchMap.searchObjCtl.HideSelectedState();
	}

	/// <summary>
	/// 検索オブジェクト表示を再開
	/// </summary>
	public static void SmResumeSelectedObjectsState()
	{
		var searchMap = SearchMap.instance;
		if (searchMap == null) {
			return;
		}
		searchMap.searchObjCtl.ResumeSelectedState();
	}
	
	/// <summary>
	/// MAP内の全探索対象オブジェクト数に対する探索完了済の探索対象オブジェクト割合の更新
	/// </summary>
	public static void SmUpdateSearchedObjectRateInMap(float rate)
	{
		var searchMap = SearchMap.instance;
		if (searchMap == null) {
			return;
		}
		searchMap.mInterface.searchedObjectRateInMap.Value = rate;
	}

	/// <summary>
	/// 待機状態になる
	/// </summary>
	public static void SmHide()
	{
		var searchMap = SearchMap.instance;
		if (searchMap == null) {
			return;
		}
		// SmHide and SmShow mirror each other, hiding or showing the map first and then the main
		// console; SmShow finishes on its first step without waiting.
		searchMap.Hide();
		searchMap.mInterface.HideMainConsole();
	}
	/// <summary>
	/// 待機状態から戻る
	/// </summary>
	public static IEnumerator SmShow()
	{
		var searchMap = SearchMap.instance;
		if (searchMap == null) {
			yield break;
		}
		searchMap.Show();
		searchMap.mInterface.ShowMainConsole();
		yield break;
	}

	/// <summary>
	/// 行動ボタンの状態を更新する
	/// </summary>
	public static void SmUpdateEventActionButton()
	{
		var searchMap = SearchMap.instance;
		if (searchMap == null) {
			return;
		}
		searchMap.mInterface.UpdateActionState(false);
	}

	/// <summary>
	/// 背景を揺らす
	/// </summary>
	public static void SmBgShake(double duration, double strength, double vibrato, double randomness)
	{
		var searchMap = SearchMap.instance;
		// Lua doubles are narrowed, and vibrato is truncated, so 10.7 becomes 10. Only
		// mapRootTransform shakes, and the tween is not waited for.
		searchMap.mapRootTransform.DOShakePosition( (float)duration, (float)strength, (int)vibrato, (float)randomness);
	}

	/// <summary>
	/// 未検索オブジェクトの色設定
	/// </summary>
	public static void SmSetUnsearchedObjectColor(Color color)
	{
		var searchMap = SearchMap.instance;
		if (searchMap == null) {
			return;
		}
		searchMap.searchObjCtl.unsearchedObjectColor = color;
	}

	/// <summary>
	/// 簡易プレイヤー情報エネルギーの変更
	/// </summary>
	public static IEnumerator SmPlayerEnergy(float value, float time, int ease)
	{
		var search = SearchMap.instance;
		var easeType = Ease.OutQuad;
		// Only ease 1 selects Linear; every other value keeps OutQuad.
		switch (ease) {
		case 1:
			easeType = Ease.Linear;
			break;
		}
		// The stored energy is truncated to int while the gauge tweens to the unrounded value:
		// 12.8 stores 12 but the gauge heads for 12.8. The coroutine then waits while the gauge
		// tween runs.
		search.playerInfo.energy.value = (int)value;
		var tween = search.mInterface.playerEnergy.To(value, time, easeType);
		while( tween.isTweening ) {
			yield return null;
		}
	}

	/// <summary>
	/// 簡易プレイヤー情報エネルギー追加
	/// </summary>
	public static IEnumerator SmPlayerAddEnergy(int value, float time)
	{
		var search = SearchMap.instance;
		yield return search.AddEnergy( value, time);
	}

	/// <summary>
	/// 簡易プレイヤー情報エネルギー周りの色レベルを取得
	/// </summary>
	public static int SmPlayerGetEnergyLevel()
	{
		var search = SearchMap.instance;
		var playerInfo = search.playerInfo;
		// Energy ratio in float: 30 of 120 gives 0.25 for GetUiColorLevel. Float division means an
		// energyMax of 0 yields infinity or NaN, not an exception.
		return SearchMap.settings.GetUiColorLevel( (float)(int)playerInfo.energy / (float)(int)playerInfo.energyMax);
	}

	/// <summary>
	/// 簡易プレイヤー情報を強制更新
	/// </summary>
	public static void SmPlayerDirtyTicket()
	{
		var playerInfo = SearchMapPlayerInfo.GetInstance();
		// Both Dirty helpers go through SearchMapPlayerInfo.GetInstance instead of
		// SearchMap.instance; this one refreshes only the ticket, and SmPlayerDirty refreshes the
		// whole info.
		playerInfo.ticket.ForceUpdate();
	}	

	/// <summary>
	/// 簡易プレイヤー情報を強制更新
	/// </summary>
	public static void SmPlayerDirty()
	{
		var playerInfo = SearchMapPlayerInfo.GetInstance();
		playerInfo.ForceUpdate();
	}

	/// <summary>
	/// チケットを取得
	/// </summary>
	public static IEnumerator TicketGet( int ticket)
	{
		main.UnlockEventSystem();
		// Input is unlocked while the ticket window grants the tickets, and locked again once
		// GetTicketAsync has finished.
		yield return WindowTicket.instance.GetTicketAsync( ticket);
		main.PopLockEventSystem();
	}

	/// <summary>
	/// チケットを消費
	/// </summary>
	public static IEnumerator TicketConsume( int ticket, string title, string buttonText, string message, LuaFunction luaCallback)
	{
		bool isBusy = true;
		main.UnlockEventSystem();
		WindowTicket.Parameter param = new WindowTicket.Parameter();
		{
			// Only needTicket and the confirm texts are filled in; the other Parameter fields keep
			// their defaults.
			param.needTicket = ticket;
			param.confirm.title = title;
			param.confirm.message = message;
			param.confirm.ok = buttonText;
		}
		WindowTicket.instance.Consume( param, (result)=>{
			// Lua receives true when the result is anything other than Consume, so true means the
			// tickets were not spent.
			luaCallback.call( result != WindowTicket.Result.Consume);
			isBusy = false;
		});
		while( isBusy ) {
			yield return null;
		}
		main.PopLockEventSystem();
	}

	/// <summary>
	/// 入力アプリのダイアログ ( SM )
	/// </summary>
	public static IEnumerator SmInput(string title, string message, string value, LuaFunction luaCompFunc)
	{
		// Without an input window, BreakLuaException is thrown instead of waiting.
		if (WindowInputName.instance == null) {
			//	デバック中
			throw new BreakLuaException();
		}
		else {
			main.UnlockEventSystem();
			// The entered text reaches Lua from the InputAsync callback, and the lock is popped
			// once InputAsync has finished.
			yield return WindowInputName.instance.InputAsync( title, message, value, 6, (string result)=>{
				luaCompFunc.call(result);
			});
			main.PopLockEventSystem();
		}
	}

	/// <summary>
	/// RectTransform、GameObject の Image をハイライト
	/// </summary>
	public static void SmHighLight(string name)
	{
		// Earlier highlights are removed first, so these helpers leave at most one highlight; with
		// no SearchMap, BreakLuaException is thrown.
		SmRemoveHighLight();
		var searchMap = SearchMap.instance;
		if (searchMap == null) {
			throw new BreakLuaException();
		}
		var target = searchMap.mInterface.menuScene.childDict[name];
		if (target != null) {
			Adv.HighLight( target);
		}
	}
	/// <summary>
	/// ボタンをハイライト
	/// </summary>
	public static void SmHighLightButton(string name)
	{
		SmRemoveHighLight();
		var searchMap = SearchMap.instance;
		if (searchMap == null) {
			return;
		}
		// A Button is tried first, and a Toggle of the same name is highlighted only when no such
		// Button exists. Unlike SmHighLight, a missing SearchMap just returns.
		var button = searchMap.mInterface.menuScene.GetComponentInChildren<Button>( name);
		if (button != null) {
			Adv.HighLightButton( button);
		}
		else {
			var toggle = searchMap.mInterface.menuScene.GetComponentInChildren<Toggle>( name);
			if (toggle != null) {
				Adv.HighLightToggle( toggle);
			}
		}
	}

	/// <summary>
	/// ハイライト取り外し
	/// </summary>
	public static void SmRemoveHighLight()
	{
		Adv.RemoveHighLightAll();
	}

	/// <summary>
	/// アイテム更新の要求
	/// </summary>
	public static void SmUiDirtyUpdateItem()
	{
		var searchMap = SearchMap.instance;
		if (searchMap == null) {
			return;
		}
		// Only raises the dirtyUpdateItem flag; the refresh itself does not happen here.
		searchMap.mInterface.dirtyUpdateItem.Value = true;
	}

	/// <summary>
	/// アイテム捨てるまで待つ
	/// </summary>
	public static IEnumerator SmTrashItem()
	{
		var searchMap = SearchMap.instance;
		if (searchMap == null) {
			yield break;
		}
		// Activates the item scene and waits until that object is no longer active, with input
		// unlocked for the whole time.
		searchMap.itemScene.gameObject.SetActive(true);
		main.UnlockEventSystem();
		while( searchMap.itemScene.gameObject.activeSelf ) {
			yield return null;
		}
		main.PopLockEventSystem();
	}

	/// <summary>
	/// メインのコンソールティップメッセージを設定
	/// </summary>
	public static void SmUiTipsMessage(string message)
	{
		var searchMap = SearchMap.instance;
		if (searchMap == null) {
			return;
		}
		searchMap.mInterface.SetTipsMessage( message);
	}

	/// <summary>
	/// 現在の位置情報コンソール
	/// </summary>
	public static string SmGetPositionMessage()
	{
		var searchMap = SearchMap.instance;
		if (searchMap == null) {
			// Without a SearchMap, string.Empty is returned.
			return string.Empty;
		}
		return searchMap.mapScene.viewMap.GetPositionMessage();
	}

	/// <summary>
	/// タッチ位置のワールド座標を取得
	/// </summary>
	public static Vector3 SmGetTouchPosition()
	{
		var camera = m.instance.eventCamera;
		var position = camera.ScreenToWorldPoint( Input.mousePosition);
		// z is zeroed so the returned point lies on the z=0 plane whatever the camera's depth.
		position.z = 0;
		return position;
	}

	/// <summary>
	/// ADV会話を終了させる
	/// </summary>
	public static IEnumerator AdvClose()
	{
		// Lua-facing wrapper: runs AdvCloseObservable as a coroutine and resumes when it
		// completes.
		yield return AdvCloseObservable().StartAsCoroutine();
	}
	/// <summary>
	/// Hidden from Lua by DoNotToLua so C# code can compose the observable, as EventCloseObservable
	/// does.
	/// </summary>
	[DoNotToLua]
	public static IObservable<Unit> AdvCloseObservable()
	{
		// The message window is closed first, popping the input lock if it was open; then
		// Adv.Close runs if there is an Adv, and the stream ends only after
		// SmWaitCloseMessageWindow sees the window closed.
		SmCloseMessageWindow();
		IObservable<Unit> advClose;
		if (Adv.instance != null) {
			advClose = Adv.instance.Close().ToObservable();
		}
		else {
			advClose = Observable.ReturnUnit();
		}
		return advClose.SelectMany( _=>SmWaitCloseMessageWindow().ToObservable());

	}
	/// <summary>
	/// ADVイベントを終了させる
	/// </summary>
	public static IEnumerator EventClose()
	{
		yield return EventCloseObservable().StartAsCoroutine();
	}
	[DoNotToLua]
	public static IObservable<Unit> EventCloseObservable()
	{
		// AdvCloseObservable and the Lua function adv.endEvent run side by side; WhenAll waits for
		// both before the Adv asset bundles are released.
		return Observable.WhenAll(
			AdvCloseObservable(),
			LuaCtl.CallAsCoroutineAsync( "adv.endEvent", null, null, null).ToObservable()
			).SelectMany(_=>{
				if (Adv.instance != null) {
					Adv.instance.ReleaseAllAssetBundles();
				}
				return Observable.ReturnUnit();
			});
	}

	/// <summary>
	/// メッセージウィンドウを開いているかどうか
	/// </summary>
	public static bool SmIsOpenMessageWindow()
	{
		// A missing message window counts as not open.
		if (Adv.messageWindow == null) {
			return false;
		}
		return Adv.messageWindow.isOpen;
	}
	/// <summary>
	/// ADVUIを開く
	/// </summary>
	public static IEnumerator SmOpenMessageWindow()
	{
		var messageWindow = Adv.messageWindow;
		// An already open window returns without touching the lock, keeping one UnlockEventSystem
		// per open; SmCloseMessageWindow pops it only when it closes an open window.
		if (messageWindow.isOpen) {
			yield break;
		}
		main.UnlockEventSystem();
		// Old text is cleared before opening, and the coroutine then waits while the window's
		// opening is playing.
		messageWindow.message.Clear();
		messageWindow.Open();
		while( messageWindow.isPlaying ) {
			yield return null;
		}
	}
	/// <summary>
	/// ADVUIを閉じる
	/// </summary>
	public static void SmCloseMessageWindow()
	{
		var messageWindow = Adv.messageWindow;
		if (messageWindow != null && messageWindow.isOpen) {
			messageWindow.Close();
			main.PopLockEventSystem();
		}
	}
	/// <summary>
	/// メッセージウィンドウを閉じるまで待つ
	/// </summary>
	public static IEnumerator SmWaitCloseMessageWindow()
	{
		var messageWindow = Adv.messageWindow;
		if (messageWindow != null) {
			while( !messageWindow.isClosed ) {
				yield return null;
			}
		}
	}

	//	タグ
	static System.Text.RegularExpressions.Regex mTipsRegex = new System.Text.RegularExpressions.Regex("<tips=([^>]+)");
	/// <summary>
	/// メッセージを表示
	/// </summary>
	public static IEnumerator SmMessage(string message)
	{
		// Each tips tag registers its text as data before display: "see <tips=abc> now" calls
		// EntryData("abc"). A match stops at the first closing angle bracket.
		var matches = mTipsRegex.Matches( message);
		foreach (System.Text.RegularExpressions.Match match in matches) {
			SearchMapScenes.Data.SearchMapData.EntryData( match.Groups[1].Value);
		}

		var messageWindow = Adv.messageWindow;
		messageWindow.message.text = message;
		// Two waits: first while the text is playing out, then until the message reaches GoNext.
		// The null checks after each yield end the coroutine once the window or its message has
		// been destroyed, using Unity's destroyed-object equality.
		while( messageWindow.isPlayingMessage ) {
			yield return null;
			if (messageWindow == null || messageWindow.message == null) {
				yield break;
			}
		}
		while( messageWindow.message.state != Message.State.GoNext ) {
			yield return null;
			if (messageWindow == null || messageWindow.message == null) {
				yield break;
			}
		}
	}
	/// <summary>
	/// メッセージの優先Order値
	/// </summary>
	public static void SmMessagePriority(double priority)
	{
		// Truncated to int: 2.9 becomes 2.
		Adv.windowPriority = (int)priority;
	}
	/// <summary>
	/// メッセージの位置
	/// </summary>
	public static void SmMessagePosition(double x, double y)
	{
		var messageWindow = Adv.messageWindow;
		messageWindow.SetPosition( new Vector3((float)x, (float)y, 0f));
	}
	/// <summary>
	/// メッセージのログを消す
	/// </summary>
	public static void AdvClearMessage()
	{
		var messageWindow = Adv.messageWindow;
		messageWindow.message.Clear();
	}

	/// <summary>
	/// 選択肢の表示
	/// </summary>
	public static IEnumerator SmSelect(string message, LuaTable choices, LuaFunction resultFuction)
	{
		LuaTable choiced;
		// The chosen index is used directly to read choices, and the entry found there is cast to
		// LuaTable and passed to the Lua callback.
		yield return Adv.selectScene.SelectAnswer( message, choices, (int result)=>{
			choiced = (LuaTable)choices[result];
			resultFuction.call(choiced);
		});
	}

	/// <summary>
	/// 背景 DefEntryType
	/// </summary>
	public static IEnumerator AdvBgEntry(string name, double time, int orderInLayer = -1000, float alpha = 1f)
	{
		// Defaults for orderInLayer and alpha apply when Lua omits them; time is narrowed to
		// float.
		var adv = Adv.instance;
		yield return adv.EntryBgAsync(name, (float)time, orderInLayer, alpha);
	}
	/// <summary>
	/// 背景フェードアウト
	/// </summary>
	public static IEnumerator AdvBgFadeOut(float time)
	{
		var adv = Adv.instance;
		yield return adv.FadeOutBgAsync( time);
	}
	/// <summary>
	/// 背景フェードイン
	/// </summary>
	public static IEnumerator AdvBgFade(Color color, float time)
	{
		var adv = Adv.instance;
		yield return adv.FadeBgAsync( color, time);
	}

	/// <summary>
	/// ボタンを強調表示
	/// </summary>
	public static void AdvHighLightButton(string hierarchy)
	{
		Adv.HighLightButton( hierarchy);
	}

	/// <summary>
	/// 全てのハイライトを消す
	/// </summary>
	public static void AdvRemoveHighLight()
	{
		Adv.RemoveHighLightAll();
	}

	/// <summary>
	/// キャラクター位置とスケール調整
	/// </summary>
	public static void AdvCharacterCustomize(string name, Vector3 offsetPosition, Vector3 scale)
	{
		var adv = Adv.instance;
		adv.EntryCharacterCustomize(name, offsetPosition, scale);
	}

	/// <summary>
	/// キャラクター非アクティブに
	/// </summary>
	public static void AdvCharacterInactive()
	{
		var adv = Adv.instance;
		adv.InactiveCharacter();
	}

	/// <summary>
	/// チュートリアルの矢印表示
	/// </summary>
	public static GameObject AdvEntryTutorialArrow(float x, float y, float rz)
	{
		// x and y place the arrow with z 0, and rz becomes the z component of the second vector
		// passed to Entry.
		return TutorialArrow.instance.Entry( new Vector3(x,y,0), new Vector3(0f,0f,rz));
	}

	/// <summary>
	/// チュートリアルの矢印表示
	/// </summary>
	public static GameObject AdvEntryTutorialArrowLong(float x, float y, float rz)
	{
		return TutorialArrow.instance.EntryLong( new Vector3(x,y,0), new Vector3(0f,0f,rz));
	}

	/// <summary>
	/// チュートリアルの矢印を消す
	/// </summary>
	public static void AdvRemoveTutorialArrow()
	{
		TutorialArrow.instance.ReleaseAll();
	}

	/// <summary>
	/// ADVを終了させる SM
	/// </summary>
	public static IEnumerator SmCloseEvent()
	{
		var sm = SearchMap.instance;
		yield return sm.CloseEvent();
	}

	/// <summary>
	/// コンソールの表示を更新する
	/// </summary>
	public static void SmUpdateConsole()
	{
		var searchMap = SearchMap.instance;
		searchMap.UpdateInterface();
	}

	/// <summary>
	/// オブジェクトのアクションを追加
	/// </summary>
	public static void SmAddObjectAction(string message, string label, int ticket)
	{
		var searchMap = SearchMap.instance;
		searchMap.mInterface.AddObjectAction(message, label, ticket);
	}

	/// <summary>
	/// シーン内にあるオブジェクトを指定し、オブジェクトが持つアクションを更新する
	/// </summary>
	public static bool SmUpdateActionList(string gameObjectName)
	{
		var searchMap = SearchMap.instance;
		return searchMap.mInterface.UpdateActionList(gameObjectName);
	}

	/// <summary>
	/// アクションリストをクリア
	/// </summary>
	public static void SmClearActionList()
	{
		var searchMap = SearchMap.instance;
		searchMap.mInterface.ClearActionList();
	}

	/// <summary>
	/// 攻略ギアの利用可能チェック
	/// </summary>
	public static void SmUpdateSrGearStatus()
	{
		var searchMap = SearchMap.instance;
		searchMap.mInterface.UpdateSrGearStatus();
	}

	/// <summary>
	/// ミニメッセージから会話に切り替える
	/// </summary>
	public static void SmTalkCharactor(string name, bool isConnecting)
	{
		var searchMap = SearchMap.instance;
		if (searchMap == null) {
			return;
		}
		if (isConnecting) {
			// isConnecting chooses between the Connecting and Conversation types of the mini
			// message, and the name is then written as its text.
			searchMap.mInterface.miniMessage.type = SearchMapMiniMessage.Type.Connecting;
		}
		else {
			searchMap.mInterface.miniMessage.type = SearchMapMiniMessage.Type.Conversation;
		}
		searchMap.mInterface.miniMessage.text = name;
	}

	//	ADVキャラクター関係
	/// <summary>
	/// イベント側からキャラクターの座標設定
	/// </summary>
	public static void AdvDefPosition(string name, UnityEngine.Vector3 position)
	{
		// Character definitions go through static members of SearchMapAdvCharactor rather than
		// through Adv.instance.
		SearchMapAdvCharactor.SetCharacterPosition( name, position);
	}
	/// <summary>
	/// キャラクターのデータ登録
	/// </summary>
	public static void AdvDefCharacter(string name, string face, string fileName, LuaFunction judge = null)
	{
		SearchMapAdvCharactor.SetCharacterFileName( name, face, fileName, judge);
	}
	/// <summary>
	/// イベント側からキャラクター表示
	/// </summary>
	public static IEnumerator AdvShowCharacter(string name, string face, string position, float alpha = 1f)
	{
		var adv = Adv.instance;
		// These return Adv's enumerators directly instead of yielding them, so the work advances
		// only as the caller steps it.
		return adv.Entry( name, face, position, alpha, false);
	}
	/// <summary>
	/// イベント側からキャラクター複数表示
	/// </summary>
	public static IEnumerator AdvShowCharacters(string[] names, string[] faces, string[] positions)
	{
		var adv = Adv.instance;
		return adv.ShowCharacters( names, faces, positions);
	}
	/// <summary>
	/// イベント側からキャラクター非表示
	/// </summary>
	public static IEnumerator AdvExitCharacter(string name, string position)
	{
		var adv = Adv.instance;
		return adv.Exit( name, position);
	}
	/// <summary>
	/// イベント側からキャラクター移動
	/// </summary>
	public static IEnumerator AdvMoveCharacter(string name, string position)
	{
		var adv = Adv.instance;
		return adv.Move( name, position);
	}
	/// <summary>
	/// イベント側からキャラクター再生
	/// </summary>
	public static void AdvPlayCharactor(string name, string state)
	{
		var adv = Adv.instance;
		adv.Play(name, state);
	}
	/// <summary>
	/// イベント側からキャラクター状態待ち
	/// </summary>
	public static IEnumerator AdvWaitCharacterState(string name, string state)
	{
		var adv = Adv.instance;
		yield return adv.WaitState( name, state);
	}
	/// <summary>
	/// イベント側からキャラクターオブジェクトを取得
	/// </summary>
	public static GameObject AdvGetCharacterObject(string name)
	{
		var adv = Adv.instance;
		return adv.GetGameObject( name);
	}

	/// <summary>
	/// キャラクターの非アクティブカラー調整
	/// </summary>
	public static void AdvCharacterInactiveColor(Color color)
	{
		SearchMapAdvCharactor.characterInactiveColor = color;
	}

	/// <summary>
	/// キャラクターの非アクティブカラーを戻す
	/// </summary>
	public static void AdvCharacterResetInactiveColor()
	{
		SearchMapAdvCharactor.characterInactiveColor = UnityEngine.Color.gray;
	}

	public static LuaTable MakeRoot(double cx, double cy, double tx, double ty)
	{
		return new LuaTable( m.lua.luaState);
	}

	/// <summary>
	/// キャラクターイベント読み込み
	/// </summary>
	public static IEnumerator SmLoadCharactorEvent(string name)
	{
		var assetBundleName = "SearchMap/Data/CharEvent";
		// Missing event assets are skipped without error. Otherwise the TextAsset is loaded from
		// the fixed bundle and its text run as Lua under the chunk name name.lua, for example
		// ev01.lua, which Lua uses in error messages. Empty text is not run.
		if (!ResourceCtl.instance.Exist( assetBundleName, name)) {
			yield break;
		}
		yield return ResourceCtl.instance.LoadAssetBundleAssetAsync<TextAsset>( assetBundleName, name, (TextAsset textAsset)=>{
			if (textAsset != null && !string.IsNullOrEmpty(textAsset.text)) {
				m.lua.luaState.doString( textAsset.text, name + ".lua");
			}
		}).ToObservable().StartAsCoroutine();
	}

	/// <summary>
	/// DataWindow の表示
	/// </summary>
	public static IEnumerator DtShow(string name, bool disableDetail)
	{
		var dataScene = SearchMapScenes.Data.SearchMapData.instance;
		if (dataScene != null) {
			main.UnlockEventSystem();
			// disableDetail is inverted before it is passed, so false asks ShowSimpleAsync for
			// detail.
			yield return dataScene.ShowSimpleAsync(name, !disableDetail);
			main.PopLockEventSystem();
		}
	}

	/// <summary>
	/// DataWindow の詳細データ表示
	/// </summary>
	public static IEnumerator DtShowDetail(string name)
	{
		var searchMap = SearchMap.instance;
		if (searchMap == null) {
			yield break;
		}
		// Does not open the window: the inner enumerator is added to onSearchStartEnumerator and
		// this coroutine ends. With no SearchMap nothing is added.
		searchMap.onSearchStartEnumerator.Add( DtShowDetailInner(name));
	}
	public static IEnumerator DtShowDetailInner(string name)
	{
		var dataScene = SearchMapScenes.Data.SearchMapData.instance;
		if (dataScene != null) {
			main.UnlockEventSystem();
			yield return dataScene.ShowAsync(name, true, null);
			main.PopLockEventSystem();
		}
	}
	public static IEnumerator DtCloseDetail()
	{
		var dataScene = SearchMapScenes.Data.SearchMapData.instance;
		if (dataScene != null) {
			// Only requests the close; the coroutine ends without waiting for it.
			dataScene.RequestClose();
		}
		yield break;
	}

	/// <summary>
	/// ビット or
	/// </summary>
	public static int bit32bor(int a, int b)
	{
		// These work on 32-bit signed ints: bit32bor(5, 3) is 7 and bit32band(5, 3) is 1.
		return a | b;
	}

	/// <summary>
	/// ビット and
	/// </summary>
	public static int bit32band(int a, int b)
	{
		return a & b;
	}
	
	/// <summary>
	/// 左シフト
	/// </summary>
	public static int bit32lshift(int value, int shift) {
		// A positive shift moves left, and a negative one moves right by -shift keeping the sign:
		// (8, 3) gives 64, (8, -2) gives 2, (-8, -1) gives -4. C# uses only the low five bits of
		// the count, so a shift of 33 acts as 1.
		if (shift == 0) { return value; }
		else if (0 < shift) { return value << shift; }
		else { return value >> -shift; }
	}

	/// <summary>
	/// Thrown by SmInput and SmHighLight when the UI they need is missing.
	/// </summary>
	public class BreakLuaException : System.Exception
	{
		public BreakLuaException()
		{
		}
	}

	/// <summary>
	/// ランクアップ判定
	/// </summary>
	public static bool SmResultIsRankup()
	{
		var result = SearchMapScenes.SearchMapResult.instance;
		// False when there is no result scene.
		if (result == null) {
			return false;
		}
		return result.isRankup;
	}

	/// <summary>
	/// バックログにメッセージ入れる
	/// </summary>
	public static void BlEntryMessage(string message)
	{
		BackLog backLog = BackLog.instance;
		backLog.EntryMessage(message);
	}

	/// <summary>
	/// 各キャラのADVでのバックログにメッセージ入れる
	/// </summary>
	public static void BlEntryAdvMessage(string name, string message)
	{
		BackLog backLog = BackLog.instance;
		backLog.EntryAdvMessage(name, message);
	}


	/// <summary>
	/// ADVでのバックログに選択肢を入れる
	/// </summary>
	public static void BlEntryAdvChoice(string message)
	{
		BackLog backLog = BackLog.instance;
		backLog.EntryChoice( message);
	}

	/// <summary>
	/// システム時間操作
	/// </summary>
	public static void TimeSend(int addTime)
	{
		var searchMap = SearchMap.instance;
		// The header watch turns by -30 degrees per unit of addTime, relative to its current
		// angle, over 0.4 s: addTime 3 turns it -90 degrees and 12 a full turn, and FastBeyond360
		// lets it pass 360. The time zone is updated at once, not after the tween.
		var watch = searchMap.mInterface.childDict["header_watch"];
		watch.DORotate( new Vector3(0f, 0f, -30*addTime), 0.4f, RotateMode.FastBeyond360).SetEase( Ease.InOutBack).SetRelative();
		searchMap.mInterface.UpdateTimeZone();
	}

	/// <summary>
	/// イベント再生
	/// </summary>
	public static IEnumerator EchoCallEvent(string eventName)
	{
		// Opens EchoScene through sceneCtl.Call with the event name as its only parameter and
		// waits for the call's observable to finish.
		yield return main.sceneCtl.Call(null, "EchoScene", new Dictionary<string, object>{
			{"eventName", eventName},
		}).StartAsCoroutine();
	}

	/// <summary>
	/// Echoシーンにオブジェクトを配置
	/// </summary>
	public static IEnumerator EchoEntryObject(string id, string assetBundleName, string layerName, LuaFunction compLuaFunc)
	{
		var echoScene = EchoScene.instance;
		// Same callback contract as SmEntryCustomObject, but the object is placed through
		// EchoScene.instance.
		yield return echoScene.EntryObject( id, assetBundleName, (Transform partsRoot) => {
			if (partsRoot == null) {
				compLuaFunc.call((object[])null);
			}
			else {
				if (!string.IsNullOrEmpty( layerName)) {
					partsRoot.GetComponent<PrefabRootObject>().SetSortingLayerName( layerName);
				}
				compLuaFunc.call(partsRoot.gameObject);
			}
		}, null).ToObservable().StartAsCoroutine();
	}
	public static GameObject EchoGetObject(string id)
	{
		var echoScene = EchoScene.instance;
		return echoScene.GetObject( id);
	}

	/// <summary>
	/// HexColor2Color
	/// </summary>
	public static UnityEngine.Color HexColor2Color(string hexColor)
	{
		Color color;
		// A # is added in front, so Lua passes bare hex: ff8000 is parsed as #ff8000, orange at
		// full alpha.
		ColorUtility.TryParseHtmlString("#"+hexColor, out color);
		return color;
	}
}
