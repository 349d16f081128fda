/*
 * Roots a group of scene objects: childDict caches the transforms under it by name, and
 * GetComponentDict builds and keeps one name-to-component map per type from it. Roots nested under
 * another root remove their entries from its maps before a rename or reparent, and add them back
 * afterwards. The maps drive bulk changes to sorting, scene offset, material color and alpha, and
 * layer, and Dispose tears everything down.
 */
using SLua;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UniRx;
using UniRx.Diagnostics;
using UniRx.Triggers;
using System.Reflection;
using static SceneCtl;

//シーンファイル配下オブジェクトの起点となる基礎オブジェクト
[CustomLuaClass]
public class RootObjectBase : MonoBehaviour, IDisposable
{
	/// <summary>
	/// Set once by Dispose; a parent root that is disposed is skipped when children register or
	/// unregister.
	/// </summary>
	protected bool isDisposed { get; private set; }

	public delegate void OnDisposeHandler();
	public OnDisposeHandler onDispose;

	public RootObjectBase parentRootObject;
	private Transform oldParent;
	private string oldName;

	public string assetBundleName;
	public string assetName;

	private Dictionary<string, Transform> mChildDict;
	public Dictionary<string, Transform> childDict
	{
		get
		{
			if (!ReferenceEquals(mChildDict, null))
			{
				return mChildDict;
			}

			mChildDict = this.transform.GetChildDict();
			return mChildDict;
		}
	}

	//大分類のクラスを格納する用途
	//例 : Texture渡しのシーンでRendererをスクリプトのフィールドでやり取りする場合
	//タイプがRendererで、要素に配下のRenderer名、値にRendererを入れる
	private Dictionary<System.Type, object> mComponentDict = new Dictionary<System.Type, object>();

	private SceneOffset mSceneOffset;
	public SceneOffset sceneOffset
	{
		get
		{
			if (null == mSceneOffset)
			{
				mSceneOffset = SceneOffset.Zero();
			}

			return mSceneOffset;
		}
		protected set
		{
			mSceneOffset = value;
		}
	}

	//ソーティングレイヤのIndex(デフォルトは0) ディバイドして描画順をコントロールしている
	//ルートオブジェクトのスクリプトだが、配下のオブジェクトは全てここで設定された数値を
	//使うので、ツリーの1番上に置く方針とする
	[SpriteSortingLayer]
	public int spriteSortingLayer;
	public SortingGroup sortingGroup;

	/// <summary>
	/// Called through main.TryAction only when renderers are updated one by one, that is, when no
	/// SortingGroup is set.
	/// </summary>
	public static System.Action<RootObjectBase> onUpdateSortingLayer;
	public static System.Action<RootObjectBase, string> onSetSortingLayerName;

	void Awake()
	{
		// Registers with the nearest root above under the current name and parent; a null name
		// keeps the name.
		Setup(null, transform.parent, false);
	}

	void Start()
	{
		sortingGroup = GetComponent<SortingGroup>();

		UpdateSortingLayer();
	}

	void OnValidate()
	{
		UpdateSortingLayer();
		// Color is reapplied only after renderer colors have been captured, so validation alone
		// never takes the snapshot.
		if (null != rendererDict)
		{
			SetMaterialColor(mMaterialColor);
		}
	}

	void OnDestroy()
	{
		Dispose();
	}

	public virtual void Dispose()
	{
		// Returns on repeat calls, such as from OnDestroy after Destroy below, and for destroyed
		// objects.
		if (null == this || isDisposed)
		{
			return;
		}
		isDisposed = true;

		if (null != onDispose)
		{
			onDispose();
			onDispose = null;
		}

		//配下のルートオブジェクトも破棄
		foreach (var pair in GetComponentDict<RootObjectBase>())
		{
			if (pair.Value != this)
			{
				// Nested roots are disposed while this object's maps still exist; this object is
				// skipped if it appears in its own map.
				pair.Value.Dispose();
			}
		}

		if (null != parentRootObject)
		{
			// Must run before the link is dropped, because it reaches the parent's maps through
			// parentRootObject.
			RemoveReferenseFromParent();
			parentRootObject = null;
		}

		if (null != mComponentDict)
		{
			mComponentDict.Clear();
			mComponentDict = null;
		}

		ReleaseAssetBundle();

		if (null != mChildDict)
		{
			mChildDict.Clear();
			mChildDict = null;
		}

		if (Application.isPlaying && null != gameObject)
		{
			Destroy(gameObject);
		}
	}

