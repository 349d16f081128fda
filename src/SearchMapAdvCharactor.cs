/*
 * Shows, moves, fades and removes scene characters and one background, all as coroutines.
 * Character prefabs come from the "Char" asset bundle and the background from the "Bg" bundle, and
 * both are placed under a shared root transform. Static tables, filled by script calls, map a name
 * and face to candidate file names (each with an optional Lua predicate) and map slot names to
 * coordinates. Per-instance tables hold live characters by name, loaded assets by file name, and
 * per-name offset and scale. Entry resolves a file name, loads the asset or reuses the cached one,
 * fades out whoever holds the same slot, then fades the character in and registers it only after
 * all of its streams finish. A priority list sets the draw order and the dimming: the latest entry
 * is drawn on top and lit, and the others take the inactive color.
 */
using System.Linq;
using UniRx;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Adv用のキャラクターの表示を管理するクラス
/// </summary>
public class SearchMapAdvCharactor : IDisposable
{
    /** キャラのAssetBundle名 */
    private static readonly string characterAssetBundleName = "Char";

    /// <summary>デフォルトの非表示時カラー</summary>
    public static Color characterInactiveColor = Color.gray;

    /// <summary>
    /// キャラ表示のためのレイヤー
    /// </summary>
    public SearchMapAdvCharactor(string rootGameObjectName = "AdvCharacter", string sortingLayerName = "CHARACTOR")
    {
        this.sortingLayerName = sortingLayerName;
        
        // The leading "/" limits GameObject.Find to root-level objects, so instances built with
        // the same name share one root; a new empty root is created only when none exists.
        var rootGameObject = GameObject.Find("/" + rootGameObjectName);
        if (rootGameObject == null)
        {
            rootGameObject = new GameObject(rootGameObjectName);
        }
        this.rootTransform = rootGameObject.transform;
        // Reset returns rootTransform to this default root.
        this.rootTransformDefault = this.rootTransform;
    }

    /// <summary>
    /// The given root is also the default root that Reset returns to.
    /// </summary>
    public SearchMapAdvCharactor(Transform rootTransform, string sortingLayerName = "CHARACTOR")
    {
        this.sortingLayerName = sortingLayerName;
        this.rootTransform = rootTransform;
        this.rootTransformDefault = rootTransform;
    }

    /// <summary>
    /// Affects only objects placed afterwards: characters take the value in Initialize and
    /// UpdatePosition, and backgrounds take it in EntryBgAsync.
    /// </summary>
    public void SetLayer(string layerName)
    {
        this.layer = LayerMask.NameToLayer(layerName);
    }

    /// <summary>
    /// Layer for non-UI characters and for the background; each instance starts on Unity's Default
    /// layer.
    /// </summary>
    int mLayer = LayerMask.NameToLayer("Default");

    public int layer
    {
        get
        {
            return mLayer;
        }
        set
        {
            if (mLayer != value)
            {
                mLayer = value;
            }
        }
    }

    /// <summary>
    /// Sorting layer given to characters and the background; characters with the 'u' attribute
    /// switch to "UI01" in UpdatePosition instead.
    /// </summary>
    private string sortingLayerName;

    public Transform rootTransform { get; set; }

    public Transform rootTransformDefault { get; internal set; }

    public void Dispose()
    {
        Reset();
        this.ReleaseAllAssetBundles();
    }

    /// <summary>
    /// Characters are destroyed at once with no fade, then the background and customizations are
    /// dropped and the root is restored. Loaded assets stay cached; only Dispose releases them.
    /// </summary>
    public void Reset()
    {
        characterInactiveColor = Color.gray;
        this.characterStreamList.Clear();
        ResetCharacter();
        this.ResetBg();
        ResetCharacterCustomize();
        this.rootTransform = this.rootTransformDefault;
    }
    

    /// <summary>
    /// Empties the priority list as well as the dictionary, so UpdateCharacterPriority never
    /// reaches a destroyed character after a reset.
    /// </summary>
    public void ResetCharacter()
    {
        foreach (var characterValue in characterDict)
        {
            var character = characterValue.Value;
            character.Dispose();
        }

        characterDict.Clear();
        characterPriorityList.Clear();
        
    }

    /// <summary>
    /// 全てのキャラクターを非表示にします
    /// </summary>
    public IEnumerator Close()
    {
        var fadeTime = CharacterObject.fadeTime;
        // This stream list is also used by ShowCharacters; anything left in it from an earlier
        // batch is dropped here.
        characterStreamList.Clear();

        // フェードアウト後にCharacterObjectを削除
        foreach (var characterValue in characterDict)
        {
            var character = characterValue.Value;
            // Observables made by ToObservable only start when WhenAll is subscribed below, so the
            // dictionary removals they perform cannot disturb this loop.
            characterStreamList.Add(FadeOutAndRemoveCharacterAsync(character, character.position).ToObservable());
        }

        // With no character and no background, the reset runs at once and no frame is spent
        // waiting.
        if (characterStreamList.Count == 0 && !isBgEntried)
        {
            this.Reset();
            yield break;
        }

        // 背景のフェードアウト
        characterStreamList.Add(FadeOutBgAsync(fadeTime).ToObservable());

        //フェードアウト完了を待つ
        yield return characterStreamList
            .WhenAll()
            .StartAsCoroutine();
        
        // Runs after every fade has completed, so the characters removed by the fades and the
        // background cleared by FadeOutBgAsync are already gone when state is wiped.
        this.Reset();
    }

