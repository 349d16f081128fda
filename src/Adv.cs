/*
 * Builds and tears down the shared UI for adventure-style sequences on the search map: a message
 * window scene, a select scene stacked over it, a pooled highlight panel and tutorial arrows. All
 * state is static, so the Initialize coroutine must finish before HighLight, HighLightButton,
 * HighLightToggle or RemoveHighLightAll, which read the highlight cache and message window;
 * Destroy returns everything to the uninitialized state. Highlighting a control disables the other
 * active Buttons and Toggles and records a restore action in a shared list. That action runs when
 * the control is used or when another highlight replaces it. Hide and Resume save and restore the
 * active state of the window objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;
using UniRx.Async;
using UniRx.Triggers;
using Utage;

public class Adv
{
    /// <summary>
    /// Character object created in Initialize; its rootTransform parents the highlight template,
    /// and Hide records it for reactivation.
    /// </summary>
    public static SearchMapAdvCharactor instance;

	public static SearchMapMessage messageWindow { get; protected set; }
    public static SceneSearchMapSelect selectScene { get; protected set; }
	public static GameObject highLightObject { get; protected set; }

    private static PrefabCache highLightCache;

    /// <summary>
    /// Each entry undoes one highlight: it removes the control's listener, returns the panel to the
    /// cache, restores saved interactable flags and clears the Lua highlight flag. isHighLighting
    /// is true while any entry remains.
    /// </summary>
    private static List<Action> highLightDisposableList = new List<Action>();

    public static bool isHighLighting => 0 < highLightDisposableList.Count();

	public static bool isInitializedLua = false;

	public static IEnumerator Initialize(SceneBase sceneBase = null, SceneCtl.SceneOffset sceneOffset = null)
	{
		// messageWindow acts as the initialized flag, so a second call returns at once. It is null
		// again after Destroy or once the message scene is disposed.
		if (messageWindow != null)
		{
			yield break;
		}

        instance = new SearchMapAdvCharactor("AdvCharacter", "CHARACTOR");
        highLightDisposableList.Clear();

		// The select scene is overlapped on messageWindow.messageScene, so this load must complete
		// first; its callback assigns messageWindow before the next step reads it.
		yield return main.sceneCtl.Overlap (sceneBase, "SearchMapMessage", null, null, null)
			.StartAsCoroutine( (SceneBase _messageScene) =>
		{
			messageWindow = (SearchMapMessage)_messageScene;
			messageWindow.messageScene.rendererOrderInLayer = 20;
			// Clearing these when the message scene disposes itself lets the next Initialize
			// rebuild everything instead of returning early.
			messageWindow.messageScene.onDispose += () =>
			{
				instance = null;
				messageWindow = null;
			};
			messageWindow.gameObject.SetActive (false);
		});

		yield return main.sceneCtl.Overlap(messageWindow.messageScene, "SearchMapSelect", null, null, null)
			.StartAsCoroutine((SceneBase _selectScene) =>
        {
            selectScene = (SceneSearchMapSelect)_selectScene;
            selectScene.gameObject.SetActive(false);
        });

        var panelAssetBundleName = "SearchMap/Common";
		yield return ResourceCtl.instance.LoadAssetBundleAssetAsync<GameObject> (panelAssetBundleName, "panel_tutorial", (gameObject) =>
		{
			// The instantiated panel becomes the template for highLightCache. Unloading the asset
			// bundle is tied to the template's destruction, so the bundle stays loaded while the
			// template exists.
			highLightObject = GameObject.Instantiate(gameObject);
            highLightObject.transform.SetParent(instance.rootTransform);
            highLightObject.OnDestroyAsObservable().Subscribe(_ =>
                                                              {
                                                                  ResourceCtl.instance.UnloadAssetBundle(panelAssetBundleName);
                                                              });
            highLightCache = new PrefabCache();
            highLightCache.InitializeFromElement(highLightObject.GetComponent<PrefabRootObject>(), 0);
        });

        yield return TutorialArrow.Initialize(m.instance.childDict["EffectRoot"]);
    }

	/// <summary>
	/// Runs two Lua functions by their global path. The flag is set before the calls and is reset
	/// only by Destroy.
	/// </summary>
	public static void InitializeLua()
    {
        isInitializedLua = true;
        m.lua.luaState.getFunction("AdvCharactor.position").call();
        m.lua.luaState.getFunction("AdvCharactor.charactor").call();
    }

	public static void Destroy()
	{
        TutorialArrow.Destroy();
        if (highLightObject != null)
		{
			GameObject.Destroy (highLightObject);
			highLightObject = null;
		}

        if (highLightCache != null)
        {
            highLightCache.ReleaseAll();
            highLightCache = null;
        }

        highLightDisposableList.Clear();

        if (messageWindow != null)
        {
            messageWindow.Dispose();
            messageWindow = null;
        }
        if (selectScene != null)
        {
            selectScene.Dispose();
            selectScene = null;
        }
        if (instance != null)
        {
            instance.Dispose();
            instance = null;
        }
        isHide = false;
        objectState.Clear();
        isInitializedLua = false;
	}

	/// <summary>
	/// Shows a pooled panel under any transform without disabling controls or adding a restore
	/// action, so only RemoveHighLightAll, through the cache's ReleaseAll, takes it down.
	/// </summary>
	public static void HighLight(Transform transform)
	{
        RemoveHighLightAll();
        highLightObject = highLightCache.Get().gameObject;
        highLightObject.SetActive(true);
		highLightObject.transform.SetParent (transform, false);
	}

	public static void HighLightButton(string hierarchy)
	{
		var button = GameObject.Find (hierarchy);
		if (button != null)
		{
			var buttonComponent = button.GetComponent<Button> ();
			if (buttonComponent != null)
			{
				HighLightButton (buttonComponent);
				return;
			}

			var toggle = button.GetComponent<Toggle> ();
			if (toggle != null)
			{
				HighLightToggle (toggle);
				return;
			}
		}
		Debug.LogWarning (string.Format("HightLightButton:not found \"{0}\"", hierarchy));
	}

    private static Action PushIntaractableState()
    {
        var toggleStateDict = main.sceneCtl.GetActiveComponentAll<Toggle>().Distinct().ToDictionary(a => a, a => a.interactable);
        var buttonStateDict = main.sceneCtl.GetActiveComponentAll<Button>().Distinct().ToDictionary(a => a, a => a.interactable);

        foreach (var pair in toggleStateDict)
        {
            pair.Key.interactable = false;
        }
        foreach (var pair in buttonStateDict)
        {
            pair.Key.interactable = false;
        }

        var restoreAction = new Action(() =>
        {
            foreach (var pair in toggleStateDict)
            {
                if (pair.Key != null)
                {
                    pair.Key.interactable = pair.Value;
                }
            }
            foreach (var pair in buttonStateDict)
            {
                if (pair.Key != null)
                {
                    pair.Key.interactable = pair.Value;
                }
            }
        });

        return restoreAction;
    }

    public static void HighLightButton(Button button)
	{
        RemoveHighLightAll();

        m.lua.luaState["globalFlag.ui.hilight"] = button.name;

        var popIntaractableAction = PushIntaractableState();
        button.interactable = true;
        messageWindow.sendMessageButton.interactable = true;

        var prefab = highLightCache.Get();
        highLightObject = prefab.gameObject;
        highLightObject.SetActive(true);
        highLightObject.transform.SetParent(button.transform, false);

        // Both delegates are declared before assignment so each lambda can reach the other: the
        // click handler runs removeAction, and removeAction unregisters the click handler.
        UnityAction onClickAction = null;
        Action removeAction = null;

        onClickAction = new UnityAction(() =>
                                      {
                                          removeAction();
                                          highLightDisposableList.Remove(removeAction);
                                      });

        button.onClick.AddListener(onClickAction);
        Debug.Log("HighLightButton:" + button.name);

        // Makes removeAction idempotent, so a second call from the click handler or from
        // RemoveHighLightAll does nothing.
        var removed = false;
        removeAction = new Action(() =>
                                {
                                    if (removed) { return; }
                                    removed = true;

                                    // If the button was destroyed, removing the listener and
                                    // releasing the panel are skipped. The saved interactable
                                    // flags and the Lua flag are still restored.
                                    if (button != null)
                                    {
                                        Debug.Log("HighLightButton off:" + button.name);
                                        button.onClick.RemoveListener(onClickAction);
                                        highLightCache.Release(prefab);
                                    }
                                    popIntaractableAction();
                                    m.lua.luaState["globalFlag.ui.hilight"] = null;
                                });

        highLightDisposableList.Add(removeAction);

	}

	public static void HighLightToggle(Toggle toggle)
	{
        RemoveHighLightAll();

        m.lua.luaState["globalFlag.ui.hilight"] = toggle.name;

        var popIntaractableAction = PushIntaractableState();
        toggle.interactable = true;
        messageWindow.sendMessageButton.interactable = true;

        var prefab = highLightCache.Get();
        highLightObject = prefab.gameObject;
        highLightObject.SetActive(true);
        highLightObject.transform.SetParent(toggle.transform, false);
        UnityAction<bool> onValueChanged = null;
        Action removeAction = null;

        onValueChanged = new UnityAction<bool>((bool value) =>
                                      {
                                          if (value)
                                          {
                                              removeAction();
                                              highLightDisposableList.Remove(removeAction);
                                          }
                                      });

        toggle.onValueChanged.AddListener(onValueChanged);
        Debug.Log("HighLightToggle:" + toggle.name);

        var removed = false;
        removeAction = new Action(() =>
                          {
                              if (removed) { return; }
                              removed = true;

                              // As with the button, a destroyed toggle still has the control
                              // states and the Lua flag restored.
                              if (toggle != null)
                              {
                                  Debug.Log("HighLightToggle off:" + toggle.name);
                                  toggle.onValueChanged.RemoveListener(onValueChanged);
                                  highLightCache.Release(prefab);
                              }
                              popIntaractableAction();

                              m.lua.luaState["globalFlag.ui.hilight"] = null;
                          });

        highLightDisposableList.Add(removeAction);
    }

    public static void RemoveHighLightAll()
    {
        for (var i = 0; i < highLightDisposableList.Count; ++i)
        {
            highLightDisposableList[i]();

        }
        highLightDisposableList.Clear();
        highLightCache.ReleaseAll();

        m.lua.luaState["globalFlag.ui.hilight"] = null;
    }

    private static bool isHide = false;
    /// <summary>
    /// Maps each object hidden by Hide to the active state that Resume writes back.
    /// </summary>
    private static Dictionary<GameObject, bool> objectState = new Dictionary<GameObject, bool>();
	public static bool Hide()
	{
		if (isHide)
        {
            return false;
        }
        isHide = true;
        objectState.Clear();

        if (messageWindow != null)
        {
            objectState[messageWindow.messageScene.gameObject] = messageWindow.messageScene.gameObject.activeSelf;
        }
        if (selectScene != null)
        {
            objectState[selectScene.gameObject] = selectScene.gameObject.activeSelf;
        }
        if (instance != null)
        {
            objectState[instance.rootTransform.gameObject] = true;
        }

        foreach (var pair in objectState)
        {
			pair.Key.SetActive(false);
		}

		return true;
	}

	public static void Resume()
	{
        foreach (var pair in objectState)
        {
			pair.Key.SetActive(pair.Value);
		}
        objectState.Clear();
        isHide = false;
	}

    /// <summary>
    /// Write-only. It sets the sorting order of whichever window scenes are loaded; Initialize
    /// starts the message scene at 20.
    /// </summary>
    public static int windowPriority
    {
        set
        {
			if (messageWindow != null)
			{
				messageWindow.messageScene.rendererOrderInLayer = value;
			}
			if (selectScene != null)
			{
				selectScene.rendererOrderInLayer = value;
			}
        }
    }
}
