/*
 * Runs a node-based exploration map: it loads the map data and Lua scenario scripts, builds one
 * scene root per map scene, and then moves the player between nodes with animated transitions.
 * PrepareAsync queues asset, menu and map loading on the shared progress controller,
 * SetupSearchMapAsync picks the starting or resumed node, and StartAsync hands control to the
 * menu's search loop. Each move runs SceneInitAsync, then a crossfade, split-screen or warp
 * transition, then SceneExitAsync, and ends in SceneStartAsync. SceneStartAsync charges energy,
 * checks for game over, runs node events, saves and resumes searching. nodeNo, playerInfo, the
 * current and old scene objects, and the Lua state are shared by all of these steps. Event input
 * is locked when a move starts and released with PopLockEventSystem(-1) inside SceneStartAsync or
 * the game-over paths.
 */
using DG.Tweening;
using SLua;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TextFx;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityEngine.UI;

/// <summary>
/// サーチマップのメインスクリプト　
/// </summary>
[ExecuteInEditMode]
public partial class SearchMap : SceneBase
{
    /// <summary>
    /// Indexed by a Direction value and returns the reverse direction, so Up maps to Down and Left
    /// maps to Right. Max maps to itself. FadeOutAndReturnScene uses it to play the return
    /// animation after the outward one.
    /// </summary>
    public static readonly Direction[] oppositeDirection = new[]
    {
        Direction.Down, Direction.Right, Direction.Left, Direction.Up, Direction.Max
    };
    /// <summary>
    /// Keys are sums of the single entries 1, 2, 4 and 8. A multi-part key maps to the member whose
    /// name joins those entries' names: 6 = 2 + 4 gives 左右, and 15 = 1 + 2 + 4 + 8 gives 上左右下. No
    /// key maps to RootType.Max, and key 0 has no entry.
    /// </summary>
    public static Dictionary<int, RootType> rootTypeDict = new Dictionary<int, RootType>()
    {
        {6, RootType.左右},
        {9, RootType.上下},
        {12, RootType.右下},
        {10, RootType.左下},
        {5, RootType.上右},
        {3, RootType.上左},
        {13, RootType.上右下},
        {11, RootType.上左下},
        {14, RootType.左右下},
        {7, RootType.上左右},
        {15, RootType.上左右下},

        {1, RootType.上},
        {2, RootType.左},
        {4, RootType.右},
        {8, RootType.下},
    };

    /// <summary>
    /// The values 0 to 3 index node link arrays (node.l) and mSceneChangeAnimList directly, so
    /// their order must match both.
    /// </summary>
    public enum Direction
    {
        /// <summary>
        /// Below every link index. GetNextNodeNo would index l[-1] with it, so it is not a valid
        /// argument there.
        /// </summary>
        Unable = -1,
        Up = 0,
        Left = 1,
        Right = 2,
        Down = 3,
        /// <summary>
        /// GetMoveDirection returns Max when no movable link exists. oppositeDirection maps Max to
        /// itself.
        /// </summary>
        Max = 4
    }
    public enum RootType
    {
        左右, 上下, 右下, 左下, 上右, 上左, 上右下, 上左下, 左右下, 上左右, 上左右下, 上, 左, 右, 下, Max
    }
    /// <summary>
    /// Fallback scene arguments that are merged into the incoming argument dictionary. It is static
    /// and shared, and PrepareAsync overwrites its "mapNo" with the inspector value when no
    /// argument is given. A "nodeNo" below 0 marks a fresh start rather than a resume.
    /// </summary>
    private static Dictionary<string, object> sDefaultArgument = new Dictionary<string, object>()
    {
        { "mapNo", -1 },
        { "nodeNo", -1 },
        { "overrideStartNodeNo", false }
    };

    /// <summary>
    /// Set in PrepareAsync and cleared in Dispose. AddEnergy checks it for null to stop waiting
    /// once the map has been torn down.
    /// </summary>
    public static SearchMap instance = null;
    /// <summary>
    /// Read only when PrepareAsync receives no argument dictionary. If true, it deletes the save
    /// data before loading.
    /// </summary>
    public bool isClearSaveData;
    [System.NonSerialized]
    public bool isResume;
    /// <summary>
    /// When true, EventAsync, ObjectEventAsync, LuaFunctionAsync and CallCurrentNodeEvent skip
    /// their Lua calls.
    /// </summary>
    public bool disableEvent;
    [System.NonSerialized]
    public bool isEditor;

    public bool isClear;

    [Range(0, 999)]
    public int mapNo;
    //このノード番号からスタート
    public bool isOverrideStartNodeNo;
    /// <summary>
    /// Used only on a fresh start. SetupSearchMapAsync replaces mapInfo.ss with this value once and
    /// then clears isOverrideStartNodeNo.
    /// </summary>
    public int overrideNodeNo;

    /// <summary>
    /// Run once at the start of StartAsync and then set to null, so each assignment fires at most
    /// one time.
    /// </summary>
    private System.Action onStartAction;
    /// <summary>
    /// Seconds played on this map. Update accumulates it each frame, SetupSearchMapAsync restores
    /// it from the Lua counter "playTime" on resume, and ApplyPlayTime pushes it back to Lua before
    /// saving.
    /// </summary>
    private float playTime;

    /// <summary>
    /// Zero-pads to three digits, so 7 becomes "007". The same padding is used to build asset
    /// bundle names, save file names and Lua table keys.
    /// </summary>
    public static string GetMapNoString(int mapNo) { return mapNo.ToString("D3"); }
    public string mapNoString { get { return GetMapNoString(mapNo); } }

    /// <summary>
    /// The node the player is on. SceneInitAsync sets it to the destination before any transition
    /// animation plays, so the rest of a move already sees the new node.
    /// </summary>
    public int nodeNo { get; protected set; }
    