    #region アセットバンドル管理

    /// <summary>
    /// ロードしているAssetBundleを解放する、
    /// </summary>
    public void ReleaseAllAssetBundles()
    {
        // Each cached asset unloads its bundle entry through ResourceCtl; the cache is then
        // cleared, so the next Entry loads the asset again.
        foreach (var characterValue in assetCharacterDict)
        {
            var characterAsset = characterValue.Value;
            characterAsset.Dispose();
        }
        assetCharacterDict.Clear();
    }
    #endregion

    /// <summary>
    /// One candidate file for a name/face key; a null judge means the candidate always applies.
    /// </summary>
    class CharacterFileName
    {
        public string fileName;
        public SLua.LuaFunction judge;
    }
    /// <summary>
    /// Static, so registrations are shared by every instance and survive Reset; registering the
    /// same key again appends a candidate and does not replace the earlier one.
    /// </summary>
    static Dictionary<string, List<CharacterFileName>> characterFileNameDict = new Dictionary<string, List<CharacterFileName>>();

    /// <summary>
    /// The key comes from GetAssetDictionaryKey: name "A" with face "smile" is stored under
    /// "A_smile", and an empty face is stored under "A".
    /// </summary>
    public static void SetCharacterFileName(string name, string face, string fileName, SLua.LuaFunction judge)
    {
        var assetKey = GetAssetDictionaryKey(name, face);
        List<CharacterFileName> fileNameList;
        if (!characterFileNameDict.TryGetValue(assetKey, out fileNameList))
        {
            fileNameList = new List<CharacterFileName>();
            characterFileNameDict[assetKey] = fileNameList;
        }
        fileNameList.Add(new CharacterFileName() { fileName = fileName, judge = judge } );
    }

    /// <summary>
    /// The exact name_face list is tried first, and then the bare-name list when a face was given.
    /// If the exact key exists but no candidate passes, null is returned without trying the bare
    /// name. Entry treats null as "dim everyone, show nothing".
    /// </summary>
    public static string GetCharacterFileName(string name, string face)
    {
        var assetKey = GetAssetDictionaryKey(name, face);
        List<CharacterFileName> fileNameList;

        // 表情付きがあったらそっち
        if (characterFileNameDict.TryGetValue(assetKey, out fileNameList))
        {
            return GetCharacterFileNameInner(fileNameList);
        }

        // 無かったら表情なし
        if (!string.IsNullOrEmpty(face))
        {
            assetKey = GetAssetDictionaryKey(name, string.Empty);
            if (characterFileNameDict.TryGetValue(assetKey, out fileNameList))
            {
                return GetCharacterFileNameInner(fileNameList);
            }
        }

        return null;
    }
    private static string GetAssetDictionaryKey(string name, string face)
    {
        if (string.IsNullOrEmpty(face))
        {
            // 表情なしはキャラ名だけ
            return name;
        }
        else
        {
            // 表情付きはキャラ名＋表情名
            return name + "_" + face;
        }
    }

    /// <summary>
    /// Every candidate is checked in registration order, and the last one that passes wins. For
    /// example, [x (no judge), y (judge false), z (judge true)] gives "z". The Lua result is cast
    /// to bool, so a judge must return a boolean.
    /// </summary>
    static string GetCharacterFileNameInner(List<CharacterFileName> fileNameList)
    {
        string fileName = null;

        for (int i = 0; i < fileNameList.Count; i++)
        {
            var characterFileName = fileNameList[i];
            if ((characterFileName.judge == null) || (bool)characterFileName.judge.call())
            {
                fileName = characterFileName.fileName;
            }
        }

        return fileName;
    }
    
    /// <summary>
    /// Static map from slot name (attributes stripped) to local position under the root; shared by
    /// all instances and not cleared by Reset.
    /// </summary>
    static Dictionary<string, Vector3> characterPositionDict = new Dictionary<string, Vector3>();
    
    public static void SetCharacterPosition(string name, Vector3 position)
    {
        characterPositionDict[name] = position;
    }

    /// <summary>
    /// A slot name that was never registered resolves to the origin and raises no error.
    /// </summary>
    private Vector3 GetCharacterPosition(string position)
    {
        Vector3 p;
        if (!characterPositionDict.TryGetValue(position, out p))
        {
            return Vector3.zero;
        }
        return p;
    }

    #region キャラのアセット管理