	public void RelateToAssetBundle(string assetBundleName, string assetName)
	{
		if (ResourceCtl.instance.RelateToAssetBundle(this, assetBundleName, assetName))
		{
			this.assetBundleName = assetBundleName;
			this.assetName = assetName;
		}
	}

	public void Setup(string newName, Transform parent, bool worldPositionStays = false)
	{
		// Unregisters under the old name and parent first, then renames, reparents and registers
		// with the nearest root above.
		RemoveReferenseFromParent();
		if (!string.IsNullOrEmpty(newName))
		{
			this.name = newName;
		}
		oldName = this.name;
		oldParent = parent;
		transform.SetParent(parent, worldPositionStays);
		parentRootObject = transform.GetComponentInParentWithoutSelf<RootObjectBase>();
		EntryReferenseFromParent();
	}

	public static void SetParent(Transform self, Transform parent, bool worldPositionStays = true)
	{
		var root = self.GetComponent<RootObjectBase>();
		if (null == root)
		{
			self.SetParent(parent, worldPositionStays);
		}
		else
		{
			root.SetParent(parent, worldPositionStays);
		}
	}
	public void SetParent(Transform parent, bool worldPositionStays)
	{
		if (oldParent == parent)
		{
			return;
		}
		RemoveReferenseFromParent();
		transform.SetParent(parent, worldPositionStays);
		parentRootObject = transform.GetComponentInParentWithoutSelf<RootObjectBase>();
		EntryReferenseFromParent();
		oldParent = parent;
	}
	public void SetName(string newName)
	{
		if (oldName == newName)
		{
			return;
		}
		// The parent maps are keyed by name, so the old entry must be removed before the name
		// changes.
		RemoveReferenseFromParent();
		this.name = newName;
		EntryReferenseFromParent();
		oldName = this.name;
	}
	//親に自身の参照情報を削除依頼
	private void RemoveReferenseFromParent()
	{
		if (null == parentRootObject || parentRootObject.isDisposed)
		{
			return;
		}

		//自身削除
		parentRootObject.childDict.Remove(name);
		// Each cached map is a Dictionary<string, T> for a different T, so the non-generic
		// IDictionary lets one loop remove the name from all of them.
		foreach (var pair in parentRootObject.mComponentDict)
		{
			((IDictionary)pair.Value).Remove(name);
		}
	}
	//親に自身の参照情報を追加依頼
	private void EntryReferenseFromParent()
	{
		if (null == parentRootObject || parentRootObject.isDisposed)
		{
			return;
		}

		// A sibling already registered under the same name is overwritten.
		parentRootObject.childDict[name] = transform;
		// Only maps the parent has already built are updated, via reflection since their type is
		// known only at run time.
		foreach (var pair in parentRootObject.mComponentDict)
		{
			var type = pair.Key;
			var component = GetComponent(type);
			//nullの場合は親の辞書に自身の参照を格納しない
			if (null != component)
			{
				object dict = pair.Value;
				var t = dict.GetType();
				//Key = 自身のname, Value = 自身のComponent
				t.InvokeMember("Item",
				               BindingFlags.SetProperty,
				               null,
				               dict,
				               new object[] { this.name, component });
			}
		}
	}