    /// <summary>
    /// Keeps the scene's node and the persisted playerInfo.nodeNo in step. Assigning only the
    /// property would leave the saved position behind.
    /// </summary>
    public void SetNodeNo(int nodeNo)
    {
        this.nodeNo = nodeNo;
        playerInfo.nodeNo = nodeNo;
    }
    public string nodeNoString { get { return GetNodeNoString(nodeNo); } }
    public static string GetNodeNoString(int nodeNo) { return nodeNo.ToString("D3"); }
    /// <summary>
    /// Linear search that returns the index of the first node at grid position (x, y). It returns
    /// -1 when none matches.
    /// </summary>
    public int GetNodeNoFromPosition(int x, int y)
    {
        for (int i = 0; i < mapInfo.nodes.Count; i++)
        {
            var n = mapInfo.nodes[i];
            if (n.x == x && n.y == y)
            {
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// Reverse of GetNodeNoFromPosition. An out-of-range nodeNo throws from the list indexer.
    /// </summary>
    public void GetPositionFromNodeNo(int nodeNo, out int x, out int y)
    {
        var n = mapInfo.nodes[nodeNo];
        x = n.x;
        y = n.y;
    }

    /// <summary>
    /// Collects the indices of all nodes whose d flag is false. With 5 nodes where only node 2 has
    /// d set, the result is {0, 1, 3, 4}.
    /// </summary>
    public int[] GetMovableNodeList()
    {
        var list = new List<int>(mapInfo.nodes.Count);

        for (int i = 0; i < mapInfo.nodes.Count; ++i)
        {
            var n = mapInfo.nodes[i];
            if (n.d) continue;
            
            list.Add(i);
        }
        return list.ToArray();
    }

    /// <summary>
    /// Switching scenes deactivates the old scene root, clamps the new number and activates the
    /// matching root at the origin. Setting the current value again does nothing.
    /// </summary>
    public int sceneNo
    {
        get { return mSceneNo; }
        set
        {
            if (value != mSceneNo)
            {
                var oldSceneRoot = GetSceneRootTransform(mSceneNo);
                if (oldSceneRoot != null) oldSceneRoot.gameObject.SetActive(false);

                // Values past the end clamp to the last scene: with 4 scenes, 9 becomes 3.
                // Negative values are not clamped, and with no scenes the result is -1.
                if (value < mapInfo.scenes.Count)
                    mSceneNo = value;
                else
                    mSceneNo = mapInfo.scenes.Count - 1;

                // The root may not exist yet, for example while LoadSearchMapEnumerator steps
                // through scenes before their prefabs are instantiated. In that case nothing is
                // activated.
                var newSceneRoot = GetSceneRootTransform(mSceneNo);
                if (newSceneRoot != null)
                {
                    newSceneRoot.gameObject.SetActive(true);
                    newSceneRoot.position = Vector3.zero;
                }
            }
        }
    }
    /// <summary>
    /// Derived from the current node's scene, which can differ from mSceneNo.
    /// GetGameObjectEventFunction uses this value to find Lua tables.
    /// </summary>
    public int GetCurrentSceneNo() { return GetSceneNo(nodeNo); }

    public string sceneNoString { get { return GetSceneNoString(sceneNo); } }

    /// <summary>
    /// Lazily finds and caches the child named "scene". All scene roots live under it.
    /// </summary>
    public Transform mapRootTransform
    {
        get
        {
            if (mMapRootTransform == null)
            {
                mMapRootTransform = transform.Find("scene");
            }
            return mMapRootTransform;
        }
    }

    protected int mSceneNo = 0;
    private Transform mMapRootTransform;

    private RuntimeAnimatorController mSceneChangeAnimaterController;
    public static string GetSceneNoString(int sceneNo) { return sceneNo.ToString("D3"); }
    /// <summary>
    /// Prefers the scene object chosen for the current node. It falls back to looking up mSceneNo
    /// by name only while no current scene object has been set, as in editor tools before play.
    /// </summary>
    public Transform GetSceneRootTransform()
    {
        if (mCurrentSceneGameObj == null)
        {
            return GetSceneRootTransform(mSceneNo);
        }
        else
        {
            return mCurrentSceneGameObj.transform;
        }
    }
    /// <summary>
    /// Scene roots are named by their three-digit scene number, so scene 3 is found as "scene/003".
    /// </summary>
    protected Transform GetSceneRootTransform(int sceneNo)
    {
        return mapRootTransform.Find(GetSceneNoString(sceneNo));
    }
    public RootObjectBase GetCurrentSceneRoot()
    {
        var sceneRoot = GetSceneRootTransform();
        return sceneRoot.GetComponent<RootObjectBase>();
    }
    /// <summary>
    /// Custom objects are placed under the "all" child of the current scene root, the same child
    /// that CreateSceneRoot creates and SplitSceneChange tracks.
    /// </summary>
    public Transform GetCustomSceneGameObjectRoot()
    {
        return GetSceneRootTransform().Find(mSceneAllNodeName);
    }

    protected readonly string mSceneAllNodeName = "all";

    public SearchMapInfo mapInfo;
    public SearchMapPlayerInfo playerInfo;

    public SearchMapMenu mInterface;
    public SearchMapMenuBattle battleScene;
    public SearchMapGear gearScene;
    public SearchMapScenes.SearchMapMap mapScene;
    public SearchMapItem itemScene;

    #region Interface
    public SceneBase menuScene { get { return mInterface.menuScene; } }
    public SearchMapMessage messageWindow { get { return Adv.messageWindow; } }
    public SearchMapScenes.SearchMapSearchObjectCtl searchObjCtl { get; protected set; }
    public SceneSearchMapSelect selectScene { get { return Adv.selectScene; } }

    public SearchMapSubMenu subMenuScene { get; protected set; }
    public SceneBase menuOverlapScene { get; protected set; }
    public SceneBase logScene { get; protected set; }

    public GameObject highLightObject { get { return Adv.highLightObject; } }
    #endregion

    public SearchMapAdvCharactor adv { get { return Adv.instance; } }

    public string areaId { get; protected set; }

    public bool isHide = false;

    public SpriteDictionary spriteUiMenu = new SpriteDictionary();
    public SpriteDictionary spriteUiSrGear = new SpriteDictionary();

    public static SoSearchMapSettings settings
    {
        get;
        protected set;
    }

    public static AssetDict<Material> commonMaterialDict
    {
        get;
        protected set;
    }
    /// <summary>
    /// Must complete before any map is set up. InitializeLut falls back to settings.time.lutTable,
    /// and that needs settings to be loaded.
    /// </summary>
    public static IEnumerator StaticInitialize()
    {
        yield return ResourceCtl.instance.LoadAssetBundleAssetAsync<SoSearchMapSettings>("main", "SoSearchMapSettings", soSearchMapSettings =>
        {
            settings = soSearchMapSettings;
        });

        commonMaterialDict = new AssetDict<Material>();
        yield return commonMaterialDict.InitializeFromAssetBundle("searchmap/material/common");
    }


    /// <summary>
    /// Negation of the Lua function isLockedRetire. Its result is cast straight to bool, so the Lua
    /// side must return a boolean.
    /// </summary>
    public static bool isRetirerable { get { return !(bool)m.lua.luaState.getFunction("isLockedRetire").call(); } }

    /// <summary>
    /// Builds the whole map before it is shown. It resolves the arguments into fresh-start or
    /// resume mode, queues every asset and sub-scene load on the progress controller with relative
    /// weights, and waits for all of them to finish. It then applies party effects and runs
    /// SetupSearchMapAsync.
    /// </summary>
    public override IEnumerator PrepareAsync()
    {
        if (m.isLuaInitialized)
        {
            yield return Adv.Initialize();
        }

        // A start-node override set in the inspector applies only when this is the startup scene.
        if (!isStartupScene)
        {
            isOverrideStartNodeNo = false;
        }

        m.takosanDemo.BeginGenerate();

        //エディタで評価時にOnEnableが呼ばれて、tranformアクセス時に　アクティブ状態でないとエラーが出る対策
        gameObject.SetActive(true);

        // A null argument means the scene was started without a caller. The inspector mapNo then
        // becomes the default, and the save can optionally be wiped first.
        if (argument == null)
        {
            sDefaultArgument["mapNo"] = mapNo;

            if (isClearSaveData)
            {
                SaveDataCtl.DeleteSaveData();
            }
        }
        // Merges the caller's arguments over sDefaultArgument, so missing keys take the defaults
        // shown above.
        var arg = main.ApplyDefalutArgument(argument, sDefaultArgument);

        if ((bool)arg["overrideStartNodeNo"])
        {
            isOverrideStartNodeNo = true;
            overrideNodeNo = arg.GetIntValue("nodeNo");
        }
        // Resume only when no override is requested and nodeNo is 0 or more. With the default
        // nodeNo of -1 the map starts fresh. With overrideStartNodeNo true the given nodeNo
        // becomes the start node and isResume is false.
        isResume = !isOverrideStartNodeNo && !(0 > arg.GetIntValue("nodeNo"));

        instance = this;
        playerInfo = SearchMapPlayerInfo.GetInstance();

        // A fresh run rebuilds the Lua scenario state. A resume keeps the state that was already
        // loaded.
        if (!isResume)
        {
            m.lua.luaState.getFunction("createScenario").call();
        }

        // A fresh run takes the map number from the arguments and refills energy to the maximum. A
        // resume restores the map and node from the persisted player info.
        if (!isResume)
        {
            mapNo = (int)arg["mapNo"];
            playerInfo.mapNo = mapNo;
            playerInfo.energy.value = (int)playerInfo.energyMax;
        }
        else
        {
            mapNo = playerInfo.mapNo;
            nodeNo = playerInfo.nodeNo;
        }

        // Resetting to scene 0 hides whatever scene root was active before loading begins.
        sceneNo = 0;

        var progressCtl = m.instance.progressCtl;
        progressCtl.Initialize(1);

        if (m.instance != null)
        {
            //カメラパックをかぶせているので・・・
            mSplitScreen = m.instance.mainCamera.GetComponent<CameraFilterPack_Blend2Camera_SplitScreen>();
        }
        // Each EntryProcess weight sets that task's share of the shared progress bar, so the 15.0
        // map load below counts fifteen times as much as a 1.0 sprite load.
        progressCtl.EntryProcess(1.0f, spriteUiMenu.LoadAssetBundleSubAssetsAsync("SearchMap/Common", "ui_menu0.png"));
        progressCtl.EntryProcess(1.0f, spriteUiSrGear.LoadAssetBundleSubAssetsAsync("SearchMap/Common", "ui_gear0.png"));
        progressCtl.EntryProcess(1.0f, ResourceCtl.instance.LoadAssetBundleAssetAsync<RuntimeAnimatorController>("SearchMap/Animation/ui", "SceneChange", animatorController =>
        {
            mSceneChangeAnimaterController = animatorController;
        }));

        //ファイルの読み込み　4.3秒
        progressCtl.EntryProcess(4.5f, SearchMapScenes.Data.SearchMapData.InitializeAsync());
        //サブメニュー　2.5秒
        progressCtl.EntryProcess(3.5f, SearchMapSubMenu.InitializeAsync(a => subMenuScene = a));
        // The overlay menu's camera button is wired to Share.Snapshot, and the overlay is then
        // hidden until ReadyAsync activates it.
        progressCtl.EntryProcess(1.0f, handle =>
        {
            main.sceneCtl.Overlap(this, "SearchMapMenuOverlap", null, null, new SceneCtl.SceneOffset(20)).StartAsCoroutine(_scene =>
            {
                menuOverlapScene = _scene;
                menuOverlapScene.GetComponentInChildren<Button>("footer_camera").onClick.AddListener(() => Share.Snapshot());
                menuOverlapScene.gameObject.SetActive(false);
                handle.Complete();
            });
        });
        progressCtl.EntryProcess(1.0f, handle =>
        {
            main.sceneCtl.Overlap(this, "SearchMapLog", null, null, new SceneCtl.SceneOffset(0)).StartAsCoroutine(_scene =>
            {
                logScene = _scene;
                handle.Complete();
            });
        });
        progressCtl.EntryProcess(1.0f, handle =>
        {
            main.sceneCtl.Overlap(this, "SearchMapMenu").StartAsCoroutine(_menuScene =>
            {
                mInterface = (SearchMapMenu)_menuScene;
                mInterface.Initialize(this);
                mInterface.InitializeConsole(_menuScene);
                mInterface.gameObject.SetActive(false);

                searchObjCtl = new SearchMapScenes.SearchMapSearchObjectCtl(this);

                handle.Complete();
            });
        });
        // Help and name-input windows are loaded only if no instance exists yet, so loading the
        // map again does not create duplicates.
        if (WindowHelp.instance == null)
        {
            progressCtl.EntryProcess(1.0f, handle =>
            {
                WindowHelp.InitializeAsync(this).ToObservable().StartAsCoroutine(_ => handle.Complete(), exception => { Debug.LogException(exception); handle.Complete(); });
            });
        }
        //報酬ガチャが使うので事前にロードしておく
        if (WindowInputName.instance == null)
        {
            progressCtl.EntryProcess(1.0f, WindowInputName.Initialize());
        }

        // These three sub-scenes attach under mInterface.menuScene when their process runs.
        // mInterface is assigned only in the SearchMapMenu process callback above, so they depend
        // on that process having completed first.
        progressCtl.EntryProcess(2.0f, handle =>
        {
            main.sceneCtl.Overlap(mInterface.menuScene, "SearchMapGear").StartAsCoroutine(scene =>
            {
                gearScene = (SearchMapGear)scene;
                gearScene.gameObject.SetActive(false);

                handle.Complete();
            });
        });
        progressCtl.EntryProcess(1.5f, handle =>
        {
            main.sceneCtl.Overlap(mInterface.menuScene, "SearchMapMap").StartAsCoroutine(scene =>
            {
                mapScene = (SearchMapScenes.SearchMapMap)scene;
                mapScene.gameObject.SetActive(false);

                handle.Complete();
            });
        });
        progressCtl.EntryProcess(1.0f, handle =>
        {
            main.sceneCtl.Overlap(mInterface.menuScene, "SearchMapItem").StartAsCoroutine(scene =>
            {
                itemScene = (SearchMapItem)scene;
                itemScene.gameObject.SetActive(false);

                handle.Complete();
            });
        });

        //seは複数バンクが存在するので　注意する
        progressCtl.EntryProcess(7.0f, main.seCtl.EntryBank("se/searchmap"));

        // The heaviest task: it loads map info and scripts and instantiates every scene prefab.
        progressCtl.EntryProcess(15.0f, handle => LoadSearchMapEnumerator(handle));
        progressCtl.StartProcess();

        // The listener is added after StartProcess and removed once loading completes, so the demo
        // interval follows progress only during this load.
        progressCtl.onValueChanged.AddListener(UpdateTakosanInterval);

        while (!progressCtl.completed)
        {
            yield return null;
        }

        progressCtl.onValueChanged.RemoveListener(UpdateTakosanInterval);

        // After the Adv settings are applied, the root of sceneNo is deactivated.
        // LoadSearchMapEnumerator stepped sceneNo through every scene, and the setter hid each
        // earlier root, so this hides the last one and leaves every scene inactive until
        // SetupSearchMapAsync picks one.
        SetAdvSettings();

        //まだアクティベイトしない
        GetSceneRootTransform(sceneNo).gameObject.SetActive(false);

        yield return PartyEffectCtl.GetInstance().ApplyAsync();

        // Runs after party effects are applied, so scenario setup sees the adjusted player state.
        yield return SetupSearchMapAsync();

        m.takosanDemo.ReleaseAll();
    }

    /// <summary>
    /// Moves the demo's generate interval linearly from its default toward 0.2 as loading
    /// progresses. At rate 0.5 it sits halfway between the two values, and at rate 1.0 it is 0.2.
    /// </summary>
    private void UpdateTakosanInterval(float rate)
    {
        var min = Demo.TakosanDemo.defaultGenerateInterval;
        var max = 0.2f;

        m.takosanDemo.generateInterval = min + (max - min) * rate;
    }

    /// <summary>
    /// Chooses the current node, prepares the Lua scenario, loads LUTs, activates the scene for
    /// that node and runs the scene-init and prepare hooks. It finishes with the crossfade overlay
    /// enabled at zero intensity. ChangeMapAsync reuses it after switching maps.
    /// </summary>
    private IEnumerator SetupSearchMapAsync()
    {
        if (!isResume)
        {
            // mapInfo.ss is the map's start node. An inspector override replaces it once and is
            // then cleared, so later map changes use ss again.
            nodeNo = mapInfo.ss;

            if (isOverrideStartNodeNo)
            {
                nodeNo = overrideNodeNo;
                isOverrideStartNodeNo = false;
            }
            playerInfo.nodeNo = nodeNo;

            // A fresh start runs smSetup and restarts the play-time count from zero.
            yield return LuaCtl.CallAsCoroutineAsync("smSetup");
            playTime = 0;
        }
        else
        {
            // A resume lets Lua restore its state and reads back the play time, which Lua returns
            // as a double.
            m.lua.luaState.getFunction("smResume").call();
            playTime = (float)(double)m.lua.luaState.getFunction("getLocalCounter").call("playTime");
        }
        // The area id comes from Lua state. Analytics record a map start only for fresh runs, so a
        // resume is not counted twice.
        areaId = (string)m.lua.luaState["globalMapFlag.areaId"];

        if (!isResume)
        {
            AnalyticsCtl.MapStart(areaId);
        }
        
        //他のパーティエフェクトで呼んでいるかもしれない？
        yield return LuaCtl.CallAsCoroutineAsync("charCtl.resumeMap");

        yield return InitializeLut();

        // No old scene exists at first entry. CreateSceneNodeInstance returns the existing root
        // for the node's scene rather than a new copy.
        mOldSceneGameObj = null;
        mCurrentSceneGameObj = CreateSceneNodeInstance(nodeNo);
        mCurrentSceneGameObj.SetActive(true);

        searchObjCtl.Initialize(GetCurrentSceneRoot());

        // -1 stands for "no previous node" in SceneInitAsync and the Lua smSceneInit call.
        yield return SceneInitAsync(-1, nodeNo);

        yield return DecideLutTexture();
        SetLutTexture("Main Camera", mCurrentLutTexture);

        yield return LuaCtl.CallAsCoroutineAsync("smObjResume");

        yield return ScenePrepareAsync().ToObservable().StartAsCoroutine();

        // The crossfade overlay stays enabled but at zero intensity, so later transitions only
        // need to raise the intensity.
        main.crossFade.screenOverlay.enabled = true;
        main.crossFade.intensity = 0;
    }

    /// <summary>
    /// LoadMapInfoAsync re-runs every map script through the Lua state, so reloading picks up
    /// edited scripts. smSetup and the LUT steps then re-apply the scenario state and color
    /// grading.
    /// </summary>
    public IEnumerator ReloadScriptAsync()
    {
        // scriptファイルが更新されているかもしれないので再描画する

        yield return LoadMapInfoAsync(mapNo, (SearchMapInfo a) =>
        {
            mapInfo = a;
        });

        yield return LuaCtl.CallAsCoroutineAsync("smSetup");

        yield return InitializeLut();
        yield return DecideLutTexture();
        SetLutTexture("Main Camera", mCurrentLutTexture);
    }

    /// <summary>
    /// Puts the shared Adv message window at the origin with priority 20 and renders the Adv
    /// character on the Default layer.
    /// </summary>
    public void SetAdvSettings()
    {
        Adv.windowPriority = 20;
        messageWindow.SetPosition(Vector3.zero);
        adv.SetLayer("Default");
    }

    /// <summary>
    /// Activates the menus that were loaded hidden during PrepareAsync, then refreshes the map
    /// view, menu, gear tab 0 and ability effects before the scene becomes visible.
    /// </summary>
    public override IEnumerator ReadyAsync()
    {
        Resources.UnloadUnusedAssets();

        mInterface.menuScene.gameObject.SetActive(true);

        if (menuOverlapScene != null)
        {
            menuOverlapScene.gameObject.SetActive(true);
        }
        mapScene.Setup();
        mInterface.Setup();

        gearScene.UpdateGears();
        gearScene.ShowTab(0);
        ApplyGearEffect();

        yield break;
    }

    /// <summary>
    /// Runs a pending start action, then either fires the node's "start" event (fresh run) or
    /// replays an interrupted move (resume). After that it hands control to the menu's search loop,
    /// unless the menu reports a scene change is pending.
    /// </summary>
    public override IEnumerator StartAsync()
    {
        if (onStartAction != null)
        {
            onStartAction();
            onStartAction = null;
        }

        // The event lock taken here is released only after the start event and its close have
        // finished.
        if (!isResume)
        {
            //start
            var level = main.LockEventSystem();
            yield return EventAsync(nodeNo, "start").ToObservable()
                .SelectMany(_ => CloseEventObservable())
                .StartAsCoroutine(_ => main.PopLockEventSystem(level));
        }

        //再開をチェック
        if (isResume)
        {
            // A non-negative saved moveDirection means the save was made mid-move, so the move is
            // replayed and the marker reset to -1. Otherwise only the highlight is restored.
            var moveDirection = playerInfo.moveDirection;
            if (0 <= moveDirection)
            {
                mInterface.Move((Direction)moveDirection);
                playerInfo.moveDirection = -1;
            }
            else
            {
                m.lua.luaState.getFunction("smResumeHighLight").call();
            }
        }
        // Cleared here so later calls to SetupSearchMapAsync, such as from ChangeMapAsync, take
        // the fresh-start path.
        isResume = false;


        if (mInterface.CheckNextScene())
        {
            yield break;
        }

        mInterface.BeginSearch();
    }
    public IEnumerator CloseEvent()
    {
        yield return CloseEventObservable().StartAsCoroutine();
    }

    /// <summary>
    /// Waits for the Lua side to report that the event has closed, then refreshes the info, move
    /// buttons and action state so they reflect flags the event changed.
    /// </summary>
    public IObservable<Unit> CloseEventObservable()
    {
        return LuaBind.EventCloseObservable().SelectMany(_ =>
        {
            UpdateInterface();
            return Observable.ReturnUnit();
        });
    }

    /// <summary>
    /// Releases the cached custom-object bundles first, then disposes and nulls each sub-scene and
    /// sprite dictionary that exists. The LUT controller is released last, before the static
    /// instance is cleared.
    /// </summary>
    public override void Dispose()
    {
        UnloadCustomGameObjectAssetBundle();

        if (mInterface != null)
        {
            mInterface.Dispose();
            mInterface = null;
        }
        if (itemScene != null)
        {
            itemScene.Dispose();
            itemScene = null;
        }
        if (menuOverlapScene != null)
        {
            menuOverlapScene.Dispose();
            menuOverlapScene = null;
        }
        if (logScene != null)
        {
            logScene.Dispose();
            logScene = null;
        }
        if (battleScene != null)
        {
            battleScene.Dispose();
            battleScene = null;
        }
        if (gearScene != null)
        {
            gearScene.Dispose();
            gearScene = null;
        }
        
        if (mapScene != null)
        {
            mapScene.Dispose();
            mapScene = null;
        }

        if (spriteUiMenu != null)
        {
            spriteUiMenu.Dispose();
            spriteUiMenu = null;
        }
        if (spriteUiSrGear != null)
        {
            spriteUiSrGear.Dispose();
            spriteUiSrGear = null;
        }

        ReleaseLut();

        // Clearing the static instance lets AddEnergy loops that are still running stop at their
        // next frame.
        instance = null;
        base.Dispose();
    }

    /// <summary>
    /// playTime uses scaled frame time, and the menu's information display is refreshed every frame
    /// once the menu exists.
    /// </summary>
    void Update()
    {
        playTime += Time.deltaTime;
        if (mInterface != null)
        {
            mInterface.UpdateInfomation();
        }
    }

    /// <summary>
    /// Passes the accumulated seconds to Lua, which is why the callers run it just before saving.
    /// </summary>
    void ApplyPlayTime()
    {
        m.lua.luaState.getFunction("smApplyPlayTime").call(playTime);
    }

    /// <summary>
    /// Editor helper: it immediately destroys every child of the current scene root.
    /// </summary>
    public void InitializeSearchMapScene()
    {
        GetSceneRootTransform().DestroyAllChildImmediate();
    }

    /// <summary>
    /// Editor helper: it hides the current root, appends an empty scene entry and switches to it.
    /// If no root exists for the new number, it creates one with "all" and "all/front" children.
    /// The lookup works by mSceneNo only while no current scene object is set.
    /// </summary>
    public void AddSearchMapScene()
    {
        var sceneRoot = GetSceneRootTransform();

        if (sceneRoot != null)
        {
            sceneRoot.gameObject.SetActive(false);
        }

        // The new scene's number is the last index, so with 2 existing scenes the new one becomes
        // scene 2, named "002".
        mapInfo.scenes.Add(new SearchMapSceneInfo());
        sceneNo = mapInfo.scenes.Count - 1;

        sceneRoot = GetSceneRootTransform();
        if (sceneRoot == null)
        {
            sceneRoot = CreateSceneRoot();
            var pos = new GameObject("front").transform;
            pos.parent = sceneRoot.Find(mSceneAllNodeName);
        }
        sceneRoot.gameObject.SetActive(true);
    }

    /// <summary>
    /// Creates the standard scene layout: a root named by the current sceneNo under the map root,
    /// with a scene-change Animator, a RootObjectBase and an "all" child.
    /// </summary>
    private Transform CreateSceneRoot()
    {
        var sceneRoot = new GameObject(sceneNoString).transform;
        sceneRoot.parent = mapRootTransform;
        AddSceneChangeAnimator(sceneRoot.gameObject);
        sceneRoot.gameObject.AddComponent<RootObjectBase>();

        var posAll = new GameObject(mSceneAllNodeName).transform;
        posAll.parent = sceneRoot;
        return sceneRoot;
    }

    /// <summary>
    /// A newly added Animator starts disabled so it does not play until a transition enables it. An
    /// existing one keeps its enabled state and only receives the controller.
    /// </summary>
    private void AddSceneChangeAnimator(GameObject root)
    {
        var animator = root.GetComponent<Animator>();
        if (animator == null)
        {
            animator = root.AddComponent<Animator>();
            animator.enabled = false;
        }
        animator.runtimeAnimatorController = mSceneChangeAnimaterController;
    }

    /// <summary>
    /// Instantiates the prefab for the current mapNo and sceneNo from bundle
    /// "searchmap/prefabscene/&lt;map&gt;" and asset "&lt;scene&gt;". With map 7 and scene 2 that
    /// is "searchmap/prefabscene/007" and "002". It reparents the prefab under the map root without
    /// "(Clone)" in the name and logs the elapsed time.
    /// </summary>
    public IEnumerator RevertSearchMapSceneAsync()
    {
        var startTime = Time.realtimeSinceStartup;

        var assetBundleName = "searchmap/prefabscene/" + GetMapNoString(mapNo);
        var assetName = GetSceneNoString(sceneNo);

        yield return ResourceCtl.instance.LoadAssetBundleAssetAsync<GameObject>(assetBundleName, assetName, prefab =>
        {
            var sceneObject = Instantiate<GameObject>(prefab);
            var root = sceneObject.GetComponent<RootObjectBase>();

            root.Setup(AppUtil.RemoveClone(sceneObject.name), mapRootTransform, false);
            root.RelateToAssetBundle(assetBundleName, assetName);
        });

        Debug.Log("RevertSearchMapScene is done. time:" + (Time.realtimeSinceStartup - startTime));
    }

    /// <summary>
    /// Works out which asset bundle and asset a map part comes from, and applies the stored
    /// transform and sorting layer to the instantiated part.
    /// </summary>
    class PartsInfo
    {
        private SearchMapPartsInfo mPartsInfo;
        /// <summary>
        /// With no explicit bundle, a name like "sm12_tree" yields group 12 and keeps "sm12_tree"
        /// as its name. A name starting with "sm" that lacks the digits-underscore form leaves the
        /// group empty, and int.Parse then throws. Other names get group -1.
        /// </summary>
        public PartsInfo(SearchMapPartsInfo pi)
        {
            mPartsInfo = pi;

            name = pi.n;
            if (string.IsNullOrEmpty(pi.abn))
            {
                var n = pi.n;
                if (n.StartsWith(searchMapPrefabObjectHeader))
                {
                    var match = regex.Match(n);
                    groupNo = int.Parse(match.Groups["no"].Value);
                    name = match.Groups["name"].Value;
                }
                else
                {
                    groupNo = -1;
                    name = n;
                }
            }
        }

        /// <summary>
        /// Places the part under the path parts.pt, creating missing levels. Position is applied in
        /// world space, while scale and rotation are local. Only prefab parts get the sorting layer
        /// pushed to their PrefabRootObject.
        /// </summary>
        public void Apply(Transform sceneRootTransform, Transform partsRoot, SearchMapPartsInfo parts)
        {
            partsRoot.name = parts.n;
            partsRoot.parent = GetParentTransform(sceneRootTransform, parts.pt);
            partsRoot.position = parts.p;
            partsRoot.localScale = parts.s;
            partsRoot.localEulerAngles = parts.r;

            if (IsPrefab())
            {
                var prefabRootObject = partsRoot.GetComponent<PrefabRootObject>();

                prefabRootObject.spriteSortingLayer = parts.l;
                prefabRootObject.UpdateSortingLayer();
            }
        }

        /// <summary>
        /// The name group takes the whole "sm&lt;digits&gt;_&lt;non-space&gt;" token and the no
        /// group takes only the digits.
        /// </summary>
        private static readonly Regex regex = new Regex(@"^(?<name>sm(?<no>\d+)_\S+)");
        public const string searchMapPrefabObjectHeader = "sm";
        public int groupNo;
        public string name;

        /// <summary>
        /// A part counts as a prefab when it names its own bundle, or when its name starts with
        /// "sm" and it has none.
        /// </summary>
        public static bool IsPrefab(SearchMapPartsInfo pi)
        {
            if (string.IsNullOrEmpty(pi.abn))
            {
                var n = pi.n;
                return n.StartsWith(searchMapPrefabObjectHeader);
            }
            return !string.IsNullOrEmpty(pi.abn);
        }
        public bool IsPrefab()
        {
            return IsPrefab(mPartsInfo);
        }

        /// <summary>
        /// Without an explicit bundle, the group number picks the shared prefab bundle, so group 12
        /// gives "SearchMap/Prefab/012". The asset name falls back to the parsed part name.
        /// </summary>
        public string assetBundleName
        {
            get
            {
                return string.IsNullOrEmpty(mPartsInfo.abn) ? "SearchMap/Prefab/" + groupNo.ToString("D3") : mPartsInfo.abn;
            }
        }
        public string assetName
        {
            get
            {
                return string.IsNullOrEmpty(mPartsInfo.an) ? name : mPartsInfo.an;
            }
        }
    }

    /// <summary>
    /// Loads a part's prefab from the bundle and asset that PartsInfo resolves, instantiates it and
    /// applies its stored placement. Start and end are logged with the part name.
    /// </summary>
    private IEnumerator LoadPartsPrefabAsync(Transform sceneRootTransform, SearchMapPartsInfo parts)
    {
        Debug.Log("LoadPartsPrefab begin:" + parts.n);
        var pi = new PartsInfo(parts);
        yield return ResourceCtl.instance.LoadAssetBundleAssetAsync<GameObject>(pi.assetBundleName, pi.assetName, prefab =>
        {
            Debug.Log("LoadPartsPrefab end:" + parts.n);

            var partsRoot = Instantiate<GameObject>(prefab).transform;

            pi.Apply(sceneRootTransform, partsRoot, parts);
        });
    }

    /// <summary>
    /// Walks a "/"-separated path from the scene root and creates each missing level as an empty
    /// GameObject. "props/trees" under root R returns R/props/trees and creates "props" or "trees"
    /// only if they are absent.
    /// </summary>
    protected static Transform GetParentTransform(Transform sceneRootTransform, string path)
    {
        var parent = sceneRootTransform;
        foreach (var levelName in path.Split('/'))
        {
            var child = parent.Find(levelName);
            if (child == null)
            {
                child = new GameObject().transform;
                child.name = levelName;
                child.SetParent(parent);
            }
            parent = child;
        }
        return parent;
    }

    /// <summary>
    /// Editor helper: it clears all scene roots and starts from an empty map description.
    /// </summary>
    public void InitializeSearchMap()
    {
        mapRootTransform.DestroyAllChildImmediate();
        mapInfo = new SearchMapInfo();
    }

    /// <summary>
    /// エディタ用
    /// </summary>
    public IEnumerator LoadSearchMapEnumerator()
    {
        return LoadSearchMapEnumerator(null);
    }
    /// <summary>
    /// Rebuilds the map: it clears the old scene roots, loads map info and scripts, instantiates
    /// each scene prefab in order, and records the portal node for the antenna. The handle, when
    /// given, receives a progress rate, so Prepare and map-change loading can show progress.
    /// </summary>
    public IEnumerator LoadSearchMapEnumerator(ProgressController.Handle handle)
    {
        mapRootTransform.DestroyAllChildImmediate();

        //スクリプトやマップ情報を読み込む
        yield return LoadMapInfoAsync(mapNo, mapInfo =>
        {
            this.mapInfo = mapInfo;
        });

        // Progress is counted in Count + 1 steps. With 3 scenes the rate is 0.25 after loading the
        // info, still 0.25 after scene 0, then 0.5 and 0.75, and it reaches completion only
        // through handle.Complete.
        if (handle != null)
            handle.rate = 1.0f / (mapInfo.scenes.Count + 1);

        //シーンを読み込む
        for (int i = 0; i < mapInfo.scenes.Count; i++)
        {
            // Setting sceneNo hides the previous scene's root, so after the loop only the last
            // scene's root can be active.
            sceneNo = i;

            yield return RevertSearchMapSceneAsync();

            if (handle != null)
                handle.rate = (i + 1.0f) / (mapInfo.scenes.Count + 1);
        }

        //ポータル座標を教えてあげる
        for (int nn = 0; nn < mapInfo.nodes.Count; ++nn)
        {
            // Each node's scene tags are split on commas, skipping empty entries. If several nodes
            // lie in "portal"-tagged scenes, the last such node sets the antenna's portal.
            var n = mapInfo.nodes[nn];
            var sce = mapInfo.scenes[n.sn];
            var tags = sce.tags != null ? sce.tags.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries) : new string[0];
            foreach (var tag in tags)
            {
                if (tag == "portal")
                {
                    // mInterface is null when this runs from the editor, so the portal is not
                    // recorded there.
                    if (mInterface != null)
                    {
                        mInterface.antenna.portalPosition = n.positon;
                        mInterface.antenna.portalNodeNo = nn;
                    }
                }
            }
        }

        if (handle != null)
            handle.Complete();
    }

    /// <summary>
    /// データファイルを読み込みます　（パーツ情報は　読み込みません）
    /// </summary>
    public static IEnumerator LoadMapInfoAsync(int mapNo, Action<SearchMapInfo> onComplete)
    {
        // Loads every SoSearchMapData asset from "SearchMap/Data/MapEvent/sm<map>" and uses the
        // first one. The info passed to onComplete is null if the bundle holds none.
        var mapNoString = GetMapNoString(mapNo);

        SearchMapInfo mapInfo = null;

        yield return ResourceCtl.instance.LoadAssetBundleAllAssetAsync<SoSearchMapData>("SearchMap/Data/MapEvent/sm" + mapNoString, assets =>
        {
            if (0 < assets.Count())
            {
                var a = assets[0];
                mapInfo = a.mapInfo;

                // In play mode, nodes with a negative scene number are filled in from
                // GetNodeSceneNo, so later code can read node.sn directly. This writes into the
                // loaded asset's data.
                if (Application.isPlaying)
                {
                    for (var i = 0; i < mapInfo.nodes.Count; ++i)
                    {
                        var node = mapInfo.nodes[i];
                        if (node.sn < 0)
                        {
                            node.sn = mapInfo.GetNodeSceneNo(i);
                        }
                    }
                }

                // Each script runs in the shared Lua state with chunk name "@" plus the script
                // name. A failure is rethrown with that name, which stops the remaining scripts.
                foreach (var script in a.scripts)
                {
                    try
                    {
                        m.lua.luaState.doString(script.text, "@" + script.name);
                    }
                    catch (Exception e)
                    {
                        throw new Exception("something error:" + script.name, e);
                    }
                }
            }
        }).ToObservable().StartAsCoroutine();

        // Called after the load coroutine has finished, so the callback sees either the loaded
        // info or null.
        onComplete(mapInfo);
    }

    /// <summary>
    /// Animator state names for the outgoing and incoming scene in one move direction.
    /// </summary>
    class SceneChangeAnim
    {
        public string outAnim;
        public string inAnim;
    }

    /// <summary>
    /// Indexed by Direction, so the entry order must stay Up, Left, Right, Down. Max or Unable
    /// would index outside the list.
    /// </summary>
    private readonly List<SceneChangeAnim> mSceneChangeAnimList = new List<SceneChangeAnim>()
        {
            new SceneChangeAnim () {outAnim = "up_out", inAnim = "up_in"},
            new SceneChangeAnim () {outAnim = "left_out", inAnim = "left_in"},
            new SceneChangeAnim () {outAnim = "right_out", inAnim = "right_in"},
            new SceneChangeAnim () {outAnim = "down_out", inAnim = "down_in"},
        };

    public DG.Tweening.Ease splitEase = DG.Tweening.Ease.OutQuad;
    /// <summary>
    /// Left and right split transitions map the "all" child's x from the AllXStart to the AllXEnd
    /// value onto the split line from the SplitXStart to the SplitXEnd value. Fields without an
    /// initializer start at 0.
    /// </summary>
    protected float leftAllXStart = -7.2f;
    protected float leftAllXEnd;
    protected float leftSplitXStart;
    protected float leftSplitXEnd = 1;

    protected float rightAllXStart = 7.2f;
    protected float rightAllXEnd;
    protected float rightSplitXStart = 1;
    protected float rightSplitXEnd;

    /// <summary>
    /// About 0.667 seconds for each crossfade-in or crossfade-out.
    /// </summary>
    public float crossFadeTime = 20.0f / 30.0f;
    public float splitSmooth = 0.5f;
    private const float crossFadeOffset_x = -15.0f;
    private const float crossFadeOffset_y = -30.0f;

    public static readonly Vector3 currentScenePosition = Vector3.zero;
    /// <summary>
    /// Offscreen spot at (-15, -30, 0) where an incoming or hidden scene sits. The crossfade camera
    /// is placed over it at z -10.
    /// </summary>
    public static readonly Vector3 crossFadeScenePosition = new Vector3(crossFadeOffset_x, crossFadeOffset_y);
    public static readonly Vector3 mainCameraPosition = new Vector3(0, 0, -10);

    /// <summary>
    /// Orthographic size restored on the main camera after every crossfade move.
    /// </summary>
    public static float defaultCameraSize = 6.4f;

    /// <summary>
    /// Custom objects created for the current scene. SceneInitAsync swaps this list with the old
    /// list, and SceneStartAsync disposes the old one.
    /// </summary>
    private List<RootObjectBase> mGameObjectListCustomScene = new List<RootObjectBase>();

    private List<RootObjectBase> mGameObjectListOldCustomScene = new List<RootObjectBase>();

    /// <summary>
    /// Holds the LUT textures, keyed by end time and by name. InitializeLut fills it and ReleaseLut
    /// disposes it.
    /// </summary>
    private SearchMapScenes.TimeZoneCtl timeZoneCtl = new SearchMapScenes.TimeZoneCtl();
    /// <summary>
    /// Coroutines queued to run once at the next search start. SearchStartEventAsync runs them in
    /// order and then clears the list.
    /// </summary>
    public List<IEnumerator> onSearchStartEnumerator = new List<IEnumerator>();

    protected GameObject mCurrentSceneGameObj;
    private GameObject mOldSceneGameObj;

    private Texture2D mCurrentLutTexture;

    private CameraFilterPack_Blend2Camera_SplitScreen mSplitScreen;

    private readonly string gameOverAssetName = "text_gameover";

    /// <summary>
    /// Hides the scene by moving it to the offscreen crossfade position. A second call while hidden
    /// returns false and changes nothing.
    /// </summary>
    public override bool Hide()
    {
        if (isHide)
        {
            return false;
        }
        isHide = true;
        mCurrentSceneGameObj.transform.position = crossFadeScenePosition;
        return true;
    }

    /// <summary>
    /// Moves the scene back to the origin and re-applies the current LUT to the main camera.
    /// </summary>
    public override void Show()
    {
        isHide = false;
        mCurrentSceneGameObj.transform.position = currentScenePosition;
        SetLutTexture("Main Camera", mCurrentLutTexture);
    }

    /// <summary>
    /// Moves along the current node's link in the given direction.
    /// </summary>
    public IEnumerator CrossFadeScene(Direction moveDirection = Direction.Up, int moveCost = 0)
    {
        var link = mapInfo.nodes[nodeNo].l[(int)moveDirection];
        return CrossFadeScene(link.n, moveDirection, moveCost);
    }

    /// <summary>
    /// Moves to nextNodeNo with an animated transition. The old scene stays at the origin under the
    /// main camera, and the new one is placed offscreen under the crossfade camera. Up and Down
    /// blend the two cameras, while Left and Right sweep a split screen. The method returns right
    /// after subscribing, so a caller that yields it does not wait for the transition, which ends
    /// in SceneStartAsync.
    /// </summary>
    public IEnumerator CrossFadeScene(int nextNodeNo, Direction moveDirection = Direction.Up, int moveCost = 0)
    {
        int outNodeNo = nodeNo;

        // イベント停止
        main.LockEventSystem();

        // The crossfade camera sits over the offscreen position at the main camera's z, so it
        // renders the incoming scene there.
        Camera crossFadeCamera = main.crossFade.crossFadeCamera;
        crossFadeCamera.transform.position = crossFadeScenePosition + new Vector3(0, 0, mainCameraPosition.z);

        // When both nodes share a scene, CreateSceneNodeInstance returns the same root, so the old
        // and current scene objects are the same GameObject.
        mOldSceneGameObj = mCurrentSceneGameObj;
        mCurrentSceneGameObj = CreateSceneNodeInstance(nextNodeNo);

        var currentSceneRoot = mCurrentSceneGameObj.transform;
        currentSceneRoot.position = crossFadeScenePosition;
        currentSceneRoot.gameObject.SetActive(true);

        Camera mainCamera = main.crossFade.mainCamera;

        var outSceneRoot = mOldSceneGameObj.transform;
        outSceneRoot.position = currentScenePosition;
        outSceneRoot.gameObject.SetActive(true);

        // From here on nodeNo is the destination. The LUT for the new node goes on the crossfade
        // camera, which shows the incoming scene.
        yield return SceneInitAsync(outNodeNo, nextNodeNo);
        yield return DecideLutTexture();
        SetLutTexture("CrossFadeCamera", mCurrentLutTexture);

        searchObjCtl.SetupNextSceneObjects(GetCurrentSceneRoot());

        // The out animator is forced to its first frame with Update(0), so the outgoing scene
        // takes its start pose before the next render.
        var outAnimator = outSceneRoot.GetComponent<Animator>();
        outAnimator.runtimeAnimatorController = mSceneChangeAnimaterController;
        outAnimator.enabled = true;
        outAnimator.speed = 1;
        outAnimator.Play(mSceneChangeAnimList[(int)moveDirection].outAnim, -1, 0);
        outAnimator.Update(0);

        var inAnimator = currentSceneRoot.GetComponent<Animator>();
        inAnimator.runtimeAnimatorController = mSceneChangeAnimaterController;
        inAnimator.enabled = true;
        inAnimator.Play(mSceneChangeAnimList[(int)moveDirection].inAnim, -1, 0);
        inAnimator.speed = 1;

        // Defer postpones creating the crossfade or split stream until WhenAll subscribes, so it
        // starts alongside the animation streams.
        IObservable<Unit> intensityStream = null;
        switch (moveDirection)
        {
            case Direction.Up:
            case Direction.Down:
                intensityStream = Observable.Defer(() => main.crossFade.CrossInObservable(crossFadeTime)
                    .Select(_ => Unit.Default));
                break;

            // The split screen starts from the left edge for Left moves and from the right edge
            // for Right moves, with opposite rotation signs.
            case Direction.Left:
                mSplitScreen.SplitX = 0;
                mSplitScreen.SwitchCameraToCamera2 = 1;
                mSplitScreen.Rotation = -1.57f;
                intensityStream = Observable.Defer(() => SplitSceneChange(leftAllXStart, leftAllXEnd,
                    leftSplitXStart, leftSplitXEnd, inAnimator, currentSceneRoot));
                break;

            case Direction.Right:
                mSplitScreen.SplitX = 1;
                mSplitScreen.SwitchCameraToCamera2 = 1;
                mSplitScreen.Rotation = 1.57f;
                intensityStream = Observable.Defer(() => SplitSceneChange(rightAllXStart, rightAllXEnd,
                    rightSplitXStart, rightSplitXEnd, inAnimator, currentSceneRoot));
                break;
        }

        // Each stream completes on the first frame its animator stops playing. The outgoing side
        // then runs the Lua exit hook, and the incoming side moves the antenna to the new node.
        var outAnimStream = this.UpdateAsObservable()
            .First(_ => !outAnimator.IsPlaying())
            .SelectMany(_ =>
            {
                Debug.Log("outAnim end");
                return SceneExitAsync(outNodeNo, nextNodeNo).ToObservable();
            });

        var inAnimStream = this.UpdateAsObservable()
            .First(_ => !inAnimator.IsPlaying())
            .Do(_ =>
            {
                Debug.Log("inAnim end");
                UpdateAntenna();
            });

        // Cleanup waits for prepare, the blend, and both animations. It then hides the old scene,
        // brings the new scene and the cameras back to their default places and sizes, moves the
        // LUT to the main camera, switches off the blend used, and starts the new node.
        Observable.WhenAll(ScenePrepareAsync().ToObservable(), intensityStream, outAnimStream, inAnimStream)
            .SelectMany(_ =>
            {
                mOldSceneGameObj.SetActive(false);
                searchObjCtl.ResetOldObjectMaterials();
                mOldSceneGameObj = null;

                currentSceneRoot.position = currentScenePosition;
                mainCamera.transform.position = mainCameraPosition;
                mainCamera.orthographicSize = defaultCameraSize;
                crossFadeCamera.transform.position = crossFadeScenePosition + new Vector3(0, 0, mainCameraPosition.z);

                SetLutTexture("Main Camera", mCurrentLutTexture);

                switch (moveDirection)
                {
                    case Direction.Up:
                    case Direction.Down:
                        main.crossFade.intensity = 0;
                        crossFadeCamera.gameObject.SetActive(false);
                        break;

                    case Direction.Left:
                    case Direction.Right:
                        mSplitScreen.enabled = false;
                        main.crossFade.crossFadeCamera.gameObject.SetActive(false);
                        break;
                }

                return SceneStartAsync(nextNodeNo, moveCost);
            })
            .Subscribe(results => Debug.Log("scene change end."));
    }

    /// <summary>
    /// Moves the antenna to the current node's map position. It does nothing while the menu is
    /// missing.
    /// </summary>
    private void UpdateAntenna()
    {
        if (mInterface != null)
        {
            mInterface.antenna.position = mapInfo.nodes[nodeNo].positon;
        }
    }

    /// <summary>
    /// Rebuilds the LUT registry. Without a Lua time_zone table the textures come from settings.
    /// Otherwise each Lua entry gives an end time from "e" (default -1) and a texture name from
    /// "n", and each is loaded in order.
    /// </summary>
    private IEnumerator InitializeLut()
    {
        timeZoneCtl.Release();
        var timeZone = m.lua.luaState.getTable("scenario.init.time_zone");
        if (timeZone == null)
        {
            foreach(var lut in settings.time.lutTable)
            {
                timeZoneCtl.Entry(lut.endTime, lut.lutTexture);
            }
            yield break;
        }

        var timeZones = timeZone.Select(a => new { endTime = ((LuaTable)a.value).GetIntValue("e", -1), name = (string)((LuaTable)a.value)["n"] }).ToArray();
        foreach (var a in timeZones)
        {
            yield return timeZoneCtl.Entry(a.endTime, a.name);
        }
        yield return null;
    }

    /// <summary>
    /// Disposes the LUT controller once and then nulls it, so a second call does nothing.
    /// </summary>
    private void ReleaseLut()
    {
        if (timeZoneCtl == null) return;

        timeZoneCtl.Dispose();
        timeZoneCtl = null;
    }

    /// <summary>
    /// A LUT name in localFlag.lutTextureName takes priority, and an unregistered name is loaded on
    /// demand with end time int.MaxValue. With no name, or when loading yields nothing, the texture
    /// is picked from the Lua clock SMTM_GETTIME.
    /// </summary>
    private IEnumerator DecideLutTexture()
    {
        mCurrentLutTexture = null;

        var lutTextureName = (string)m.lua.luaState["localFlag.lutTextureName"];
        if (!string.IsNullOrEmpty(lutTextureName))
        {
            mCurrentLutTexture = timeZoneCtl.GetLutTexture(lutTextureName);
            if (mCurrentLutTexture == null)
            {
                yield return timeZoneCtl.Entry(int.MaxValue, lutTextureName);
                mCurrentLutTexture = timeZoneCtl.GetLutTexture(lutTextureName);
            }
        }

        if (mCurrentLutTexture == null)
        {
            int time = (int)(double)m.lua.luaState.getFunction("SMTM_GETTIME").call();
            mCurrentLutTexture = timeZoneCtl.GetLutTexture(time);
        }
    }

    private void SetLutTexture(string cameraName, Texture2D lutTexture)
    {
        m.instance.SetLutTexture(cameraName, lutTexture);
    }

    /// <summary>
    /// Calls the Lua hook smScenePrepare for the current nodeNo, which SceneInitAsync has already
    /// switched to the destination during moves.
    /// </summary>
    private IEnumerator ScenePrepareAsync()
    {
        yield return LuaCtl.CallAsCoroutineAsync(m.lua.luaState.getFunction("smScenePrepare"), nodeNo);
    }

    /// <summary>
    /// Finishes a move. It charges energy and updates the UI for the new node, then checks for game
    /// over both before and after the node's "start" event, and releases the event lock from the
    /// transition. If no scene change is pending, it runs the search-start hooks, saves and resumes
    /// searching.
    /// </summary>
    public IEnumerator SceneStartAsync(int nextNodeNo, int moveCost)
    {
        //エネルギー消費
        yield return ConsumeEnergy(moveCost);

        //イベント開始
        //字幕等の各画面の有効化 & GAMEOVER判定
        mInterface.UpdateMoveButton();
        mapScene.viewMap.SetPosition(nodeNo);
        mInterface.SetTipsMessage();
        mInterface.ClearToggle();

        RemoveOldSceneCustomObjects();

        // An energy of 0 after charging leads to the game-over dialog. Paying tickets continues
        // the move, and declining applies game over and leaves the method.
        if ((int)playerInfo.energy == 0)
        {
            var isExit = false;
            yield return GameOverObservable(gameOverEffectParent, m.GetMessage("Ticket", "NotEnoughEnergyTitle"), m.GetMessage("Ticket", "NotEnoughEnergy"))
                .StartAsCoroutine(isGameOver => isExit = isGameOver);
            if (isExit)
            {
                main.PopLockEventSystem(-1);
                yield return ApplyGameOver();
                yield break;
            }
        }

        // The start event can spend energy itself, so the same check repeats after it closes.
        yield return EventAsync(nextNodeNo, "start");
        //何故か子の呼出しがdoStringされているせいでlua関数内でコルーチンを使用してもlua側でyieldされない
        yield return CloseEvent();

        if ((int)playerInfo.energy == 0)
        {
            var isExit = false;
            yield return GameOverObservable(gameOverEffectParent, m.GetMessage("Ticket", "NotEnoughEnergyTitle"), m.GetMessage("Ticket", "NotEnoughEnergy"))
                .StartAsCoroutine(isGameOver => isExit = isGameOver);
            if (isExit)
            {
                main.PopLockEventSystem(-1);
                yield return ApplyGameOver();
                yield break;
            }
        }

        // Releases the lock that CrossFadeScene, WarpScene or ChangeMapAsync took.
        main.PopLockEventSystem(-1);

        var analyticsParam = (LuaTable)m.lua.luaState.getFunction("smSceneChangeEnd").call();
        AnalyticsCtl.Entry("map.move", analyticsParam);

        // If the menu reports a pending scene change, the move ends here with no search hooks,
        // save or search restart.
        if (mInterface.CheckNextScene())
        {
            yield break;
        }

        //サーチコールバックがあるならコール
        yield return SearchStartEventAsync();

        // Clearing the move marker before saving means a resume from this save does not replay the
        // move.
        playerInfo.moveDirection = -1;

        ApplyPlayTime();

        yield return SaveSaveData();

        mInterface.BeginSearch();
    }

    /// <summary>
    /// Runs the queued coroutines, then the current node's "search_start" event. Count is read on
    /// every pass, so entries added while the queue runs also execute before Clear.
    /// </summary>
    public IEnumerator SearchStartEventAsync()
    {
        if (mInterface.CheckNextScene())
        {
            yield break;
        }

        for (var i = 0; i < onSearchStartEnumerator.Count; ++i)
        {
            yield return onSearchStartEnumerator[i];
        }
        onSearchStartEnumerator.Clear();

        yield return CallCurrentNodeEvent("search_start");
    }

    /// <summary>
    /// Returns the direction of the first link that leads to toNodeNo. If that link is not movable,
    /// the search stops and Max is returned even if another link leads to the same node.
    /// </summary>
    public Direction GetMoveDirection(int fromNodeNo, int toNodeNo)
    {
        var from = mapInfo.nodes[fromNodeNo];
        for (int i = 0; i < from.l.Length; ++i)
        {
            var to = from.l[i];
            if (to.n == toNodeNo)
            {
                if (IsMovable(fromNodeNo, (Direction)i))
                {
                    return (Direction)i;
                }
                break;
            }
        }
        return Direction.Max;
    }

    /// <summary>
    /// Reads the link's mc cost string as one number or a "min-max" range. An empty string counts
    /// as 0. The cost is charged only when IsNeedMoveEnergy says so and is then scaled by the Lua
    /// move effector.
    /// </summary>
    public int GetMoveCost(int nodeNo, Direction direction)
    {
        var node = mapInfo.nodes[nodeNo];
        var nextNodeNo = node.l[(int)direction].n;
        var cost = node.l[(int)direction].mc;
        if (string.IsNullOrEmpty(cost))
        {
            cost = "0";
        }

        // The string is parsed before the energy check, so a non-numeric mc throws even on a free
        // move.
        var ints = cost.Split('-').Select(int.Parse).ToArray();

        var moveCost = 0;
        if (IsNeedMoveEnergy(nodeNo, direction))
        {
            // "4" costs 4. "3-6" uses UnityEngine.Random.Range with an exclusive upper bound and
            // gives 3, 4 or 5. Any other number of parts leaves the cost at 0.
            switch (ints.Length)
            {
                case 1:
                    moveCost = ints[0];
                    break;
                case 2:
                    moveCost = UnityEngine.Random.Range(ints[0], ints[1]);
                    break;
            }

            moveCost = ApplyMoveEffector(nodeNo, nextNodeNo, moveCost);
        }

        return moveCost;
    }

    public int ApplyMoveEffector(int nodeNo, int nextNodeNo, int cost)
    {
        var effector = (LuaTable)m.lua.luaState.getFunction("plGetMoveEffector").call(nodeNo, nextNodeNo);
        // en_rate multiplies the cost and the result is truncated toward zero. Cost 5 at rate 0.5
        // gives 2.
        cost = (int)(cost * (double)effector["en_rate"]);

        return cost;
    }


    /// <summary>
    /// Asks Lua whether the player has already traveled from nodeNo to the neighbor in that
    /// direction.
    /// </summary>
    public bool IsMovedDirection(int nodeNo, Direction direction)
    {
        var nextNodeNo = GetNextNodeNo(nodeNo, direction);
        return (bool)m.lua.luaState.getFunction("smIsMovedTo").call(nodeNo, nextNodeNo);
    }

    /// <summary>
    /// The first trip along a route costs energy. Repeat trips are free unless the route always
    /// consumes.
    /// </summary>
    public bool IsNeedMoveEnergy(int nodeNo, Direction direction)
    {
        return IsAlwaysConsumeMoveEnergy(nodeNo, direction) || !IsMovedDirection(nodeNo, direction);
    }

    /// <summary>
    /// A route flag from Lua is looked up in globalMapFlag.alwaysConsumeRoute. If present, its
    /// boolean decides. Otherwise the link's own ac setting applies.
    /// </summary>
    public bool IsAlwaysConsumeMoveEnergy(int nodeNo, Direction direction)
    {
        int next = GetNextNodeNo(nodeNo, direction);
        var flag = (string)m.lua.luaState.getFunction("getRouteConsumeFlag").call(nodeNo, next);
        var alwaysConsumeFlags = (LuaTable)m.lua.luaState["globalMapFlag.alwaysConsumeRoute"];
        var flagData = alwaysConsumeFlags[flag];
        if (flagData == null)
        {
            SearchMapInfo.SceneNode node = this.mapInfo.nodes[nodeNo];
            return node.l[(int)direction].ac;
        }
        else
        {
            return (bool)flagData;
        }
    }

    /// <summary>
    /// 方向にある次のノード番号を返します
    /// 方向がない場合　-1を返します
    /// </summary>
    /// <param name="direction"></param>
    public int GetNextNodeNo(int nodeNo, Direction direction)
    {
        // Directions past the end of the link array give -1. A negative direction indexes below 0
        // and throws.
        var node = mapInfo.nodes[nodeNo];

        var i = (int)direction;
        int nextNodeNo = -1;
        if (i < node.l.Length)
        {
            nextNodeNo = node.l[i].n;
        }
        return nextNodeNo;
    }

    public int GetNextNodeNo(Direction direction)
    {
        return GetNextNodeNo(nodeNo, direction);
    }

    /// <summary>
    /// Adds value to energy, clamped to 0 and energyMax. At energy 10, max 30 and value -15 the
    /// result is 0, and at value +25 it is 30. The popup shows the unclamped value, and the bar
    /// tweens to the clamped one. The method waits for the animation, then runs the Lua gear damage
    /// postprocess.
    /// </summary>
    public IEnumerator AddEnergy(int value, float time = 0.6f)
    {
        var energy = (int)playerInfo.energy + value;
        if (energy < 0)
        {
            energy = 0;
        }
        else if ((int)playerInfo.energyMax < energy)
        {
            energy = (int)playerInfo.energyMax;
        }
        playerInfo.energy.value = energy;

        // ゲーム内UIの更新
        mInterface.playerEnergyPopup.Entry(value, () =>
        {
            mInterface.playerEnergy.To(energy, time, DG.Tweening.Ease.OutQuad);
        });

        // If the map is disposed while waiting, the method stops without running the Lua
        // postprocess.
        while (isEnergyAnimating)
        {
            yield return null;

            // コルーチン終了待ちの間に　解放されたらここまで。
            if (instance == null)
            {
                yield break;
            }
        }

        // エネルギー処理を呼び出す
        yield return LuaCtl.CallAsCoroutineAsync("plApplySrGear", "damage_postprocess");
    }

    /// <summary>
    /// True while popups are queued or the energy bar is still tweening.
    /// </summary>
    public bool isEnergyAnimating { get { return 0 < mInterface.playerEnergyPopup.entryCount || mInterface.playerEnergy.isTweening; } }
    /// <summary>
    /// A cost of 0 skips the popup, the animation wait and the gear postprocess completely.
    /// </summary>
    public IEnumerator ConsumeEnergy(int cost)
    {
        if (cost == 0)
        {
            yield break;
        }

        yield return AddEnergy(-cost);
    }

    /// <summary>
    /// Returns the existing root of the node's scene and reparents it under the map root, without
    /// creating a copy. Any failure, such as a bad node number or a missing scene root, is rethrown
    /// with the node number in the message.
    /// </summary>
    private GameObject CreateSceneNodeInstance(int nodeNo)
    {
        try
        {
            var sceneNo = mapInfo.nodes[nodeNo].sn;
            var obj = GetSceneRootTransform(sceneNo).gameObject;
            obj.transform.parent = mapRootTransform;

            return obj;
        }
        catch (Exception e)
        {
            throw new Exception("CreateSceneNodeInstance nodeNo:" + nodeNo, e);
        }
    }

    private int GetSceneNo(int nodeNo)
    {
        return mapInfo.nodes[nodeNo].sn;
    }

    /// <summary>
    /// Drives the split-screen line from the incoming scene's animation. Every LateUpdate while the
    /// animator plays, it reads the x of the scene's "all" child, converts it to progress t between
    /// allXStart and allXEnd, and moves the split and its edge softness with t. The stream
    /// completes when the animation stops.
    /// </summary>
    private IObservable<Unit> SplitSceneChange(float allXStart, float allXEnd, float splitXStart, float splitXEnd, Animator inAnimator, Transform sceneRootTransform)
    {
        var cameraRef = main.crossFade.crossFadeCamera;

        // 補正値を作る
        float crossFadeWidth = cameraRef.pixelHeight * 9f / 16f;
        // Limits the split range to a 9:16-wide band around the screen center. On a 1920x1080
        // camera the band is 607.5 px, so split 0 maps to about 0.342 and split 1 to about 0.658.
        splitXStart = (splitXStart - 0.5f) * crossFadeWidth / cameraRef.pixelWidth + 0.5f;
        splitXEnd = (splitXEnd - 0.5f) * crossFadeWidth / cameraRef.pixelWidth + 0.5f;

        // The split follows the "all" child's local x, which the scene-change animation moves.
        var allTransform = sceneRootTransform.Find(mSceneAllNodeName);

        mSplitScreen.SplitX = splitXStart;
        mSplitScreen.Smooth = splitSmooth;
        mSplitScreen.enabled = true;
        cameraRef.gameObject.SetActive(true);

        return Observable.EveryLateUpdate()
            .TakeWhile(_ => inAnimator.IsPlaying())
            .Do(_ =>
            {
                // For a Left move, x runs from -7.2 to 0. At x = -3.6, t is 0.5, the split sits
                // halfway, and the softness is 0.5 * (1 - 0.25) = 0.375.
                float t = (allTransform.localPosition.x - allXStart) / (allXEnd - allXStart);

                float x = splitXStart + (splitXEnd - splitXStart) * t;
                mSplitScreen.SplitX = x;
                // 近くにくると徐々に滑らかさをなくす
                mSplitScreen.Smooth = splitSmooth * (1.0f - t * t);
            })
            .Select(_ => Unit.Default);
    }

    #region Game Over

    /// <summary>
    /// クロスフェードで遷移してマップに戻る場合（死亡、リトライ止め等）
    /// </summary>
    public void FadeOutAndReturnScene(Direction moveDirection = Direction.Up, int moveCost = 0)
    {
        // Animates a failed move: the current scene plays its outward animation and then comes
        // back from the opposite side. Energy is charged in between, and the game-over dialog
        // follows. The move is undone visually only, and nodeNo is not changed.
        var moveOppositeDirection = oppositeDirection[(int)moveDirection];

        // イベント停止
        main.LockEventSystem();

        Camera mainCamera = main.crossFade.mainCamera;
        Camera crossFadeCamera = main.crossFade.crossFadeCamera;

        // Both backgrounds go black for the animation. The original colors are put back only when
        // the player continues.
        var mainCameraBackgroundColor = mainCamera.backgroundColor;
        var crossFadeCameraBackgroundColor = crossFadeCamera.backgroundColor;

        crossFadeCamera.transform.position = crossFadeScenePosition + new Vector3(0, 0, mainCameraPosition.z);
        crossFadeCamera.backgroundColor = Color.black;
        mainCamera.backgroundColor = Color.black;

        //シーンを移動したように見せる
        var currentSceneRoot = mCurrentSceneGameObj.transform;
        // The same scene object plays both halves, first leaving from the origin and later
        // entering from the offscreen position.
        currentSceneRoot.position = currentScenePosition;
        currentSceneRoot.gameObject.SetActive(true);
        var sceneAnimator = currentSceneRoot.GetComponent<Animator>();
        sceneAnimator.runtimeAnimatorController = mSceneChangeAnimaterController;
        sceneAnimator.enabled = true;
        sceneAnimator.speed = 1;
        sceneAnimator.Play(mSceneChangeAnimList[(int)moveDirection].outAnim, -1, 0);
        sceneAnimator.Update(0);

        var outAnimStream =
            this.UpdateAsObservable()
                .First(_ => !sceneAnimator.IsPlaying())
                .Do(_ => Debug.Log("outAnim end"));


        // After the outward half finishes, energy is charged and a 0.5 second pause follows. The
        // scene then returns with the opposite direction's in-animation and blend.
        Observable.WhenAll(CreateCrossFadeStream(moveDirection, sceneAnimator, currentSceneRoot), outAnimStream)
            .SelectMany(_ =>
            {
                //エネルギー減少
                return ConsumeEnergy(moveCost);
            })
            .Delay(TimeSpan.FromSeconds(0.5f))
            .SelectMany(_ =>
            {
                EndCrossFade(moveDirection, currentSceneRoot);

                currentSceneRoot.position = crossFadeScenePosition;
                sceneAnimator.Play(mSceneChangeAnimList[(int)moveOppositeDirection].inAnim, -1, 0);
                return Observable.WhenAll(CreateCrossFadeStream(moveOppositeDirection, sceneAnimator, currentSceneRoot),
                    this.UpdateAsObservable()
                        .First(__ => !sceneAnimator.IsPlaying()));
            }).SelectMany(_ =>
            {
                EndCrossFade(moveOppositeDirection, currentSceneRoot);

                // This path always ends in the game-over sequence, whatever energy remains after
                // the charge.
                return GameOverObservable(gameOverEffectParent, m.GetMessage("Ticket", "NotEnoughEnergyTitle"), m.GetMessage("Ticket", "NotEnoughEnergy"));
            })
            .Subscribe(isGameOver =>
            {
                // Releases the lock taken at the start. Game over applies the penalty and leaves
                // for base camp, and continuing clears the move marker and toggles and restores
                // the camera backgrounds.
                main.PopLockEventSystem(-1);

                if (isGameOver)
                {
                    ApplyGameOver().ToObservable().StartAsCoroutine();
                }
                else
                {
                    // インターフェースに反映
                    playerInfo.moveDirection = -1;
                    mInterface.ClearToggle();

                    crossFadeCamera.backgroundColor = crossFadeCameraBackgroundColor;
                    mainCamera.backgroundColor = mainCameraBackgroundColor;
                }
            });

    }

    /// <summary>
    /// Builds the same blend as CrossFadeScene but without Defer. For Left and Right, the split
    /// screen is therefore set up and enabled as soon as this method is called.
    /// </summary>
    private IObservable<Unit> CreateCrossFadeStream(Direction moveDirection, Animator sceneAnimator, Transform currentSceneRoot)
    {
        Camera crossFadeCamera = main.crossFade.crossFadeCamera;
        crossFadeCamera.transform.position = crossFadeScenePosition + new Vector3(0, 0, mainCameraPosition.z);


        IObservable<Unit> intensityStream = null;
        switch (moveDirection)
        {
            case Direction.Up:
            case Direction.Down:
                intensityStream = main.crossFade.CrossInObservable(crossFadeTime)
            .Select(_ => Unit.Default);
                break;

            case Direction.Left:
                mSplitScreen.SplitX = 0;
                mSplitScreen.SwitchCameraToCamera2 = 1;
                mSplitScreen.Rotation = -1.57f;
                intensityStream = SplitSceneChange(leftAllXStart, leftAllXEnd,
                    leftSplitXStart, leftSplitXEnd, sceneAnimator, currentSceneRoot);

                break;

            case Direction.Right:
                mSplitScreen.SplitX = 1;
                mSplitScreen.SwitchCameraToCamera2 = 1;
                mSplitScreen.Rotation = 1.57f;
                intensityStream = SplitSceneChange(rightAllXStart, rightAllXEnd,
                    rightSplitXStart, rightSplitXEnd, sceneAnimator, currentSceneRoot);
                break;
        }

        return intensityStream;
    }

    /// <summary>
    /// Returns the scene to the origin and puts the crossfade camera over the main camera. It then
    /// turns off whichever blend the direction used.
    /// </summary>
    private void EndCrossFade(Direction moveDirection, Transform currentSceneRoot)
    {
        Camera crossFadeCamera = main.crossFade.crossFadeCamera;

        currentSceneRoot.position = currentScenePosition;
        crossFadeCamera.transform.position = main.crossFade.mainCamera.transform.position;

        switch (moveDirection)
        {
            case Direction.Up:
            case Direction.Down:
                main.crossFade.Disable();
                break;

            case Direction.Left:
            case Direction.Right:
                mSplitScreen.enabled = false;
                main.crossFade.crossFadeCamera.gameObject.SetActive(false);

                break;
        }
    }

    /// <summary>
    /// The first argument is the previous node (-1 on first entry). nodeNo and the saved node
    /// switch to the destination before the Lua init hook runs, and the custom-object lists are
    /// swapped at the same point.
    /// </summary>
    private IEnumerator SceneInitAsync(int nodeNo, int nextNodeNo)
    {
        this.nodeNo = nextNodeNo;
        playerInfo.nodeNo = nextNodeNo;
        ChangeCurrentCustomObjects(nodeNo, nextNodeNo);

        Adv.instance.rootTransform = GetCurrentSceneRoot().transform;

        yield return LuaCtl.CallAsCoroutineAsync(m.lua.luaState.getFunction("smSceneInit"), nodeNo, nextNodeNo);
    }

    /// <summary>
    /// カレント配置オブジェクトを変更します。
    /// </summary>
    private void ChangeCurrentCustomObjects(int nodeNo, int nextNodeNo)
    {
        // Swaps the lists without copying: the current objects become the old set, and the old
        // list, normally emptied by RemoveOldSceneCustomObjects, becomes the new current set.
        var lastList = mGameObjectListOldCustomScene;
        mGameObjectListOldCustomScene = mGameObjectListCustomScene;
        mGameObjectListCustomScene = lastList;
    }
    /// <summary>
    /// Disposes the previous scene's custom objects and empties that list, ready for the next swap.
    /// </summary>
    private void RemoveOldSceneCustomObjects()
    {
        for (var i = 0; i < mGameObjectListOldCustomScene.Count; ++i)
        {
            mGameObjectListOldCustomScene[i].Dispose();
        }
        mGameObjectListOldCustomScene.Clear();
    }

    /// <summary>
    /// The Lua exit hook runs only in play mode, and the gear status display is refreshed either
    /// way.
    /// </summary>
    private IEnumerator SceneExitAsync(int prevNodeNo, int nextNodeNo)
    {
        // 出口
        if (Application.isPlaying)
        {
            yield return LuaCtl.CallAsCoroutineAsync(m.lua.luaState.getFunction("smSceneExit"), prevNodeNo, nextNodeNo);
        }
        mInterface.UpdateSrGearStatus();
    }

    /// <summary>
    /// Moves to any node with a warp effect. Each camera animation name defaults to a teleport
    /// state, and "none" skips it. An optional time string must parse as an integer and is passed
    /// to SMTM_REST. The call order is WarpIn, scene init, hiding the old scene, exit, WarpOut,
    /// then SceneStartAsync, which releases the event lock.
    /// </summary>
    public IEnumerator WarpScene(int nextNodeNo, Color backGroundColor, string warpInCameraAnim = null, string warpOutCameraAnim = null, string time = null)
    {
        int prevNodeNo = nodeNo;

        if (string.IsNullOrEmpty(warpInCameraAnim))
        {
            warpInCameraAnim = "ScreenTeleportationIn";
        }
        if (string.IsNullOrEmpty(warpOutCameraAnim))
        {
            warpOutCameraAnim = "ScreenTeleportationOut";
        }

        // イベント停止
        main.LockEventSystem();

        // 準備完了するまで待つ
        yield return null;

        Camera mainCamera = main.crossFade.mainCamera;
        Camera crossFadeCamera = main.crossFade.crossFadeCamera;

        // The original background colors are saved and restored only after SceneStartAsync
        // returns, so a game over inside it leaves the warp color in place.
        var mainCameraBackgroundColor = mainCamera.backgroundColor;
        var crossFadeCameraBackgroundColor = crossFadeCamera.backgroundColor;

        crossFadeCamera.transform.position = crossFadeScenePosition + new Vector3(0, 0, mainCameraPosition.z);
        crossFadeCamera.backgroundColor = backGroundColor;
        mainCamera.backgroundColor = backGroundColor;

        mOldSceneGameObj = mCurrentSceneGameObj;
        mCurrentSceneGameObj = CreateSceneNodeInstance(nextNodeNo);
        yield return WarpIn(nextNodeNo, warpInCameraAnim);

        // Applied after the warp-in, so the LUT chosen by DecideLutTexture below reflects the
        // changed time.
        if (time != null)
        {
            m.lua.luaState.getFunction("SMTM_REST").call(int.Parse(time));
        }
        mCurrentSceneGameObj.gameObject.SetActive(true);

        yield return SceneInitAsync(nodeNo, nextNodeNo);
        yield return DecideLutTexture();
        SetLutTexture("CrossFadeCamera", mCurrentLutTexture);

        // A warp to the same node shares the same scene object, so it is not hidden. In other
        // cases, the old scene is hidden.
        if (prevNodeNo != nextNodeNo)
        {
            if (mOldSceneGameObj != null)
            {
                mOldSceneGameObj.SetActive(false);
            }
        }
        mOldSceneGameObj = null;

        RemoveOldSceneCustomObjects();

        yield return SceneExitAsync(prevNodeNo, nextNodeNo);

        yield return WarpOut(nextNodeNo, warpOutCameraAnim);

        yield return SceneStartAsync(nextNodeNo, 0);

        crossFadeCamera.backgroundColor = crossFadeCameraBackgroundColor;
        mainCamera.backgroundColor = mainCameraBackgroundColor;
    }

    /// <summary>
    /// Plays the camera's warp-in animation while the old scene stays visible. When the animation
    /// ends, it runs the Lua exit hook with only nextNodeNo. It also fades in the crossfade after a
    /// 1.5 second delay (none with "none"). Both must finish before the menu's scene exit and the
    /// material reset.
    /// </summary>
    public IEnumerator WarpIn(int nextNodeNo, string cameraAnimState)
    {
        Camera mainCamera = main.crossFade.mainCamera;

        var outSceneRoot = mOldSceneGameObj.transform;
        outSceneRoot.position = currentScenePosition;
        outSceneRoot.gameObject.SetActive(true);

        float delayCrossFade = 0.0f;
        IObservable<Unit> outAnimStream;
        if (cameraAnimState != "none")
        {
            Animator cameraAnimator = mainCamera.GetComponent<Animator>();
            cameraAnimator.Play(cameraAnimState, -1, 0);

            outAnimStream = this.UpdateAsObservable()
                .First(_ => !cameraAnimator.IsPlaying());

            delayCrossFade = 1.5f;
        }
        else
        {
            outAnimStream = Observable.ReturnUnit();
        }

        outAnimStream = outAnimStream.SelectMany(_ =>
        {
            Debug.Log("outAnim end");
            //死んでる場合とか・・・
            if (Application.isPlaying)
            {
                // Here smSceneExit receives only the destination. WarpScene calls it again through
                // SceneExitAsync with both node numbers.
                return LuaCtl.CallAsCoroutineAsync(m.lua.luaState.getFunction("smSceneExit"), nextNodeNo).ToObservable();
            }
            else
            {
                return Observable.Return(Unit.Default);
            }
        }).Do(_ =>
        {
            mInterface.UpdateSrGearStatus();
        });


        IObservable<Unit> intensityStream =
            Observable.Return(Unit.Default)
                .Delay(TimeSpan.FromSeconds(delayCrossFade))
                .SelectMany(_ => main.crossFade.CrossInObservable(crossFadeTime).AsUnitObservable());

        // The subscription clears isBusy, and the loop polls it each frame so the coroutine
        // resumes only after both streams have finished.
        var isBusy = true;
        Observable.WhenAll(outAnimStream, intensityStream)
            .Subscribe(_ =>
            {
                mInterface.SceneExit();
                searchObjCtl.ResetMaterials();
                isBusy = false;
            });

        while (isBusy)
        {
            yield return null;
        }

    }

    /// <summary>
    /// Shows the new scene at the origin, registers its search objects, and moves the LUT to the
    /// main camera. After the Lua prepare hook, it plays the camera's warp-out animation together
    /// with the crossfade-out and then disables the crossfade.
    /// </summary>
    public IEnumerator WarpOut(int nextNodeNo, string cameraAnimState)
    {
        Camera mainCamera = main.crossFade.mainCamera;

        var currentSceneRoot = mCurrentSceneGameObj.transform;
        currentSceneRoot.position = currentScenePosition;
        currentSceneRoot.gameObject.SetActive(true);

        searchObjCtl.Initialize(GetCurrentSceneRoot());
        SetLutTexture("Main Camera", mCurrentLutTexture);

        IObservable<Unit> outAnimStream;
        if (cameraAnimState != "none")
        {
            Animator cameraAnimator = mainCamera.GetComponent<Animator>();
            cameraAnimator.Play(cameraAnimState, -1, 0);

            outAnimStream = this.UpdateAsObservable()
                .First(_ => !cameraAnimator.IsPlaying())
                .Do(_ => Debug.Log("inAnim end"));
        }
        else
        {
            outAnimStream = Observable.ReturnUnit();
        }
        var intensityStream = main.crossFade.CrossOutObservable(crossFadeTime).Select(_ => Unit.Default);

        yield return ScenePrepareAsync();

        yield return Observable.WhenAll(outAnimStream, intensityStream).StartAsCoroutine();
        main.crossFade.Disable();
    }

    #endregion Game Over

    #region Public Scene
    /// <summary>
    /// Jumps to the base camp menu with a white-out and no arguments.
    /// </summary>
    public static void GoBaseCamp(SceneBase scene)
    {
        Dictionary<string, object> arg = null;
        main.sceneCtl.Jump(scene, "BaseCampMainMenu", arg, SceneCtl.Effect.WhiteOut).Subscribe();
    }

    public void GoBaseCamp()
    {
        GoBaseCamp(this);
    }

    /// <summary>
    /// Records play time, lets Lua apply the game-over penalty, and saves under this map's number
    /// before leaving for base camp.
    /// </summary>
    public IEnumerator ApplyGameOver()
    {
        ApplyPlayTime();
        m.lua.luaState.getFunction("applyGameOver").call();
        yield return SaveSaveData(mapNo);

        this.GoBaseCamp();
    }

    /// <summary>
    /// Marks the map cleared and runs the Lua exit-start hook with -1 as the destination. It then
    /// fades all BGM, saves, and opens the result scene with mapInfo and analytics enabled.
    /// </summary>
    public IEnumerator GoResult()
    {

        playerInfo.isMapCleared = true;
        yield return LuaCtl.CallAsCoroutineAsync("smSceneExitStart", nodeNo, -1);

        m.lua.luaState.getFunction("BGM_FADEOUTALL").call();
        
        ApplyPlayTime();

        yield return SaveSaveData();

        main.sceneCtl.Jump(this, "SearchMapResult", new Dictionary<string, object>()
            {
                { "mapInfo", mapInfo },
                { "sendAnalytics", true }
            }, SceneCtl.Effect.WhiteOut).Subscribe();
        

    }

    /// <summary>
    /// Same exit as GoResult but with no save: it runs the exit hook, fades the BGM and jumps to
    /// the named scene.
    /// </summary>
    public IEnumerator GoOtherScene(string nextSceneName)
    {
        yield return LuaCtl.CallAsCoroutineAsync("smSceneExitStart", nodeNo, -1);

        m.lua.luaState.getFunction("BGM_FADEOUTALL").call();

        main.sceneCtl.Jump(this, nextSceneName, null, SceneCtl.Effect.WhiteOut).StartAsCoroutine();

    }

    #endregion

    /// <summary>
    /// Game-over effects are placed under the menu canvas.
    /// </summary>
    private Transform gameOverEffectParent { get { return mInterface.canvas.transform; } }

    public IObservable<bool> GameOverObservable(Transform parent, string dialogTitle, string dialogMessage)
    {
        // 復活エネルギー
        var needTicket = m.ticketSettings.recoverEnergy;
        // Emits true when the player declines to continue. It plays the game-over effect and the
        // node's "gameover" event, then shows a dialog whose OK is enabled only when the player's
        // tickets cover recoverEnergy. Choosing OK refills energy and spends the tickets, and the
        // emitted value is then false.
        var isDialogClose = false;
        var isGameOver = false;
        // Any result other than "ok" counts as game over. The dialog's close button is disabled,
        // so the player must choose one of the two buttons.
        Action<object> onReturn = dialogResult =>
        {
            isDialogClose = true;

            if (dialogResult.ToString() != "ok")
            {
                isGameOver = true;
            }
            else
            {
                // Passing energyMax as the amount refills to the maximum from any level because
                // AddEnergy clamps. The refill runs without being awaited.
                AddEnergy((int)playerInfo.energyMax, 1.0f).ToObservable().StartAsCoroutine();
                m.lua.luaState.getFunction("plConsumeTicket").call(needTicket);
            }
        };

        return GameOverEffectAsync(parent).ToObservable()
            .SelectMany(_ => CallCurrentNodeEvent("gameover").ToObservable())
            .SelectMany(_ =>
            {
                return main.sceneCtl.DialogObservable(null, "DialogCommon",
                    new Dictionary<string, object>
                    {
                            { "title", dialogTitle },
                            { "message", dialogMessage + string.Format("\n（所持Ticket：{0}枚）", playerInfo.ticket) },
                            { "ok", string.Format("Ticketを{0}枚使用", m.ticketSettings.recoverEnergy) },
                            { "cancel", "拠点に戻る" },
                            { "ok_enable", needTicket <= playerInfo.ticket},
                            { "close_enable", false},
                    },
                    null, null)
                        .Select(scene =>
                        {
                            Debug.Log("dialog opened.");
                            scene.onReturn = onReturn;
                            return scene;
                        })
                        .SelectMany(_ => Observable.EveryUpdate().First(__ => isDialogClose));
            })
            .Select(_ =>
            {
                // When continuing, the camera animation goes back to "Normal" and the game-over
                // effect object is destroyed. On game over both stay in place.
                if (!isGameOver)
                {
                    // アニメーションを元に戻す
                    var animator = m.instance.mainCamera.GetComponent<Animator>();
                    animator.Play("Normal", -1, 0f);
                    // エフェクトの後始末
                    var effect = parent.Find(gameOverAssetName);
                    if (effect != null)
                    {
                        Destroy(effect.gameObject);
                    }
                }
                return isGameOver;
            });
    }

    /// <summary>
    /// Starts loading the game-over prefab and plays the camera's game-over animation at the same
    /// time. The do-while waits at least one frame before checking the animator. After the text
    /// animation starts, the method waits a fixed 7 seconds.
    /// </summary>
    private IEnumerator GameOverEffectAsync(Transform parent)
    {
        PrefabRootObject prefab = null;
        ResourceCtl.instance.LoadAssetBundleAssetAsync<GameObject>("searchmap/prefab/ui", gameOverAssetName, gameObject =>
        {
            var go = UnityEngine.Object.Instantiate(gameObject, parent, false);
            go.name = gameOverAssetName;
            prefab = go.GetComponent<PrefabRootObject>();
        }).ToObservable().StartAsCoroutine();
        var animator = m.instance.CameraPlay("ScreenGameover");

        do
        {
            yield return null;
        } while(animator.IsPlaying());

        while (prefab == null)
        {
            yield return null;
        }
        TextFx.TextFxUGUI gameOverText = prefab.GetComponent<TextFx.TextFxUGUI>();
        // アニメーション開始
        gameOverText.AnimationManager.PlayAnimation(0.0f, 0);
        // オブジェクトの更新
        var message = m.GetMessage("GameOver", "GO_ENERGY");
        // The prefab's own text is kept when no GO_ENERGY message is defined.
        if (message != null)
        {
            gameOverText.text = message;
        }

        yield return new WaitForSeconds(7);
    }

    /// <summary>
    /// 顧客が独自で作るサーチマップのGameObjectのエントリ
    /// </summary>
    [Obsolete]
    public IEnumerator EntryCustomSceneGameObject(string assetBundleName, string assetName, Action<Transform> compAction, Transform parent = null)
    {
        // Returns the loader's enumerator directly, so the load starts only when the caller
        // iterates it. The parent defaults to the current scene's "all" node when the callback
        // runs.
        return ResourceCtl.instance.LoadAssetBundleAssetAsync<GameObject>(assetBundleName, assetName, prefab =>
        {
            var obj = GameObject.Instantiate(prefab);
            var goTransform = obj.transform;

            if (parent == null)
            {
                parent = GetCustomSceneGameObjectRoot();
            }

            var root = obj.GetComponent<RootObjectBase>();
            // Removes the 7-character "(Clone)" suffix that Instantiate appends. The object is
            // then tracked as a current custom object, so it is disposed after the next move.
            root.Setup(goTransform.name.Substring(0, goTransform.name.Length - "(Clone)".Length), parent, false);
            mGameObjectListCustomScene.Add(root);

            compAction(goTransform);
        });
    }

    /// <summary>
    /// Removes the object from both custom lists before disposing it, so neither list's later
    /// disposal touches it again.
    /// </summary>
    public void ReleaseCustomSceneGameObject(GameObject obj)
    {
        if (obj == null) { return; }

        var root = obj.GetComponent<RootObjectBase>();
        mGameObjectListCustomScene.Remove(root);
        mGameObjectListOldCustomScene.Remove(root);
        root.Dispose();
    }

    /// <summary>
    /// Creates a custom object from a "bundle/asset" path and passes its transform to compAction.
    /// An empty path calls back with null. A cached prefab for the same path is instantiated
    /// without loading, and a fresh load is cached by path for later calls and unloading.
    /// </summary>
    public IEnumerator EntryCustomGameObject(string id, string path, Action<Transform> compAction, Transform parent = null)
    {
        if (string.IsNullOrEmpty(path))
        {
            compAction(null);
            yield break;
        }

        if (parent == null)
        {
            parent = GetCustomSceneGameObjectRoot();
        }

        GameObject prefabCache;
        if (customGameObjectCache.TryGetValue(path, out prefabCache))
        {
            var goTransform = InstantiateCustomGameObject(prefabCache, id, parent);
            compAction(goTransform);
            yield break;
        }

        // The greedy groups split at the last slash, so "searchmap/prefab/tree01" gives bundle
        // "searchmap/prefab" and asset "tree01". A path with no slash does not match and gives two
        // empty names.
        var match = sPrefabPathRegex.Match(path);
        var assetBundleName = match.Groups[1].Value;
        var assetName = match.Groups[2].Value;
        yield return ResourceCtl.instance.LoadAssetBundleAssetAsync<GameObject>(assetBundleName, assetName, prefab =>
        {
            customGameObjectCache[path] = prefab;

            var goTransform = InstantiateCustomGameObject(prefab, id, parent);
            compAction(goTransform);
        });
    }

    private static readonly System.Text.RegularExpressions.Regex sPrefabPathRegex = new System.Text.RegularExpressions.Regex(@"(.*)/(.*)");
    private Dictionary<string, GameObject> customGameObjectCache = new Dictionary<string, GameObject>();
    /// <summary>
    /// Names the instance after id, or after the prefab name without "(Clone)" when id is empty. It
    /// tracks the instance as a current custom object and registers it with the search-object
    /// controller. The object is returned inactive.
    /// </summary>
    private Transform InstantiateCustomGameObject(GameObject prefab, string id, Transform parent)
    {
        var obj = GameObject.Instantiate(prefab);
        var goTransform = obj.transform;

        var goName = id;
        if (string.IsNullOrEmpty(id))
        {
            goName = goTransform.name.Substring(0, goTransform.name.Length - "(Clone)".Length); //Clone付き名は　高速でイベントを操作したい時に問題が出るので、廃止
        }

        var root = obj.GetComponent<PrefabRootObject>();
        root.Setup(goName, parent, false);
        root.RelateToAssetBundle(assetBundleName, assetName);
        mGameObjectListCustomScene.Add(root);

        //非アクティブで戻ってくるように・・・
        obj.SetActive(false);

        //sm_search系のオブジェクトエントリ
        searchObjCtl.Entry(root);
        return goTransform;
    }

    /// <summary>
    /// Unloads the bundle and asset behind every cached path, using the same split as
    /// EntryCustomGameObject, and then empties the cache.
    /// </summary>
    private void UnloadCustomGameObjectAssetBundle()
    {
        foreach (var kvp in customGameObjectCache)
        {
            var path = kvp.Key;
            var match = sPrefabPathRegex.Match(path);
            var assetBundleName = match.Groups[1].Value;
            var assetName = match.Groups[2].Value;
            ResourceCtl.instance.UnloadAssetBundle(assetBundleName, assetName);
        }
        customGameObjectCache.Clear();
    }

    private List<RootObjectBase> mKeptGameObjectListCustomScene = new List<RootObjectBase>();
    /// <summary>
    /// Removes every current custom object named id, duplicates included. Objects in the old-scene
    /// list are not searched.
    /// </summary>
    public void DeleteCustomGameObject(string id)
    {
        mKeptGameObjectListCustomScene.Clear();
        for (var i = 0; i < mGameObjectListCustomScene.Count; ++i)
        {
            RootObjectBase customObject = mGameObjectListCustomScene[i];
            if (customObject.name != id)
            {
                mKeptGameObjectListCustomScene.Add(customObject);
            }
            else
            {
                PrefabRootObject prefabRoot = customObject.GetComponent<PrefabRootObject>();
                if (prefabRoot != null)
                {
                    prefabRoot.Dispose();
                }
                else
                {
                    // Destroy on a component removes only that RootObjectBase component and leaves
                    // its GameObject in the scene.
                    Destroy(customObject);
                }
            }
        }
        // The kept list becomes the current list, and the previous list is reused as the empty
        // buffer for the next call.
        var workList = mGameObjectListCustomScene;
        mGameObjectListCustomScene = mKeptGameObjectListCustomScene;
        mKeptGameObjectListCustomScene = workList;
        mKeptGameObjectListCustomScene.Clear();

    }

    /// <summary>
    /// シーンが内包する　独自のオブジェクトを取得する
    /// </summary>
    public GameObject GetCustomGameObject(string id)
    {
        // Returns the first current custom object with that name, or null when none matches.
        var customObject = mGameObjectListCustomScene.Find(a => a.name == id);
        return customObject == null ? null : customObject.gameObject;
    }

    /// <summary>
    /// Shared save descriptor for the per-map file. Its fileName is overwritten on each save, for
    /// example "savedata.m007" for map 7.
    /// </summary>
    public static SaveDataCtl.SaveFile mapSaveFile = new SaveDataCtl.SaveFile()
    {
        fileName = "savedata",
        callSaveLuaScriptFunctionName = "getMapSaveData",
        callLoadLuaScriptFunctionName = "applyMapSaveData",
        callNoFileFunctionName = "noMapSaveData",
    };

    /// <summary>
    /// A separate descriptor for loading, so LoadSaveData's file name does not overwrite the one
    /// used for saving.
    /// </summary>
    public static SaveDataCtl.SaveFile mapLoadSaveFile = new SaveDataCtl.SaveFile()
    {
        fileName = "savedata",
        callSaveLuaScriptFunctionName = "getMapSaveData",
        callLoadLuaScriptFunctionName = "applyMapSaveData",
        callNoFileFunctionName = "noMapSaveData",
    };

    /// <summary>
    /// Reads Lua's busy-event counter, which must be a number. Any value above 0 counts as busy.
    /// </summary>
    public bool isEventBusy
    {
        get
        {
            var countValue = (double)m.lua.luaState["scenario.busyEventCount"];
            return 0 < countValue;
        }
    }

    /// <summary>
    /// Does nothing when events are disabled, Lua is missing, the game is not playing, or the
    /// function does not exist. Otherwise it runs the function with param and then refreshes the
    /// menu.
    /// </summary>
    public IEnumerator LuaFunctionAsync(string functionName, object param = null)
    {
        if (!disableEvent && m.lua != null && Application.isPlaying)
        {
            LuaFunction function = m.lua.luaState.getFunction(functionName);
            if (function != null)
            {
                yield return LuaCtl.CallAsCoroutineAsync(function, param);
                UpdateInterface();
            }
        }
    }

    /// <summary>
    /// Calls callScenarioEvent with a completion callback, then polls each frame until Lua invokes
    /// it. The wait ends only when that callback runs.
    /// </summary>
    private IEnumerator EventAsync(int nodeNo, string eventName, object param = null)
    {
        if (!disableEvent && m.lua != null && Application.isPlaying)
        {
            LuaFunction function = m.lua.luaState.getFunction("callScenarioEvent");
            if (function != null)
            {
                Adv.instance.rootTransform = GetCurrentSceneRoot().transform;

                var completed = false;
                // The Adv root is set to the current scene first, so characters shown by the event
                // appear in that scene.
                function.call(new LuaAction(_ => completed = true), nodeNo, eventName, param);

                while (!completed) yield return null;
            }
        }
    }

    /// <summary>
    /// Works like EventAsync but targets a named object through callObjectEvent.
    /// </summary>
    private IEnumerator ObjectEventAsync(int nodeNo, string objectName, string eventName)
    {
        if (!disableEvent && m.lua != null && Application.isPlaying)
        {
            LuaFunction function = m.lua.luaState.getFunction("callObjectEvent");
            if (function != null)
            {
                Adv.instance.rootTransform = GetCurrentSceneRoot().transform;

                var completed = false;
                function.call(new LuaAction(_ => completed = true), nodeNo, objectName, eventName);

                while (!completed) yield return null;
            }
        }
    }

    /// <summary>
    /// Locks event input, runs the named event for the current node, waits for it to close, and
    /// pops the same lock level. When events are disabled, no lock is taken.
    /// </summary>
    public IEnumerator CallCurrentNodeEvent(string eventName, object param = null)
    {
        if (disableEvent)
        {
            yield break;
        }
        var level = main.LockEventSystem();
        yield return EventAsync(nodeNo, eventName, param).ToObservable()
            .SelectMany(_ => CloseEventObservable())
            .StartAsCoroutine(_ => main.PopLockEventSystem(level));
    }
    /// <summary>
    /// Unlike CallCurrentNodeEvent, this does not lock event input, so any locking is up to the
    /// caller.
    /// </summary>
    public IObservable<Unit> CallObjectEvent(string objectName, string eventName)
    {
        return ObjectEventAsync(nodeNo, objectName, eventName).ToObservable()
            .SelectMany(_ => CloseEventObservable());
    }
    /// <summary>
    /// The lock is taken even when events are disabled. LuaFunctionAsync then does nothing, and the
    /// lock is popped when the empty sequence completes.
    /// </summary>
    public IEnumerator CallLuaFunctionEvent(string functionName, object param = null)
    {
        var level = main.LockEventSystem();
        yield return LuaFunctionAsync(functionName, param).ToObservable()
            .SelectMany(_ => CloseEventObservable())
            .StartAsCoroutine(_ => main.PopLockEventSystem(level));
    }

    public object GetGlobalFlag(string name)
    {
        return m.lua.luaState.getTable("globalFlag")[name];
    }
    public object GetLocalFlag(string name)
    {
        return m.lua.luaState.getTable("localFlag")[name];
    }

    public LuaFunction GetGameObjectEventFunction(string gameObjectName, string eventName)
    {
        // Looks up scenario[<scene>].gameObject[<name>][<event>], where <scene> is the current
        // node's three-digit scene number. A missing level at any step returns null.
        LuaTable sceneTable = (LuaTable)((LuaTable)m.lua.luaState["scenario"])[GetSceneNoString(GetCurrentSceneNo())];
        if (sceneTable == null) return null;

        LuaTable gameObjectTable = (LuaTable)sceneTable["gameObject"];
        if (gameObjectTable == null) return null;

        LuaTable goTable = (LuaTable)gameObjectTable[gameObjectName];
        if (goTable == null) return null;

        return (LuaFunction)goTable[eventName];
    }

    /// <summary>
    /// Lua returns numbers as doubles, so the count is narrowed to int.
    /// </summary>
    public static int GetMapClearCount()
    {
        return (int)(double)m.lua.luaState.getFunction("playInfoCtl.getMapClearCount").call();
    }

    /// <summary>
    /// Refreshes the info, move buttons and action state together. It does nothing while the menu
    /// is missing.
    /// </summary>
    public void UpdateInterface()
    {
        if (mInterface != null)
        {
            mInterface.UpdateMiniInfomation();
            mInterface.UpdateMoveButton();
            mInterface.UpdateActionState(true);
        }
    }

    // 指定した位置から指定した位置に移動できるかどうか
    public bool IsMovable(int fromNodeNo, int toNodeNo)
    {
        // Only the first link leading to toNodeNo is tested. A node with no link to it returns
        // false.
        var from = mapInfo.nodes[fromNodeNo];
        for (int i = 0; i < from.l.Length; ++i)
        {
            var to = from.l[i];
            if (to.n == toNodeNo)
            {
                return IsMovable(fromNodeNo, (Direction)i);
            }
        }
        return false;
    }

    public bool IsMovable(int nodeNo, Direction direction)
    {
        return mapInfo.IsMovable(nodeNo, direction);
    }

    /// <summary>
    /// Lua returns a table of ability name to level. enemy_radar and talk_master are switched on by
    /// any level above 0, talk_animal changes nothing here, and other names are ignored.
    /// </summary>
    public void ApplyGearEffect()
    {
        // テーブルをそのまま渡して、LUA の方で分解してもらう
        var gearLevels = (LuaTable)m.lua.luaState.getFunction("plGetAbilityLevels").call();
        foreach (var kvl in gearLevels)
        {
            string effectName = (string)kvl.key;
            int value = (int)(double)kvl.value;
            switch (effectName)
            {
                case "enemy_radar":         // 敵アンテナ
                    mInterface.isEnableEnemyAntenna = (0 < value);
                    break;
                case "talk_animal":         // 動物と会話する
                    break;
                case "talk_master":         // 主人と会話する
                    Adv.selectScene.isShowChoiceAffection = (0 < value);
                    break;
            }

        }

        gearScene.ApplyGearAbility();
    }

    /// <summary>
    /// Builds the list of save files and returns the save enumerator from SaveDataCtl. The list and
    /// the map file name are fixed when this method is called, before iteration. The main file is
    /// always saved, the map file only for mapNo 0 or above, the pcs file on request, and the BGM
    /// file when it has changed.
    /// </summary>
    public static IEnumerator SaveSaveData(int mapNo = -1, bool savePcs = false)
    {
        SearchMapPlayerInfo playerInfo = SearchMapPlayerInfo.GetInstance();

        // A negative mapNo falls back to the player's current map. If that is also negative, the
        // per-map file is skipped.
        if (mapNo < 0)
        {
            mapNo = playerInfo.mapNo;
        }

        List<SaveDataCtl.SaveFile> saveFiles = new List<SaveDataCtl.SaveFile>();
        saveFiles.Add(SaveDataCtl.mainSaveFile);

        if (0 <= mapNo)
        {
            mapSaveFile.fileName = "savedata.m" + GetMapNoString(mapNo);
            saveFiles.Add(mapSaveFile);
        }

        if (savePcs)
        {
            saveFiles.Add(SaveDataCtl.pcsSaveFile);
        }

        if (SaveDataCtl.IsDirtyBgmSaveData())
        {
            saveFiles.Add(SaveDataCtl.bgmSaveFile);
        }

        return SaveDataCtl.SaveSaveData(saveFiles);
    }

    /// <summary>
    /// Loads only the per-map file for mapNo, for example "savedata.m012" for map 12.
    /// </summary>
    public static void LoadSaveData(int mapNo)
    {
        mapLoadSaveFile.fileName = "savedata.m" + GetMapNoString(mapNo);

        List<SaveDataCtl.SaveFile> saveFiles = new List<SaveDataCtl.SaveFile>();
        saveFiles.Add(mapLoadSaveFile);

        SaveDataCtl.LoadSaveData(saveFiles);
    }

    /// <summary>
    /// Saves the main and old-map files after pointing the player at the new map with node -1. Both
    /// changes are made at call time, before the returned enumerator runs.
    /// </summary>
    public IEnumerator SaveSaveDataBeforeNewMap(int newMapNo)
    {
        mapSaveFile.fileName = "savedata.m" + GetMapNoString(mapNo);

        playerInfo.mapNo = newMapNo;
        playerInfo.nodeNo = -1;

        List<SaveDataCtl.SaveFile> saveFiles = new List<SaveDataCtl.SaveFile>();
        saveFiles.Add(SaveDataCtl.mainSaveFile);
        saveFiles.Add(mapSaveFile);

        // ローカルフラグはセットしない

        return SaveDataCtl.SaveSaveData(saveFiles);
    }

    /// <summary>
    /// Switches to another map without leaving the scene. It blacks out, saves and loads the
    /// per-map data, resets the Lua scenario, reloads the map through the progress controller and
    /// sets up a fresh start at the new map's start node. It then fades in with the teleport
    /// animation and starts that node. isResume is already false after StartAsync, so setup takes
    /// the fresh-start path.
    /// </summary>
    public IEnumerator ChangeMapAsync(int newMapNo)
    {
        main.LockEventSystem();

        // Waits for any running camera animation before the screen goes black.
        yield return LuaBind.CameraAnimationWait();
        main.BlackOut(0.8f);

        // 新しいデータが読んだ時に保存先を間違わないフラグを設定
        yield return SaveSaveDataBeforeNewMap(newMapNo);


        // 新規用マップファイルを作りなおす
        // 地味に　savedataとは別にマップファイルを作っているのを作り忘れがち
        LoadSaveData(newMapNo);

        // 初期化
        m.lua.luaState.getFunction("createScenario").call();

        // oldMapNo, mapNo を整える
        mapNo = newMapNo;

        // 決定用エリア情報の保存用にクリアする
        m.lua.luaState["globalFlag.selectedArea"] = null;

        // progressCtlを初期化。
        ProgressController progressCtl = m.instance.progressCtl;
        // Only the map reload is queued, with the same weight as in PrepareAsync, and menus and
        // sprites from the first load are kept.
        progressCtl.Initialize(1);

        // ファイルの読み込み
        progressCtl.EntryProcess(15.0f, (handle) => LoadSearchMapEnumerator(handle));

        progressCtl.StartProcess();


        while (!progressCtl.completed)
        {
            yield return null;
        }

        // Runs with isResume false, so nodeNo becomes the new map's start node and analytics
        // record a map start.
        yield return SetupSearchMapAsync();

        mapScene.Setup();
        mInterface.Setup();

        // The fade-in and the teleport-out camera animation start together, and both must finish
        // before the node starts.
        main.FadeIn(0.8f);
        LuaBind.CameraAnimationPlay("ScreenTeleportationOut");

        while (main.IsFading())
        {
            yield return null;
        }

        yield return LuaBind.CameraAnimationWait();

        // Resets materials left on the previous map's search objects before the first move event
        // runs.
        searchObjCtl.ResetOldObjectMaterials();

        // A move cost of 0 means arriving costs nothing. SceneStartAsync also releases the lock
        // taken at the top.
        yield return SceneStartAsync(nodeNo, 0);
    }
}