    /// <summary>
    /// キャラクターをアセットバンドルから読み込む
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="compFunc"></param>
    /// <returns></returns>
    private IEnumerator LoadCharacterAsset(string fileName, Action<CharacterAsset> compFunc)
    {
        // The callback caches the asset under its file name before calling compFunc, so the next
        // Entry with this file skips loading.
        yield return ResourceCtl.instance.LoadAssetBundleAssetAsync<GameObject>(characterAssetBundleName, fileName, gameObject =>
        {
            var characterAsset = new CharacterAsset()
            {
                assetBundleName = characterAssetBundleName,
                assetName = fileName,
                original = gameObject
            };
            assetCharacterDict[fileName] = characterAsset;
            compFunc(characterAsset);
        });
    }

    /// <summary>
    /// Cache entry that keeps the prefab together with the bundle and asset names needed to unload
    /// it.
    /// </summary>
    class CharacterAsset : IDisposable
    {
        public string assetBundleName;
        public string assetName;
        public GameObject original;

        /// <summary>
        /// 破棄
        /// </summary>
        public void Dispose()
        {
            original = null;

            // The names are nulled after unloading, so a second Dispose does not unload again.
            if (assetBundleName != null)
            {
                ResourceCtl.instance.UnloadAssetBundle(assetBundleName, assetName);

                this.assetBundleName = null;
                this.assetName = null;
            }
        }
    }

    #endregion

    #region キャラ管理

    /// <summary>
    /// Keyed by character name, so only one instance per name is registered; a new instance is
    /// added only after its entry streams complete.
    /// </summary>
    Dictionary<string, CharacterObject> characterDict = new Dictionary<string, CharacterObject>();
    List<IObservable<UniRx.Unit>> characterStreamList = new List<IObservable<UniRx.Unit>>();
    /// <summary>
    /// Draw order list: the last element is drawn on top, with order 0, and each earlier one is
    /// placed 100 lower.
    /// </summary>
    List<CharacterObject> characterPriorityList = new List<CharacterObject>();

    /// <summary>
    /// Keyed by file name; characters with different names can share one loaded prefab.
    /// </summary>
    Dictionary<string, CharacterAsset> assetCharacterDict = new Dictionary<string, CharacterAsset>();

    /// <summary>
    /// One character on screen, with its instance and its slot string; the slot string keeps its
    /// trailing attribute letters.
    /// </summary>
    class CharacterObject : IDisposable
    {
        /** 名前 */
        public string name;
        /** 顔 */
        public string face;
        /** 配置場所 */
        public string position;

        /** ファイル名 */
        public string fileName;

        /** オーナー */
        public SearchMapAdvCharactor adv;

        /** 表示色操作のロック */
        public bool colorLock = false;

        /** ゲームオブジェクト */
        public GameObject gameObject { get; protected set; }
        /** PrefabRoot */
        public PrefabRootObject prefabRoot { get; protected set; }
        /** Animator */
        public Animator animator { get; protected set; }

        public string GetPositionOnly()
        {
            return SearchMapAdvCharactor.GetPositionOnly(position);
        }

        /// <summary>
        /// キャラクター作成
        /// </summary>
        public void Initialize(SearchMapAdvCharactor adv, string name, string face, string position, GameObject original)
        {
            // An empty slot falls back to a fixed default slot name, which lands at the origin
            // unless SetCharacterPosition registered it.
            if (string.IsNullOrEmpty(position))
            {
                position = "中央";
            }

            this.name = name;
            this.face = face;
            this.position = position;
            this.adv = adv;

            // Resolves the file name again here, so Lua judges run a second time.
            this.fileName = GetCharacterFileName(name, face);

            gameObject = UnityEngine.Object.Instantiate(original);
            // Passing false keeps the prefab's local transform values relative to the new parent.
            gameObject.transform.SetParent(adv.rootTransform, false);
            prefabRoot = gameObject.GetComponent<PrefabRootObject>();

            // Time 0 applies scale, flip and position at once instead of tweening them.
            UpdatePosition(position, 0f);
            
            if (prefabRoot != null)
            {
                // レイヤー操作
                prefabRoot.SetSortingLayerName(adv.sortingLayerName);
                prefabRoot.SetLayer(adv.layer);
            }

            animator = gameObject.GetComponent<Animator>();
            if (animator != null)
            {
                // The face string doubles as the Animator state name; it plays from normalized
                // time 0 on whichever layer holds that state.
                animator.Play(face, -1, 0f);
            }

            // Starts fully transparent; the FadeInAsync that the callers start raises the alpha
            // afterwards.
            prefabRoot.SetMaterialAlpha(0f);
        }