	public void ApplySceneOffset(SceneOffset newSceneOffset)
	{
		var spanOrder = 0;
		Vector3 spanVector = Vector3.zero;
		//初期化時
		if (sceneOffset == null)
		{
			spanOrder = newSceneOffset.offsetOrderInLayer;
			spanVector = newSceneOffset.offsetPosition;
		}
		else
		{
			// Only the change from the stored offset is applied: stored order 10 and new order 15
			// add 5 to each sorting order.
			spanOrder = newSceneOffset.offsetOrderInLayer - sceneOffset.offsetOrderInLayer;
			spanVector = newSceneOffset.offsetPosition - sceneOffset.offsetPosition;
		}

		sceneOffset = newSceneOffset;
		transform.position += spanVector;
		rendererOrderInLayer += spanOrder;
	}

	//オブジェクト配下の表示順序を一律に設定
	public void UpdateSortingLayer()
	{
		//0の場合はインスペクター上で設定されていない場合は(story.scene以外の場合はプレハブからインスタンス時の指定)情報が無い可能性があるので、変更しない
		if (spriteSortingLayer != 0)
		{
			//SortingGroup配下Rendererが一律に変更されるので、グループが置かれている場合はグループの設定上書き
			if (sortingGroup != null)
			{
				sortingGroup.sortingLayerID = spriteSortingLayer;
			}
			else
			{
				//配下のレンダラーの描画レイヤー設定
				foreach (var pair in GetComponentDict<Renderer>())
				{
					var renderer = pair.Value;
					renderer.sortingLayerID = spriteSortingLayer;
				}
				main.TryAction(onUpdateSortingLayer, this);
			}
		}
	}

	//オブジェクト配下の表示レイヤーを一律に設定
	//spriteSortingLayerで上記と同じ表示レイヤー名が設定されているが、SortingGroupの関連でインスペクターでスクリプト配下にSortingGroupをセットする場合、RunTime用の複製物が作成されないため
	//文字列でのレイヤー設定を提供する必要がある
	public void SetSortingLayerName(string name)
	{
		if (sortingGroup != null)
		{
			sortingGroup.sortingLayerName = name;
			// Reads back the ID the group resolved from the name so spriteSortingLayer matches it.
			spriteSortingLayer = sortingGroup.sortingLayerID;
		}
		else
		{
			foreach (var pair in GetComponentDict<Renderer>())
			{
				var renderer = pair.Value;
				renderer.sortingLayerName = name;
				// Each renderer gets the same name, so the last ID read stands; with no renderers
				// spriteSortingLayer keeps its value.
				spriteSortingLayer = renderer.sortingLayerID;
			}
			main.TryAction(onSetSortingLayerName, this, name);
		}
	}

	//オブジェクト毎の配下の描画順の表示
	int mRendererOrderInLayer;
	public int rendererOrderInLayer
	{
		get
		{
			return mRendererOrderInLayer;
		}
		set
		{
			// Only the difference is added, keeping relative orders: going from 0 to 3 turns
			// orders 1 and 5 into 4 and 8.
			int diff = value - mRendererOrderInLayer;
			if (diff != 0)
			{
				//SortingGroup配下Rendererが一律に変更されるので、グループが置かれている場合はグループの設定上書き
				if (sortingGroup != null)
				{
					sortingGroup.sortingOrder += diff;
				}
				else
				{
					foreach (var pair in GetComponentDict<Renderer>())
					{
						var renderer = pair.Value;
						renderer.sortingOrder += diff;
					}
					foreach (var pair in GetComponentDict<Canvas>())
					{
						var canvas = pair.Value;
						canvas.sortingOrder += diff;
					}
				}
			}
			mRendererOrderInLayer = value;
		}
	}

	[SerializeField]
	private Color mMaterialColor = Color.white;
	public Color materialColor
	{
		get
		{
			return mMaterialColor;
		}
		set
		{
			if (mMaterialColor != value)
			{
				SetMaterialColor(value);
			}
		}
	}
	[SerializeField]
	private float mMaterialAlpha = 1;
	public float materialAlpha
	{
		get
		{
			return mMaterialAlpha;
		}
		set
		{
			if (materialAlpha != value)
			{
				SetMaterialAlpha(value);
			}
		}
	}