        /// <summary>
        /// A trailing run of 'u' and 'r' letters holds the attributes: "leftr" places at "left" and
        /// flips, and "leftu" moves to the UI layer. Returns the move tween when time &gt; 0, and
        /// null when time is 0.
        /// </summary>
        private Tween UpdatePosition(string position, float time)
        {
            bool isFlipX = false;
            bool isUI = false;

            string attribute;
            position = GetPositionAndAttribute(position, out attribute);

            if (0 <= attribute.IndexOf('r'))
            {
                isFlipX = true;
            }

            if (0 <= attribute.IndexOf('u'))
            {
                isUI = true;
            }

            //レイヤー変化
            int newLayer;
            string newSortingLayerName;
            if (isUI)
            {
                newLayer = LayerMask.NameToLayer("UI");
                newSortingLayerName = "UI01";                
            }
            else
            {
                newLayer = adv.layer;
                newSortingLayerName = adv.sortingLayerName;
            }
            // Layer and sorting layer change only when the object's current layer differs, so the
            // sorting layer is updated only together with a layer switch.
            if (gameObject.layer != newLayer)
            {
                prefabRoot.SetLayer(newLayer);
                prefabRoot.SetSortingLayerName(newSortingLayerName);
            }

            // 位置調整
            var customize = adv.GetCharacterCustomize(name);

            // X is made positive before an 'r' negates it, so the flip does not compound with a
            // negative configured scale: (-2,2,1) gives x = -2 with 'r' and x = 2 without it.
            Vector3 newScale = customize.scale;
            newScale.x = Mathf.Abs(newScale.x);
            if (isFlipX)
            {
                newScale.x = -newScale.x;
            }

            // The slot position from the static table, plus this character's customized offset.
            Vector3 newPosition = adv.GetCharacterPosition(position) + customize.offsetPosition;

            if (time == 0)
            {
                gameObject.transform.localScale = newScale;
                gameObject.transform.localPosition = newPosition;
                return null;
            }
            else
            {
                // The scale tween runs alongside the move but is not returned; callers wait only
                // on the move tween.
                gameObject.transform.DOScale(newScale, time).SetEase(Ease.OutSine);
                return gameObject.transform.DOLocalMove(newPosition, time).SetEase(Ease.OutSine);
            }
        }

        /// <summary>
        /// 破棄
        /// </summary>
        public void Dispose()
        {
            // A null name is what isDisposed checks, and InactiveCharacter uses that to prune the
            // priority list.
            this.name = null;
            this.face = null;
            this.fileName = null;

            UnityEngine.Object.Destroy(gameObject);
        }

        /// <summary>
        /// 破棄済みか
        /// </summary>
        public bool isDisposed
        {
            get { return name == null; }
        }

        /// <summary>フェード時間</summary>
        public static float fadeTime
        {
            get
            {
                // While Message.skip is set, fades report 0, and the fade loops jump to their
                // final value after one frame.
                if (Message.skip) return 0;
                return 0.4f;
            }
        }

        /// <summary>
        /// Tweens to the given slot if one is passed, then interpolates alpha linearly from its
        /// current value on real time, so Time.timeScale does not slow it. A target alpha of 0
        /// returns at once and leaves the alpha unchanged. Example: 0 to 1 over 0.4s gives 0.25
        /// after 0.1s.
        /// </summary>
        public IEnumerator FadeInAsync(string position, float alpha)
        {
            if (!string.IsNullOrEmpty(position))
            {
                UpdatePosition(position, fadeTime);
            }

            if (alpha == 0)
            {
                yield break;
            }

            var startAlpha = prefabRoot.materialAlpha;
            var startTime = Time.realtimeSinceStartup;
            while (true)
            {
                // Yields before sampling, so even an instant fade takes one frame.
                yield return null;

                float time = Time.realtimeSinceStartup - startTime;
                if (fadeTime != 0 && time < fadeTime)
                {
                    SetMaterialAlpha(startAlpha + (alpha - startAlpha) * time / fadeTime);
                }
                else
                {
                    SetMaterialAlpha(alpha);
                    break;
                }
            }
        }

        /// <summary>
        /// Alpha is forced to 1 first whatever its current value, then falls linearly to 0; for
        /// example 0.3s into a 0.4s fade it is 0.25.
        /// </summary>
        public IEnumerator FadeOutAsync(string position)
        {
            if (!string.IsNullOrEmpty(position))
            {
                UpdatePosition(position, fadeTime);
            }
            SetMaterialAlpha(1f);
            var startTime = Time.realtimeSinceStartup;
            while (true)
            {
                yield return null; 
                float time = Time.realtimeSinceStartup - startTime;
                if (fadeTime != 0 && time < fadeTime)
                {
                    SetMaterialAlpha(1f - time / fadeTime);
                }
                else
                {
                    SetMaterialAlpha(0f);
                    break;
                }
            }
        }

        private void SetMaterialAlpha(float alpha)
        {
            prefabRoot.SetMaterialAlpha(alpha);
        }
        private void SetMaterialColor(Color color)
        {
            prefabRoot.SetMaterialColor(color);
        }