	//Rendererが未処理の場合、keepMaterialColorを働かす
	//Rendererの保存用法dictionaryに参照を格納
	//自身と直下のRenderer(キー名はRendererの名前で"ボード")に
	//別のマテリアルの色(値GetComponent<Renderer>().material.color)を保存
	Dictionary<Renderer, Color> rendererDict;

	//アルファ値だけを変更する関数
	public void SetMaterialAlpha(float alpha)
	{
		// The first color or alpha call snapshots each renderer's original color; every later tint
		// multiplies that snapshot, so tints don't compound.
		if (null == rendererDict)
		{
			KeepMaterialColor();
		}
		foreach (var pair in rendererDict)
		{
			var renderer = pair.Key;
			// Reading renderer.material gives the renderer its own material instance, so other
			// users of the shared material are not tinted.
			var material = renderer.material;
			var d = pair.Value;
			var c = material.color;
			// Only alpha changes: original alpha times color alpha times the new alpha, e.g. 1 ×
			// 0.5 × 0.4 = 0.2.
			c.a = d.a * mMaterialColor.a * alpha;
			material.color = c;
		}
		mMaterialAlpha = alpha;
	}
	//アルファ値（以外）を変更する関数
	public void SetMaterialColor(Color color)
	{
		if (null == rendererDict)
		{
			KeepMaterialColor();
		}
		var mulColor = color;
		// Folds the current alpha into the tint so both setters agree: original alpha 0.8, tint
		// alpha 1 and materialAlpha 0.5 give 0.4.
		mulColor.a = mulColor.a * mMaterialAlpha;
		foreach (var pair in rendererDict)
		{
			var renderer = pair.Key;
			var material = renderer.material;
			var d = pair.Value;
			//保存されていた値d(=変更前の表示色)に対し、alphaを適用する(=d*color)
			material.color = d * mulColor;
		}
		mMaterialColor = color;
	}

	public Color GetMulColor()
	{
		Color mulColor = mMaterialColor;
		mulColor.a = mulColor.a * mMaterialAlpha;
		return mulColor;
	}

	//色の変更する関数
	public IEnumerator ColorAsync(Color color, float time)
	{
		var finish = false;
		// Tweens the color through SetMaterialColor and yields one frame at a time until
		// OnComplete sets the flag.
		DOTween.To(() =>
				   {
					   return mMaterialColor;
				   },
				   (x) =>
				   {
					   SetMaterialColor(x);
				   }, color, time).OnComplete(() => finish = true);

		while (!finish)
		{
			yield return null;
		}
	}

	//使われている可能性のある全てのRendererを退避させて、元の色を保存する
	private void KeepMaterialColor()
	{
		// Keeps only renderers whose material has a _Color property, mapping each renderer to that
		// color as its original.
		rendererDict = this.GetComponentDict<Renderer>()
				.Where(pair => null != pair.Value.material
		                                  && (pair.Value.material.HasProperty("_Color")))
				   .Select(pair => pair.Value)
			.ToDictionary(renderer => renderer, renderer => renderer.material.color);

	}

	Tweener alphaTweener;
	public Tweener DOAlpha(float endValue, float duration, System.Action compAction = null)
	{
		if (null != alphaTweener)
		{
			// A running alpha tween is first sent to its end value, so only one alpha tween is
			// tracked at a time.
			alphaTweener.Complete();
			alphaTweener = null;
		}

		if (0 < duration)
		{
			alphaTweener = DOTween.To(() =>
					   {
				return mMaterialAlpha;
			},
				   (x) =>
				   {
				SetMaterialAlpha(x);
			}, endValue, duration)
					.OnComplete(
					() =>
					{
				alphaTweener = null;
				main.TryAction(compAction);
			});
		}
		else
		{
			// A zero or negative duration sets alpha at once, runs the action and returns null.
			SetMaterialAlpha(endValue);
			main.TryAction(compAction);
		}
		return alphaTweener;
	}
	public TweenerCore<Color, Color, ColorOptions> DOColor(Color endValue, float duration)
	{
		return DOTween.To(() =>
			{
			return mMaterialColor;
		},
				   (color) =>
				   {
			SetMaterialColor(color);
		}, endValue, duration);
	}