        /// <summary>
        /// Completes when the prefab root's own color coroutine completes.
        /// </summary>
        public IEnumerator ColorAsync(Color color, float time)
        {
            yield return prefabRoot.ColorAsync(color, time);
        }

        /// <summary>アニメーション</summary>
        public DG.Tweening.Tween tween { get; protected set; }

        /// <summary>
        /// The completion callback clears tween, and the loop polls it each frame. The stored
        /// position changes only once the move has ended, so during the move Entry and Move still
        /// see the old slot.
        /// </summary>
        public IEnumerator MoveAsync(string position, float moveTime)
        {
            if (string.IsNullOrEmpty(position)) yield break;

            tween = UpdatePosition(position, moveTime).SetEase(Ease.OutQuad).OnComplete(() =>
            {
                tween = null;
            });

            while (tween != null)
            {
                yield return null;
            }

            this.position = position;
        }

        public void Play(string state)
        {
            if (animator != null)
            {
                animator.Play(state, -1, 0);
            }
        }

        /// <summary>
        /// Compares the short name hash of the current state on Animator layer 0; if that state is
        /// not current, it waits one frame and returns without checking again.
        /// </summary>
        public IEnumerator WaitState(string state)
        {
            int hash = Animator.StringToHash(state);
            if (hash == animator.GetCurrentAnimatorStateInfo(0).shortNameHash)
            {
                yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Matches one or more trailing 'u' or 'r' characters, so a slot name that ends in either
    /// letter has that ending read as attributes.
    /// </summary>
    static Regex regexAttribute = new Regex(@"([ur]+)$");

    /// <summary>
    /// 表示場所と属性のみ切り出す
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    private static string GetPositionOnly(string position)
    {
        // Example: "rightur" yields the slot "right"; the attributes are discarded.
        var match = regexAttribute.Match(position);
        if (match.Success)
        {
            return position.Substring(0, match.Groups[1].Index);
        }
        return position;
    }

    /// <summary>
    /// 表示場所と属性を切り出す
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    private static string GetPositionAndAttribute(string position, out string attribute)
    {
        // With no match, attribute is set to the empty string and not null, so the IndexOf checks
        // in UpdatePosition stay valid.
        var match = regexAttribute.Match(position);
        if (match.Success)
        {
            attribute = match.Groups[1].Value;
            return position.Substring(0, match.Groups[1].Index);
        }
        attribute = string.Empty;
        return position;
    }

    /// <summary>
    /// Per-instance adjustments keyed by character name, cleared by Reset.
    /// </summary>
    Dictionary<string, CharacterCustomize> characterCustomizeDict = new Dictionary<string, CharacterCustomize>();

    /// <summary>
    /// キャラクターの調整値をクリア
    /// </summary>
    public void ResetCharacterCustomize()
    {
        characterCustomizeDict.Clear();
    }
    
    /// <summary>
    /// An existing entry is updated in place; characters already on screen pick up the new values
    /// the next time UpdatePosition runs for them.
    /// </summary>
    public void EntryCharacterCustomize(string name, Vector3 offsetPosition, Vector3 scale)
    {
        CharacterCustomize customize;
        if (!characterCustomizeDict.TryGetValue(name, out customize))
        {
            customize = new CharacterCustomize();
        }
        customize.offsetPosition = offsetPosition;
        customize.scale = scale;

        characterCustomizeDict[name] = customize;
    }

    /// <summary>
    /// Names without an entry share one static default (zero offset, unit scale);
    /// EntryCharacterCustomize always creates a new object and never writes to this default.
    /// </summary>
    private CharacterCustomize GetCharacterCustomize(string name)
    {
        CharacterCustomize customize;
        if (characterCustomizeDict.TryGetValue(name, out customize))
        {
            return customize;
        }
        return defaultChracterCustomize;
    }


    /// <summary>
    /// キャラクターの位置・スケールの調整値
    /// </summary>
    class CharacterCustomize
    {
        //1で人物が画面に収まるようにする
        public Vector3 offsetPosition = Vector3.zero;
        /// <summary>
        /// Only the magnitude of X is used; its sign comes from the 'r' attribute.
        /// </summary>
        public Vector3 scale = Vector3.one;
    }

    #region キャラ制御用デフォルト値
    static CharacterCustomize defaultChracterCustomize = new CharacterCustomize();
    #endregion

    /// <summary>
    /// キャラクターを表示
    /// </summary>
    public IEnumerator Entry(string name, string face, string position, float alpha, bool isColorLock = false)
    {
        // Lua is initialized lazily because GetCharacterFileName may call Lua judge predicates.
        if (!Adv.isInitializedLua)
        {
            // Luaスクリプトの初期化
            Adv.InitializeLua();
        }

        CharacterObject characterNext = null;
        // Each entry waits on its own streams, so entries run together by ShowCharacters keep apart.
        var streamList = new List<IObservable<UniRx.Unit>>();

        // キャラのファイル名を取得
        var fileName = GetCharacterFileName(name, face);
        // With no file resolved, every shown character is dimmed with no exemption, and the set of
        // characters stays as it was.
        if (fileName == null)
        {
            this.InactiveCharacter();
            yield break;
        }

        // キャラのアセットを取得
        CharacterAsset characterAsset;
        // Reuses the cached prefab; otherwise the load callback sets characterAsset before the
        // yield returns.
        if (!assetCharacterDict.TryGetValue(fileName, out characterAsset)) // モデル初期化
        { 
            yield return LoadCharacterAsset(fileName, delegate (CharacterAsset asset)
            {
                characterAsset = asset;
            });
        }
        GameObject original = characterAsset.original;

        CharacterObject character;

        // For a name already on screen, an empty slot means the character stays in its current
        // slot.
        if (characterDict.TryGetValue(name, out character))
        {
            // 同名キャラは位置変更
            if (string.IsNullOrEmpty(position))
            {
                position = character.position;
            }
        }

        { 
            // 同じ位置のキャラをフェードアウト
            var positionOnly = GetPositionOnly(position);
            // Any other character whose slot matches once attributes are stripped is faded out and
            // removed; "leftr" and "left" count as the same slot.
            foreach (var characterValue in characterDict)
            {
                var sameTarget = characterValue.Value;
                if (sameTarget.name == name) continue;
                if (sameTarget.GetPositionOnly() != positionOnly) continue;
                
                streamList.Add(FadeOutAndRemoveCharacterAsync(sameTarget, sameTarget.position).ToObservable());
            }
        }

        if (character != null)
        {
            character.colorLock = isColorLock;
            // For the same face, the existing object is moved and re-faded; FadeInAsync also
            // tweens to the slot, so both moves run together.
            if (character.face == face)
            {
                // 同名かつ表情一緒なら移動のみ
                streamList.Add(character.MoveAsync(position, CharacterObject.fadeTime).ToObservable());
                characterNext = character;
                streamList.Add(characterNext.FadeInAsync(position, alpha).ToObservable());
            }
            else
            {
                // 同名かつ表情違いなら置き換え
                characterNext = new CharacterObject();
                // For a different face, a fresh instance crossfades in while the old one fades
                // out. The old instance's removal deletes the name from the dictionary before
                // onResult below registers the new one.
                characterNext.Initialize(this, name, face, position, original);
                characterNext.colorLock = isColorLock;
                streamList.Add(characterNext.FadeInAsync(position, alpha).ToObservable());

                // 現在表示中のキャラを削除
                streamList.Add(FadeOutAndRemoveCharacterAsync(character, character.position).ToObservable());
            }
        }
        else
        {
            characterNext = new CharacterObject();
            characterNext.Initialize(this, name, face, position, original);
            characterNext.colorLock = isColorLock;
            streamList.Add(characterNext.FadeInAsync(position, alpha).ToObservable());
        }

        // 再描画順を構成
        UpdateCharacterPriority(characterNext);

        // Registration is deferred until all fades and moves complete; in the replace case this
        // ordering keeps the old instance's removal from erasing the new entry.
        yield return streamList.WhenAll().StartAsCoroutine(onResult: _ =>
        {
            characterDict[characterNext.name] = characterNext;
        }, onError: exception =>
        {
        });
    }

    /// <summary>
    /// 複数キャラクターを表示
    /// </summary>
    public IEnumerator ShowCharacters(string[] names, string[] faces, string[] positions)
    {
        // Reuses the shared list; Close clears it the same way.
        this.characterStreamList.Clear();

        for (var j = 0; j < names.Length; j++)
        {
            var name = names[j];

            CharacterObject character;
            string face = null;
            string position = null;

            // Missing, short or empty face and slot arrays leave the value null for that index.
            if (faces != null && j < faces.Length && !string.IsNullOrEmpty(faces[j]))
            {
                face = faces[j];
            }
            if (positions != null && j < positions.Length && !string.IsNullOrEmpty(positions[j]))
            {
                position = positions[j];
            }

            // A character already on screen inherits its current face and slot, so an unchanged
            // face takes Entry's move-only branch.
            if (characterDict.TryGetValue(name, out character))
            {
                // 同名キャラは置き換えないことがある

                if (string.IsNullOrEmpty(face))
                {
                    face = character.face;
                }
                if (string.IsNullOrEmpty(position))
                {
                    position = character.position;
                }
            }

            // Each entry runs with alpha 1 and colorLock set, so no entry in the batch dims the
            // others when it becomes top priority.
            this.characterStreamList.Add(Entry(name, face, position, 1f, true).ToObservable());
        }

        // The locks are lifted once the whole batch finishes, so later entries dim these
        // characters as usual.
        yield return this.characterStreamList.WhenAll().StartAsCoroutine(onResult: _ =>
        {
            foreach (var name in names)
            {
                CharacterObject character;
                if (!characterDict.TryGetValue(name, out character)) continue;
                character.colorLock = false;
            }

            characterStreamList.Clear();
        });
    }
    /// <summary>
    /// キャラクターを退場
    /// </summary>
    public IEnumerator Exit(string name, string position)
    {
        CharacterObject character;
        if (characterDict.TryGetValue(name, out character))
        {
            if (string.IsNullOrEmpty(position))
            {
                position = character.position;
            }
        }

        // An unknown name ends the coroutine without doing anything.
        if (character == null)
        {
            yield break;
        }

        if (string.IsNullOrEmpty(position))
        {
            position = character.position;
        }

        // A given slot makes FadeOutAsync tween there while fading out.
        yield return FadeOutAndRemoveCharacterAsync(character, position);
    }

    /// <summary>
    /// キャラクターを移動
    /// </summary>
    public IEnumerator Move(string name, string position)
    {
        CharacterObject character;
        if (characterDict.TryGetValue(name, out character))
        {
            if (string.IsNullOrEmpty(position))
            {
                position = character.position;
            }
        }
        else
        {
            // Unknown names are ignored.
            yield break;
        }

        var streamList = new List<IObservable<UniRx.Unit>>();
        foreach (var characterValue in characterDict)
        {
            var matchTarget = characterValue.Value;
            if (matchTarget.name == name) continue;
            // Unlike Entry, this compares full position strings including attributes. The fades
            // run together with the move, which waits for them all.
            if (matchTarget.position != position) continue;
            
            streamList.Add(FadeOutAndRemoveCharacterAsync(matchTarget, matchTarget.position).ToObservable());
        }

        // Runs together with the fade-outs above; MoveAsync updates the stored slot only after the
        // tween ends.
        streamList.Add(character.MoveAsync(position, CharacterObject.fadeTime).ToObservable());
        yield return streamList.WhenAll().StartAsCoroutine();
    }
    
    private IEnumerator FadeOutAndRemoveCharacterAsync(CharacterObject characterObject, string position)
    {
        yield return characterObject.FadeOutAsync(position);
        
        // Removal waits until the fade has finished, so the character stays findable by name while
        // it fades.
        RemoveCharacterObject(characterObject);
    }
    
    private void RemoveCharacterObject(CharacterObject characterObject)
    {
        // Dropped from the priority list and the dictionary before its GameObject is destroyed.
        characterPriorityList.Remove(characterObject);
        characterDict.Remove(characterObject.name);
        characterObject.Dispose();
    }
    
    /// <summary>
    /// Dims the others unless they are exempt, then tints this character white over fadeTime
    /// without waiting and appends it on top. With three characters the orders are -200, -100 and
    /// 0. The background defaults to -1000, so up to ten characters stay above it.
    /// </summary>
    private void UpdateCharacterPriority(CharacterObject characterObject)
    {
        InactiveCharacter(characterObject);
        UniRx.Observable.ToObservable(characterObject.ColorAsync(Color.white, CharacterObject.fadeTime)).StartAsCoroutine();
        characterPriorityList.Add(characterObject);

        int orderStep = 100;
        for (int i = 0; i < characterPriorityList.Count; i++)
        {
            var c = characterPriorityList[i];
            c.prefabRoot.rendererOrderInLayer = -((characterPriorityList.Count - 1 - i) * orderStep);
        }
    }

    public void InactiveCharacter()
    {
        InactiveCharacter(null);
    }

    private void InactiveCharacter(CharacterObject characterObject)
    {
        // Rebuilding the list drops nulls, disposed characters and the argument itself, so
        // re-entering a character moves it to the end instead of adding a duplicate.
        characterPriorityList = characterPriorityList.Where(a => (a != null) &&(!a.isDisposed) && (a != characterObject)).ToList();
        for (var i = 0; i < characterPriorityList.Count; i++)
        {
            var c = characterPriorityList[i];
            // Any character with the same name as the argument stays lit, which covers the old
            // instance during a crossfade; if the argument is color-locked, nobody is dimmed.
            if ((characterObject != null) && (c.name == characterObject.name || characterObject.colorLock))
            {
                continue;
            }
            UniRx.Observable.ToObservable(c.ColorAsync(characterInactiveColor, CharacterObject.fadeTime)).StartAsCoroutine();
        }
    }
    
    /// <summary>
    /// キャラクターを再生
    /// </summary>
    /// <param name="name"></param>
    /// <param name="state"></param>
    public void Play(string name, string state)
    {
        CharacterObject character;
        if(!characterDict.TryGetValue(name, out character))
        {
            // Unknown names are ignored without error.
            return;
        }
        character.Play(state);
    }

    /// <summary>
    /// 状態再生待ち
    /// </summary>
    /// <param name="name"></param>
    /// <param name="state"></param>
    /// <returns></returns>
    public IEnumerator WaitState(string name, string state)
    {
        CharacterObject character;
        if (!characterDict.TryGetValue(name, out character))
        {
            yield break;
        }
        yield return character.WaitState(state);
    }
    
    public GameObject GetGameObject(string name)
    {
        CharacterObject character;
        if (!characterDict.TryGetValue(name, out character))
        {
            // Returns null while the character is still fading in, since it is registered only
            // after its entry completes.
            return null;
        }
        return character.gameObject;
    }
    #endregion

    /// <summary>
    /// Default draw order for the background, placed below the characters' orders.
    /// </summary>
    private const int bgOrderInLayerBase = -1000;
    #region 背景管理

    /// <summary>背景名前</summary>
    string bgName;
    /// <summary>背景アセットバンドル名称</summary>
    readonly string bgAssetBundleName = "Bg";

    /// <summary>背景Prefab</summary>
    PrefabRootObject bgPrefab = null;
    /// <summary>背景Prefab新規</summary>
    PrefabRootObject bgPrefabNew = null;

    /// <summary>
    /// 背景をロードして表示する
    /// </summary>
    /// <param name="bgName"></param>
    /// <param name="time"></param>
    /// <returns></returns>
    public IEnumerator EntryBgAsync(string bgName, float time, int orderInLayer = bgOrderInLayerBase, float alpha = 1f)
    {
        // Cleared only by the fade-in's completion callback or by the instant branch; the loop
        // below waits on it.
        bool isBusy = true;

        yield return ResourceCtl.instance.LoadAssetBundleAssetAsync<GameObject>(bgAssetBundleName, bgName, gameObject =>
        {
            this.bgPrefabNew = UnityEngine.Object.Instantiate(gameObject).GetComponent<PrefabRootObject>();
            
            this.bgPrefabNew.rendererOrderInLayer = orderInLayer;
            bgPrefabNew.SetSortingLayerName(this.sortingLayerName);
            bgPrefabNew.SetLayer(this.layer);

            bgPrefabNew.gameObject.transform.SetParent(this.rootTransform, false);

            if (time != 0)
            {
                bgPrefabNew.SetMaterialAlpha(0f);
                bgPrefabNew.DOAlpha(alpha, time).OnComplete(() =>
                {
                    isBusy = false;
                });

                // The old background drops one order so the incoming one draws above it during the
                // crossfade.
                if (this.bgPrefab != null) this.bgPrefab.rendererOrderInLayer -= 1;
            }
            else
            {
                bgPrefabNew.SetMaterialAlpha(alpha);
                isBusy = false;
            }
            bgPrefabNew.gameObject.SetActive(true);
        });
        while (isBusy)
        {
            yield return null;
        }

        // The old background is destroyed only after the new one is fully shown, then the new one
        // takes the requested order.
        if (this.bgPrefab != null)
        {
            GameObject.Destroy(this.bgPrefab.gameObject);
        }
        this.bgPrefab = this.bgPrefabNew;

        this.bgPrefab.gameObject.SetActive(true);
        this.bgPrefab.rendererOrderInLayer = orderInLayer;
    }

    /// <summary>
    /// 背景をフェード処理を行い削除する
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public IEnumerator FadeOutBgAsync(float time)
    {
        // A zero time, or no background, clears at once without a fade.
        if (time == 0 || this.bgPrefab == null)
        {
            ResetBg();
            
            yield break;
        }

        bool isBusy = true;

        this.bgPrefab.DOAlpha(0f, time, () =>
        {
            isBusy = false;
        });
        while (isBusy)
        {
            yield return null;
        }

        ResetBg();
    }

    /// <summary>背景が存在するかどうか</summary>
    public bool isBgEntried
    {
        get { return bgPrefab != null; }
    }

    /// <summary>
    /// 背景をクリアする
    /// </summary>
    private void ResetBg()
    {
        // Destroys the pending background as well as the current one, which also covers a
        // crossfade still in progress.
        if (bgPrefab != null)
        {
            GameObject.Destroy(bgPrefab.gameObject);
            this.bgPrefab = null;
        }
        if (this.bgPrefabNew != null)
        {
            GameObject.Destroy(this.bgPrefabNew.gameObject);
            this.bgPrefabNew = null;
        }
    }

    public IEnumerator FadeBgAsync(Color color, float time)
    {
        if (bgPrefab == null)
        {
            yield break;
        }

        // RGB and alpha are driven separately: the color is applied with alpha forced to 1, and
        // the requested alpha goes to the material. Example: (0,0,0,0.5) gives a black tint at
        // half alpha.
        var alpha = color.a;
        color.a = 1f;
        if (time == 0f)
        {
            bgPrefab.SetMaterialColor(color);
            bgPrefab.SetMaterialAlpha(alpha);
        }
        else
        {
            bool isBusy = true;
            bgPrefab.DOColor(color, time).OnComplete(() =>
            {
                isBusy = false;
            });
            bgPrefab.DOAlpha(alpha, time);
            // Waits only for the color tween; the alpha tween has the same duration.
            while (isBusy)
            {
                yield return null;
            }
        }
    }

    #endregion
}