	//レイヤー変更がルートオブジェクトから配下のオブジェクトが置かれてるレイヤーを一律に変更する
	public void SetLayer(string layer)
	{
		SetLayer(LayerMask.NameToLayer(layer));
	}
	public void SetLayer(int layer)
	{
		gameObject.layer = layer;
		foreach (var transform in childDict.Values)
		{
			transform.gameObject.layer = layer;
		}
	}

	public bool IsPlaying()
	{
		// True as soon as any cached Animator or ParticleSystem is playing; false when none is,
		// including when both maps are empty.
		foreach (var pair in GetComponentDict<Animator>())
		{
			var animator = pair.Value;
			if (animator.IsPlaying())
			{
				return true;
			}
		}
		foreach (var pair in GetComponentDict<ParticleSystem>())
		{
			var particle = pair.Value;
			if (particle.isPlaying)
			{
				return true;
			}
		}
		return false;
	}

	//アニメーションが止まっているかチェックしてオブジェクトを削除する
	public void DestroyWhenAnimationEnds()
	{
		if (DestroyIsAnimationEnd())
		{
			return;
		}
		this.UpdateAsObservable()
		    .Subscribe(_ =>
				      {
					      DestroyIsAnimationEnd();
					  });
	}
	public bool DestroyIsAnimationEnd()
	{
		if (!IsPlaying())
		{
			Destroy(gameObject);
			return true;
		}
		return false;
	}

	public void ReleaseAssetBundle()
	{
		// Runs only while a bundle name is recorded and clears the names afterwards, so one
		// relation is unloaded once.
		if (!string.IsNullOrEmpty(assetBundleName))
		{
			Debug.Log(string.Format("OnDestroy:{0} {1}", assetBundleName, assetName ?? string.Empty));
			ResourceCtl.instance.UnloadAssetBundle(this);
			assetBundleName = null;
			assetName = null;
		}
	}

	//名前でComponentを探して辞書に登録
	public Dictionary<string, T> GetComponentDict<T>()
		where  T : UnityEngine.Component
	{
		object cached;
		// On a miss, scans childDict once and caches the map by type, keying components by their
		// transform's name.
		if (!mComponentDict.TryGetValue(typeof(T), out cached))
		{
			var dict = new Dictionary<string, T>();
			List<string>  removeKeyList = null;
			//transformはすべてchildDictを参照しているdictionary型 keyにgameObject名
			//type型が設定された際に上記のdictionary型を使って、目的のdictionary型を構築する
			foreach (var pair in childDict)
			{
				var t = pair.Value;
				if (t == null)
				{
					if (removeKeyList == null)
					{
						removeKeyList = new List<string>();
					}
					// Destroyed transforms are collected and removed after the loop, since
					// childDict can't change while it is enumerated.
					removeKeyList.Add(pair.Key);
					continue;
				}
				var c = t.GetComponent<T>();
				if (null != c)
				{
					dict[t.name] = c;
				}
			}
			if (null != removeKeyList)
			{
				foreach (var key in removeKeyList)
				{
					childDict.Remove(key);
				}
			}

			//componentDictに保存して置くので、子オブジェクトを名前で参照する必要がある場合はこの関数を使う
			//次回呼び出し時に子オブジェクトを再度走査しなくて良いようにしている
			mComponentDict[typeof(T)] = dict;
			cached = dict;
		}
		return cached as Dictionary<string, T>;
	}

	public T GetComponentInChildren<T>(string name)
		where  T : UnityEngine.Component
	{
		T value;
		// Looks up the cached map by name instead of searching the hierarchy; an unknown name
		// returns null.
		if (this.GetComponentDict<T>().TryGetValue(name, out value))
		{
			return value;
		}
		return null;
	}
}
