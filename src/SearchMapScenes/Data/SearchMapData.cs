/*
 * Runs an in-game encyclopedia window whose entries, categories, tags and per-section states are
 * all read from Lua tables. InitializeAsync overlaps this scene and a companion data window scene.
 * PrepareAsync then loads the sprite sheets, builds categories before elements and tags, wires the
 * buttons and opens the hot-topic list. Show and ShowLink route a name to a data detail, a
 * category list, a tag list or hot topics. Each public-facing Show* step pushes a ViewState into a
 * bounded history that Back replays through the matching *Inner method. HideOthers hides the
 * search map interface and Adv when the window opens, and ResumeOthers restores only what was
 * hidden.
 */
using DG.Tweening;
using SLua;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Utage;
using UniRx;

namespace SearchMapScenes.Data
{
	public class SearchMapData : SceneBase
	{
		/// <summary>
		/// Identifies the list page being browsed; None marks a data detail page in the view
		/// history.
		/// </summary>
		private enum TabType
		{
			HotTopic,
			Category,
			Tag,
			None,
		}

		/// <summary>
		/// Sort keys for category and tag lists: Num compares serialCode, Abc compares sortIndex,
		/// New compares openIndex.
		/// </summary>
		private enum SortType
		{
			Num,
			Abc,
			New,
		}

		public enum State
		{
			Close,
			Open,
		}

		/// <summary>
		/// Compared by the tab toggle handler to tell a switch to another tab from a re-tap of the
		/// same tab.
		/// </summary>
		private TabType mNowTab = TabType.None;
		/// <summary>
		/// Set to Open by Show and HideOthers and to Close by ResumeOthers; isShowAnything reads
		/// it.
		/// </summary>
		public State state;
		// ウィンドウタブ・カテゴリ・タグ用スプライト辞書
		public SpriteDictionary spriteUiMenu = new SpriteDictionary();
		// ウィンドウデータ用スプライト辞書
		public SpriteDictionary spriteUiData0 = new SpriteDictionary();
		// スプライト辞書
		public SpriteDictionary mSpriteDetail;
		// カテゴライズ見出しキャッシュ
		PrefabCache categoryCache;
		/// <summary>
		/// Pooled list rows under "content_list"; UpdateDataList releases all of them and takes one
		/// per shown element.
		/// </summary>
		PrefabCache dataListCache;
		//　セクションキャッシュ
		PrefabCache secCache;
		// カテゴリリスト
		OrderedDictionary<string, CategoryInfo> categoryDict;
		/// <summary>
		/// Keyed by the Lua data key; holds only entries with a dtGetData table and a nonzero open
		/// index, and is rebuilt by UpdateDataElements.
		/// </summary>
		Dictionary<string, DataElement> dataDict;
		/// <summary>
		/// Indexed by CategoryInfo.index (the Lua "sid") and sized to the category count, so each
		/// sid must lie in 0..count-1.
		/// </summary>
		List<List<DataElement>> categoryDataList;
		/// <summary>
		/// Maps each tag to the elements carrying it; CreateTag rebuilds it from dataDict.
		/// </summary>
		Dictionary<string, List<DataElement>> tagDict;
		/// <summary>
		/// The list currently on screen; it can be the same list object held in categoryDataList or
		/// tagDict, so SortDataList reorders those lists in place.
		/// </summary>
		List<DataElement> dataList = new List<DataElement>();
		WindowSetting ws;
		/// <summary>
		/// Markup for one new-mark per section, indexed by the section state cast to int, so state
		/// values must stay within the five entries.
		/// </summary>
		string[] mNewTexts = new string[] {
			"<color=#596D6DE6>●</color>",
			"<color=#596D6DE6>●</color>",
			"<color=#596D6DE6>●</color>",
			"<color=#FFFFBEFF>●</color>",
			"<color=#C8FFFFE6>●</color>",
		};
		/// <summary>
		/// mNodeAll switches between the "list" and "data" pages; mNodeList switches among the
		/// list, category and tag scroll views.
		/// </summary>
		NodeRadio mNodeAll;
		NodeRadio mNodeList;
		/// <summary>
		/// Read by the tab toggle handler to decide whether tapping the current tab again reopens
		/// its index page.
		/// </summary>
		bool mIsTop;

		Button buttonSort;
		/// <summary>
		/// The sort choice and direction persist, so every later category or tag list is sorted the
		/// same way.
		/// </summary>
		SortType mSelectSort;
		bool isOrderAsc = true;
		Text mTextTags;

		/// <summary>
		/// One history entry: type and name pick the page to rebuild, and position holds the
		/// normalized vertical scroll saved when the entry is left.
		/// </summary>
		class ViewState : ViewQueueBase
		{
			public TabType type;
			public string name;
			public float position;
		}

		/// <summary>
		/// Capacity handed to ViewQueue for the page history.
		/// </summary>
		static readonly int viewQueueMax = 64;
		ViewQueue<ViewState> mViewQueue;

		/// <summary>
		/// Assigned in the InitializeAsync callback and again at the end of PrepareAsync.
		/// </summary>
		public static SearchMapData instance
		{
			get;
			protected set;
		}

		/// <summary>
		/// True while this window or the companion data window is open; ShowAsync and
		/// ShowSimpleAsync poll it each frame.
		/// </summary>
		public bool isShowAnything 
		{
			get 
			{
				return state == State.Open || instance.dataWindowScene.state == SearchMapDataWindow.State.Open;
			}
		}

		/// <summary>
		/// Does nothing once an instance exists. Both scenes use an offset of 10 layers, meaning
		/// order-in-layer base × 10 and z = -10. The data scene overlap must finish first, because
		/// its callback sets instance and the window scene is then handed instance as "dataScene".
		/// Both scenes start inactive.
		/// </summary>
		public static IEnumerator InitializeAsync(SceneBase sceneBase = null) 
		{
			if (instance != null) 
			{
				yield break;
			}

			var sceneOffset = new SceneCtl.SceneOffset();
			var offsetLayer = 10;
			sceneOffset.offsetOrderInLayer = SceneCtl.SceneOffset.offsetOrderInLayerBase * offsetLayer;
			sceneOffset.offsetPosition = new Vector3(0, 0, -1 * offsetLayer);

			yield return main.sceneCtl.Overlap(sceneBase, "SearchMapData", null, null, sceneOffset).StartAsCoroutine((scene) => 
			{
				instance = (SearchMapData)scene;
				instance.gameObject.SetActive(false);
			});
			yield return main.sceneCtl.Overlap(sceneBase, "SearchMapDataWindow", new Dictionary<string, object>()
			{
				{ "dataScene", instance },
			}, null, sceneOffset).StartAsCoroutine((scene) => 
			{
				instance.dataWindowScene = (SearchMapDataWindow)scene;
				instance.dataWindowScene.gameObject.SetActive(false);
			});
		}

		public SearchMapDataWindow dataWindowScene;

		/// <summary>
		/// Disposes the companion window scene before the base scene teardown runs.
		/// </summary>
		public override void Dispose()
		{
			if (dataWindowScene != null)
			{
				dataWindowScene.Dispose();
				dataWindowScene = null;
			}
			base.Dispose();
		}

		public SearchMap searchMap
		{
			get
			{
				return SearchMap.instance;
			}
		}

		public SearchMapPlayerInfo playerInfo
		{
			get; protected set;
		}

		/// <summary>
		/// Waits for ticket window setup and for Lua to finish initializing, because every later
		/// step reads Lua tables. Categories must be read before InitializeDataElements, which
		/// sizes one list per category and resolves each element's category. Elements must exist
		/// before InitializeTagView, whose CreateTag walks dataDict.
		/// </summary>
		public override IEnumerator PrepareAsync()
		{
			yield return WindowTicket.InitializeAsync();
			while (!m.isLuaInitialized)
			{
				yield return null;
			}
			playerInfo = SearchMapPlayerInfo.GetInstance();
			
			// LUA内EXP表記設定
			this.GetComponentInChildren<WindowExpSetting>("window_addexp").setWindowExpSetting();

			// 共通アセットのロード
			yield return spriteUiMenu.LoadAssetBundleSubAssetsAsync("SearchMap/Common", "ui_menu0.png");
			yield return spriteUiData0.LoadAssetBundleSubAssetsAsync("SearchMap/Common", "ui_data0.png");

			// 破棄時にアセットを解放
			this.onDispose += () => 
			{
				if (spriteUiMenu != null)
				{
					spriteUiMenu.Dispose();
					spriteUiMenu = null;
				}
				if (spriteUiData0 != null)
				{
					spriteUiData0.Dispose();
					spriteUiData0 = null;
				}
				if (mSpriteDetail != null)
				{
					mSpriteDetail.Dispose();
					mSpriteDetail = null;
				}
			};

			InitializeCategoryData(spriteUiMenu);

			// どのシーンからでも特定フロア・ルートを手軽に動作確認できるように、スタートアップシーンならイベント登録をしておく
			if (isStartupScene)
			{
				EntryData("タマネギバクダン");
				EntryData("上位観測者");
				EntryData("断片化現象");
			}

			InitializeDataElements();
			InitializeViewQueue();
			
			// レイアウト調整
			ws = childDict["window"].GetComponent<WindowSetting>();
			ws.setWindowSetting();

			mNodeAll = this.GetComponentInChildren<NodeRadio>("node");
			InitializeListView();
			InitializeDataView();
			InitializeCategoryView();
			InitializeTagView();

			// タブ履歴初期化
			InitializeViewQueue();

			// 戻るボタン
			WindowSetting.setButtonOnClick(this.GetComponentInChildren<Button>("backbutton"), WindowSetting.SePattern.Cancel, () =>
			{
				// Closes the window when the history has nothing to go back to; otherwise it steps
				// back one page.
				if (!mViewQueue.isBackable.Value)
				{
					DataClose();
				}
				else
				{
					Back();
				}
			});

			// 閉じるボタン
			WindowSetting.setButtonOnClick(this.GetComponentInChildren<Button>("closebutton"), WindowSetting.SePattern.Cancel, () =>
			{
				DataClose();
			});

			// ホットトピックに戻るボタン
			WindowSetting.setButtonOnClick(this.GetComponentInChildren<Button>("header_data"), WindowSetting.SePattern.Conf, () =>
			{
				ShowHotTopic();
			});
			WindowSetting.setButtonOnClick(this.GetComponentInChildren<Button>("button_hottopic"), WindowSetting.SePattern.Cancel, () =>
			{
				ShowHotTopic();
			});

			// ホットトピック
			WindowSetting.isPlaySe = false;
			OpenListView (TabType.HotTopic);
			WindowSetting.isPlaySe = true;

			instance = this;
		}

		/// <summary>
		/// Leaves the window open in the startup scene; elsewhere it deactivates the window and
		/// restores whatever HideOthers hid.
		/// </summary>
		public void DataClose()
		{
			if (!isStartupScene)
			{
				gameObject.SetActive(false);
				ResumeOthers();
			}
		}

		/// <summary>
		/// A close requested while the "datadetail" node event runs; OpenDataView honours it once
		/// that event completes.
		/// </summary>
		bool mCloseRequest = false;
		public void RequestClose()
		{
			mCloseRequest = true;
		}

		GameObject objTabType;
		Text textTabType;
		Text textTabDetail;

		/// <summary>
		/// Looks up the list widgets and tab controls, pools the list rows and registers one
		/// handler per tab toggle.
		/// </summary>
		private void InitializeListView()
		{
			mNodeList = this.GetComponentInChildren<NodeRadio>("node_scrollviews");
			buttonSort = this.GetComponentInChildren<Button>("button_sort");

			objTabType = childDict["SelectTab"].gameObject;
			objTabType.SetActive(false);
			textTabType = this.GetComponentInChildren<Text>("text_tab");
			textTabDetail = this.GetComponentInChildren<Text>("text_tabselected");

			dataListCache = new PrefabCache();
			dataListCache.InitializeFromChildlens(childDict["content_list"], 0);

			// ホットトピック・カテゴリ・タグ選択肢のボタン登録
			foreach (TabType setTab in Enum.GetValues(typeof(TabType)))
			{
				if (setTab != TabType.None)
				{
					WindowSetting.setToggleOnClick(this.GetComponentInChildren<Toggle>("toggle_" + Enum.GetName(typeof(TabType), setTab).ToLower()), WindowSetting.SePattern.Conf, (isOn) =>
						{
							if (isOn == true)
							{
								// A tap on a different tab opens that tab's top page.
								if (mNowTab != setTab)
								{
									SelectTab(setTab);
									mNowTab = setTab;
									mIsTop = true;
								}
								else
								{
									// A re-tap of the current tab reopens the tab's index only
									// when a category or tag list is on screen. Example: while a
									// category's entries are shown, mNodeList shows
									// "scrollview_list", so topFlag is false; with mIsTop true,
									// SelectTab(Category) runs and returns to the category grid.
									// For HotTopic, topFlag stays true, so nothing is reloaded.
									var topFlag = true;
									if (setTab != TabType.HotTopic)
									{
										topFlag = mNodeList.selectedChildName != "scrollview_list";
									}

									if(mIsTop != topFlag && !topFlag)
									{
										SelectTab(setTab);
									}
									mIsTop = true;
								}
							}
						});
				}
			}

			// Lists start sorted New ascending until the user picks another sort.
			mSelectSort = SortType.New;
			isOrderAsc = true;
			SettingSortButton();
		}

		/// <summary>
		/// Slides to the list page and turns on the matching tab toggle so the tab bar matches.
		/// Sorting is disabled only for hot topics.
		/// </summary>
		void OpenListView(TabType selectTab = TabType.HotTopic)
		{
			SlideNode(mNodeAll, "list");
			SelectTabInner(selectTab);

			buttonSort.interactable = selectTab != TabType.HotTopic;
		}

		void SelectTabInner(TabType selectTab)
		{
			var tab = this.GetComponentInChildren<Toggle>("toggle_" + Enum.GetName(typeof(TabType), selectTab).ToLower());
			tab.isOn = true;
		}

		/// <summary>
		/// Category and Tag are opened with an empty name. ShowCategoryInner and ShowTagInner look
		/// it up like any other name, and a miss shows the tab's index page.
		/// </summary>
		void SelectTab(TabType selectTab)
		{
			switch (selectTab)
			{
				case TabType.HotTopic:
					ShowHotTopic();
					break;
				case TabType.Category:
					ShowCategory (string.Empty);
					break;
				case TabType.Tag:
					ShowTag (string.Empty);
					break;
			}
		}

		/// <summary>
		/// The tag cloud text reports the clicked tag through the hit area's Arg, which opens that
		/// tag's list.
		/// </summary>
		private void InitializeTagView()
		{
			mTextTags = this.GetComponentInChildren<Text>("text_tags");
			WindowSetting.setTipsOnClick(mTextTags.GetComponent<UguiNovelTextEventTrigger>(), WindowSetting.SePattern.Conf, (UguiNovelTextHitArea tagArea) =>
			{
				ShowTag(tagArea.Arg);
			});
			CreateTag();
		}

		/// <summary>
		/// An element whose tags repeat a value is added to that tag's list once per occurrence.
		/// The cloud shows the keys in sorted order.
		/// </summary>
		private void CreateTag()
		{
			tagDict = new Dictionary<string, List<DataElement>>();
			foreach (var pair in dataDict)
			{
				var element = pair.Value;
				foreach (var tag in element.tags)
				{
					List<DataElement> list;
					if (!tagDict.TryGetValue(tag, out list))
					{
						list = new List<DataElement>();
						tagDict[tag] = list;
					}
					list.Add(element);
				}
			}
			mTextTags.text = ToTagString(tagDict.Keys.OrderBy(a => a).ToArray());
		}

		/// <summary>
		/// Joins the tags with single spaces, each wrapped in markup whose tips argument is the tag
		/// itself, so a click returns the tag name. Example: {"a","b"} gives the "a" group, a
		/// space, then the "b" group. An empty array gives an empty string.
		/// </summary>
		static public string ToTagString(string[] tags)
		{
			using (var builder = new StringWriter())
			{
				var isAfterFirst = false;
				foreach (var tag in tags)
				{
					if (isAfterFirst)
					{
						builder.Write(" ");
					}
					builder.Write(string.Format("<group><u><tips={0}>＃{0}</tips></u></group>", tag));
					isAfterFirst = true;
				}
				return builder.ToString();
			}
		}

		/// <summary>
		/// Shows the most recently opened entries: sorted by openIndex descending and cut to 20.
		/// Example: 25 entries means RemoveRange(20, 5) drops the 5 oldest. This is a fresh list,
		/// so the sort setting is not applied.
		/// </summary>
		private void CreateListOfHotTopic()
		{
			dataList = dataDict.Values.ToList();
			dataList.Sort((a, b) => b.openIndex - a.openIndex);
			var max = 20;
			if (max < dataList.Count)
			{
				dataList.RemoveRange(max, dataList.Count - max);
			}
			UpdateDataList();
		}

		/// <summary>
		/// Shows the category's element list directly, sorted by the current sort setting, and
		/// labels the header with the category name.
		/// </summary>
		private void CreateListOfCategory(CategoryInfo categoryInfo)
		{
			objTabType.SetActive(true);
			textTabType.text = "Category";
			textTabDetail.text = categoryInfo.displayName;

			dataList = categoryDataList[categoryInfo.index];
			SortDataList(mSelectSort, isOrderAsc);
			UpdateDataList();
		}

		/// <summary>
		/// tagDict is indexed directly here, so callers check that the tag exists first.
		/// </summary>
		private void CreateListOfTag(string selectTag)
		{
			dataList = tagDict[selectTag];
			SortDataList(mSelectSort, isOrderAsc);
			UpdateDataList();

			objTabType.SetActive(true);
			textTabType.text = "Tag";
			textTabDetail.text = "＃" + selectTag;
		}

		/// <summary>
		/// List.Sort is not stable, so entries with equal keys can change order between sorts. Num
		/// compares the serial codes as strings.
		/// </summary>
		private void SortDataList(SortType sortType, bool isOrderAsc)
		{
			if (!isOrderAsc)
			{
				switch (sortType)
				{
					case SortType.Abc:
						dataList.Sort((a, b) => b.sortIndex - a.sortIndex);
						break;
					case SortType.New:
						dataList.Sort((a, b) => b.openIndex - a.openIndex);
						break;
					case SortType.Num:
						dataList.Sort((a, b) => b.serialCode.CompareTo(a.serialCode));
						break;
					default:
						break;
				}
			}
			else
			{
				switch (sortType)
				{
					case SortType.Abc:
						dataList.Sort((a, b) => a.sortIndex - b.sortIndex);
						break;
					case SortType.New:
						dataList.Sort((a, b) => a.openIndex - b.openIndex);
						break;
					case SortType.Num:
						dataList.Sort((a, b) => a.serialCode.CompareTo(b.serialCode));
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Every sort or list switch comes through here: the list view is shown, sorting is
		/// re-enabled, and all pooled rows are rebuilt in dataList order. Callers that show hot
		/// topics switch sorting off again afterwards.
		/// </summary>
		private void UpdateDataList()
		{
			SlideNode(mNodeList, "scrollview_list");
			buttonSort.interactable = true;
			
			dataListCache.ReleaseAll();

			foreach (var element in dataList)
			{
				var prefabListButton = dataListCache.Get();
				UpdateDataListPrefab(prefabListButton, element);
			}
		}

		/// <summary>
		/// Fills one row: serial code, name, thumbnail from the shared data sheet (hidden when the
		/// sprite is missing) and category icon (left as is when the element has no category).
		/// </summary>
		private void UpdateDataListPrefab(PrefabRootObject prefabListButton, DataElement element)
		{
			prefabListButton.gameObject.SetActive(true);
			prefabListButton.GetComponentInChildren<Text>("text_listno").text = element.serialCode;
			prefabListButton.GetComponentInChildren<Text>("text_listname").text = element.displayName;

			// Updating register pictures for each datalist contents 
			Sprite getSprite;
			var prefabListImage = prefabListButton.GetComponentInChildren<Image>("img_listimg");
			if (spriteUiData0.TryGetValue(element.thumbnailName, out getSprite))
			{
				prefabListImage.sprite = getSprite;
				prefabListImage.enabled = true;
			}
			else
			{
				prefabListImage.enabled = false;
			}

			if (element.category != null)
			{
				prefabListButton.GetComponentInChildren<Image>("0").sprite = element.category.spriteIcon;
			}

			// A click opens the entry's detail page and records it in the history.
			WindowSetting.setButtonOnClick(prefabListButton.GetComponent<Button>(), WindowSetting.SePattern.Decide, () => 
			{
				ShowData(element.name);
			});

			// 新着の●マーク
			prefabListButton.GetComponentInChildren<Text>("text_listnew").text =
				string.Join(string.Empty, element.sectionStates.Select(a => mNewTexts[(int)a]).ToArray());
		}

		/// <summary>
		/// Labels are indexed by the SortType value (Num, Abc, New), and the toggles are named
		/// "toggle_Wsort" plus the lowercased enum name.
		/// </summary>
		private void SettingSortButton()
		{
			var sortNameAry = new string[3] { "番号順", "50音順", "新着順" };

			var textSortType = this.GetComponentInChildren<Text>("text_sorttype");

			var toggleAsc = this.GetComponentInChildren<Toggle>("toggle_Wsortasc");
			
			var toggleDesc = this.GetComponentInChildren<Toggle>("toggle_Wsortdesc");

			WindowSetting.setButtonOnClick(buttonSort, WindowSetting.SePattern.Conf, () =>
			{
				// Opens the sort dialog and syncs the ascending and descending toggles with the
				// current direction.
				ws.selectWindowState("Sort", "SortType Select", "閉じる", false);
				toggleAsc.isOn = isOrderAsc;
				toggleDesc.isOn = !isOrderAsc;
			});

			foreach (SortType setSortName in Enum.GetValues(typeof(SortType)))
			{
				WindowSetting.setToggleOnClick(this.GetComponentInChildren<Toggle>("toggle_Wsort" +
					Enum.GetName(typeof(SortType), setSortName).ToLower()), WindowSetting.SePattern.Decide, (isOn) =>
					{
						// Choosing a sort closes the dialog, reads the direction from the
						// ascending toggle, re-sorts and rebuilds the visible list, then stores
						// the choice for later lists.
						if (isOn)
						{
							textSortType.text = sortNameAry[(int)setSortName];

							ws.selectWindowState("Close", string.Empty, "閉じる", false);

							isOrderAsc = toggleAsc.isOn;

							Debug.Log("<color=blue>" + sortNameAry[(int)setSortName] + "の" + (isOrderAsc ? "昇順" : "降順") + "で並び替え</color>");

							SortDataList(setSortName, isOrderAsc);
							UpdateDataList();

							mSelectSort = setSortName;
						}
					});
			}
		}

		/// <summary>
		/// Pools the section blocks under "content_data"; OpenDataViewAsync refills them for each
		/// entry.
		/// </summary>
		private void InitializeDataView()
		{
			secCache = new PrefabCache();
			secCache.InitializeFromChildlens(childDict["content_data"], 0);
		}

		/// <summary>
		/// Input is locked until the detail page is built. Then the entry's new marks are cleared,
		/// and, when the search map is idle, the current node's "datadetail" event runs with Adv
		/// set up for UI display. Afterwards the search map's Adv settings are restored and any
		/// pending RequestClose is applied.
		/// </summary>
		private void OpenDataView(string dataId)
		{
			// 解説OPEN
			var level = main.LockEventSystem();
			OpenDataViewAsync(dataId).ToObservable().StartAsCoroutine((_)=>
			{
				var element = dataDict[dataId];
				element.ClearNew();
				main.PopLockEventSystem(level);

				// ルートに入ると自動でOFFになる解説OPEN時の新着を、ルートから解説に渡して手動でOFFに変更する
				if (searchMap != null && !searchMap.isEventBusy)
				{
					Adv.windowPriority = 150;
					Adv.messageWindow.SetPosition(Vector3.zero);
					Adv.instance.SetLayer("UI");
					BackLog.instance.disableTips = true;
					searchMap.CallCurrentNodeEvent("datadetail", null).ToObservable().Subscribe((__) =>
					{
						BackLog.instance.disableTips = false;

						searchMap.SetAdvSettings();

						if (mCloseRequest)
						{
							mCloseRequest = false;
							DataClose();
						}
					});
				}
			});
		}

		/// <summary>
		/// Loads the entry's detail sprite sheet before showing anything, then opens the window if
		/// needed and slides to the data page with a forced animation.
		/// </summary>
		private IEnumerator OpenDataViewAsync(string dataId)
		{
			var dataElement = dataDict[dataId];
			bool enableHeaderPicture = !string.IsNullOrEmpty(dataElement.detailTextureName);
			yield return LoadDetailTextureAsync(dataElement, null);

			HideOthers();
			SlideNode(mNodeAll, "data", true);

			// ヘッダー追加
			this.GetComponentInChildren<Text>("text_headername").text = dataElement.displayName;
			this.GetComponentInChildren<Text>("text_headerno").text = " " + dataElement.serialCode;

			// Updating data-window visual informations for each contents
			{
				Sprite localSprite = null;
				var pictureArea = this.GetComponentInChildren<Image>("img_headerpic");
				var captionArea = this.GetComponentInChildren<Text>("text_noimage");
				// The header picture needs both a detail texture name and the main sprite inside
				// that sheet; otherwise the no-image caption is shown instead.
				if (enableHeaderPicture && !mSpriteDetail.TryGetValue(dataElement.detailMainSpriteName, out localSprite))
				{
					enableHeaderPicture = false;
				}

				if (enableHeaderPicture)
				{
					captionArea.enabled = false;
					pictureArea.enabled = true;
					pictureArea.sprite = localSprite;
				}
				else
				{
					captionArea.enabled = true;
					pictureArea.enabled = false;
				}
			}

			// カテゴリ
			var buttonHeaderCategory = this.GetComponentInChildren<Button>("button_headercategory");

			var nowCategory = dataElement.category;
			this.GetComponentInChildren<Text>("TextCategory").text = nowCategory.displayName;
			this.GetComponentInChildren<Image>("ImageCategory").sprite = nowCategory.spriteIcon;
			WindowSetting.setButtonOnClick(buttonHeaderCategory, WindowSetting.SePattern.Conf, () =>
			{
				ShowCategory(nowCategory.name);
			});

			// TEXT
			this.GetComponentInChildren<Text>("text_headerexp").text = dataElement.text;

			// リンク設定
			WindowSetting.setTipsOnClick(this.GetComponentInChildren<UguiNovelTextEventTrigger>("text_headerexp"), WindowSetting.SePattern.Conf, (UguiNovelTextHitArea tagArea) =>
			{
				ShowLink(tagArea.Arg);
			});
			
			// TAGS
			this.GetComponentInChildren<Text>("text_headertags").text = ToTagString(dataElement.tags);
			WindowSetting.setTipsOnClick(this.GetComponentInChildren<Text>("text_headertags").GetComponent<UguiNovelTextEventTrigger>(), WindowSetting.SePattern.Conf, 
				(UguiNovelTextHitArea tagArea) =>
			{
				ShowTag(tagArea.Arg);
			});

			// セクションコンテンツなし
			secCache.ReleaseAll();
			
			// セクションコンテンツあり
			var luaDataDetail = m.lua.luaState.getTable("dataDetail")[dataElement.name] as LuaTable;
			// An entry without a Lua dataDetail record keeps no section blocks, since all were
			// released above.
			if (luaDataDetail == null)
			{
				yield break;
			}
			
			foreach (LuaTable.TablePair sectionPair in luaDataDetail)
			{
				var section = sectionPair.value as LuaTable;
				var sectionTitle = section["name"] as string;

				// Updating section menu Items
				var sectionPrefab = secCache.Get();
				sectionPrefab.gameObject.SetActive(true);
				sectionPrefab.GetComponentInChildren<Text>("text_sectiontitle").text = sectionTitle;
				
				// The Lua function returns a number (double), which is converted to int and then
				// to DataSectionState.
				var state = (DataSectionState)(int)(double)m.lua.luaState.getFunction("dtGetSectionState").call(dataId, sectionTitle);
				SelectSectionType(state, sectionPrefab, section);

				// Updating Data section contents
				var sectionText = section["d"] as LuaTable;
				// Each section shows at most three detail rows, named "node_dataexp0" to
				// "node_dataexp2"; rows beyond the Lua "d" table's count are hidden.
				for (int i = 0; i < 3; ++i)
				{
					var prefab = sectionPrefab.GetComponentInChildren<PrefabRootObject>("node_dataexp" + i);
					var enable = i < sectionText.Count();
					prefab.gameObject.SetActive(enable);
					if (!enable)
					{
						continue;
					}
					var leftImageArea = prefab.GetComponentInChildren<Transform>("LeftPic").gameObject;
					var rightImageArea = prefab.GetComponentInChildren<Transform>("RightPic").gameObject;
					var textArea = prefab.GetComponentInChildren<Transform>("Exp").gameObject;

					var leftPicArea = prefab.GetComponentInChildren<Image>("img_leftpic");
					var leftPicExp = prefab.GetComponentInChildren<Text>("text_leftpic");
					var rightPicArea = prefab.GetComponentInChildren<Image>("img_rightpic");
					var rightPicExp = prefab.GetComponentInChildren<Text>("text_rightpic");
					var textExp = prefab.GetComponentInChildren<Text>("text_detailexp");

					// links
					WindowSetting.setTipsOnClick(prefab.GetComponentInChildren<UguiNovelTextEventTrigger>("text_detailexp"), WindowSetting.SePattern.Conf, (UguiNovelTextHitArea tagArea) =>
					{
						ShowLink(tagArea.Arg);
					});

					// Lua arrays are 1-based: row i reads entry i+1, whose fields 1..5 are left
					// picture, left caption, body text, right picture and right caption.
					var detailData = sectionText[i + 1] as LuaTable;
					var leftPicName = detailData[1] as string;
					var leftPicExpValue = detailData[2] as string;
					var textExpValue = detailData[3] as string;
					var rightPicName = detailData[4] as string;
					var rightPicExpValue = detailData[5] as string;
					// Side pictures come from the same detail sheet, so they are shown only when a
					// name is given and the header picture was enabled. A name missing from the
					// sheet leaves the area visible with no sprite.
					bool enableLeftPictureDraw = !string.IsNullOrEmpty(leftPicName) && enableHeaderPicture;
					leftImageArea.SetActive(enableLeftPictureDraw);
					if (enableLeftPictureDraw)
					{
						Sprite picSprite;
						if (mSpriteDetail.TryGetValue(leftPicName, out picSprite))
						{
							leftPicArea.sprite = picSprite;
						}
						else
						{
							leftPicArea.sprite = null;
						}
						leftPicExp.text = leftPicExpValue;
					}

					textExp.text = textExpValue;
					
					bool enableRightPictureDraw = !string.IsNullOrEmpty(rightPicName) && enableHeaderPicture;
					rightImageArea.SetActive(enableRightPictureDraw);
					if (enableRightPictureDraw)
					{
						Sprite picSprite;
						if (mSpriteDetail.TryGetValue(rightPicName, out picSprite))
						{
							rightPicArea.sprite = picSprite;
						}
						else
						{
							rightPicArea.sprite = null;
						}
						rightPicExp.text = rightPicExpValue;
					}
				}
			}
		}

		/// <summary>
		/// Reuses the loaded sheet when its asset name matches; otherwise it disposes the old sheet
		/// and loads bundle "DataTexture/&lt;name&gt;", asset "&lt;name&gt;.png". Example:
		/// detailTextureName "x" loads "x.png" from "DataTexture/x". compFunc gets the sheet, or
		/// null when the entry has no texture.
		/// </summary>
		public IEnumerator LoadDetailTextureAsync(DataElement dataElement, Action<SpriteDictionary> compFunc)
		{
			bool enableHeaderPicture = !string.IsNullOrEmpty (dataElement.detailTextureName);
			if (enableHeaderPicture)
			{
				var assetName = dataElement.detailTextureName + ".png";
				if (mSpriteDetail == null || mSpriteDetail.assetName != assetName)
				{
					if (mSpriteDetail != null)
					{
						mSpriteDetail.Dispose();
					}
					mSpriteDetail = new SpriteDictionary();
					yield return mSpriteDetail.LoadAssetBundleSubAssetsAsync("DataTexture/" + dataElement.detailTextureName, assetName);
				}
				main.TryAction(compFunc, mSpriteDetail);
			}
			else
			{
				main.TryAction(compFunc, null);
			}
		}

		/// <summary>
		/// Reads the Lua global flag and casts it to bool.
		/// </summary>
		public bool isSecretAccessable
		{
			get
			{
			    return (bool)m.lua.luaState["globalFlag.dataSecretAccessable"]; 
			}
		}

		/// <summary>
		/// Sets a section's icon, title, detail visibility and button action from its state. The
		/// detail tween starts disabled so the first display does not animate.
		/// </summary>
		private void SelectSectionType(DataSectionState state, PrefabRootObject secPrefab, LuaTable luaSection)
		{
			var nodeSecIcon = secPrefab.GetComponentInChildren<NodeRadio>("node_sectionicon");
			var buttonDataSec = secPrefab.GetComponentInChildren<Button>("button_datasection");
			var tweenDetail = secPrefab.GetComponentInChildren<TweenPlay>("node_datadetail");
			tweenDetail.enabled = false;

			// With the global flag set, a Secret section becomes viewable by spending tickets.
			if (state == DataSectionState.Secret && isSecretAccessable)
			{
				state = DataSectionState.Ticket;
			}

			switch (state)
			{
				// Locked: the title is masked, the detail is hidden and the button only shows a
				// notice dialog.
				case DataSectionState.Locked:
					nodeSecIcon.Select("None");
					secPrefab.GetComponentInChildren<Text>("text_sectiontitle").text = "<color=#767676FF>---</color>";
					tweenDetail.gameObject.SetActive(false);
					WindowSetting.setButtonOnClick(buttonDataSec, WindowSetting.SePattern.Conf, () =>
					{
						ws.selectWindowState("DataNone", "Closed Section", "閉じる", false);
					});
					return;

				case DataSectionState.Secret:
					nodeSecIcon.Select("Lock");
					tweenDetail.gameObject.SetActive(false);
					WindowSetting.setButtonOnClick(buttonDataSec, WindowSetting.SePattern.Conf, () =>
					{
						ws.selectWindowState("DataLock", "Locked Section", "閉じる", false);
					});
					return;

				// Ticket: the button asks to spend the section's "tk" ticket count. After a
				// successful consume, the section is re-run as New so it opens in place.
				case DataSectionState.Ticket:
					nodeSecIcon.Select("Ticket");
					tweenDetail.gameObject.SetActive(false);
					WindowSetting.setButtonOnClick(buttonDataSec, WindowSetting.SePattern.Conf, () =>
					{
						var p = new WindowTicket.Parameter();
						p.needTicket= luaSection.GetIntValue("tk");
						p.confirm.message = m.GetMessage("Ticket", "DataConfirmMessage"); //本当に閲覧権{0}枚を消費して閲覧しますか？
						p.confirm.ok = "閲覧する"; //閲覧する
						p.consume.title = "Success";
						p.consume.message = m.GetMessage("Ticket", "DataConsumeMessage"); //閲覧権{0}枚消費しました。
						WindowTicket.instance.Consume(p, (result) => 
						{
							if (result == WindowTicket.Result.Consume) 
							{
								SelectSectionType(DataSectionState.New, secPrefab, luaSection);
							}
						});
					});
					return;

				// New and Open start expanded; the button toggles the icon and detail, enabling
				// the tween only when the section is reopened.
				case DataSectionState.New:
				case DataSectionState.Open:
					nodeSecIcon.Select("Open");
					tweenDetail.gameObject.SetActive(true);
					WindowSetting.setButtonOnClick(buttonDataSec, WindowSetting.SePattern.Conf, () =>
					{
						if (nodeSecIcon.selectedChildName == "Open")
						{
							nodeSecIcon.Select("Close");
							tweenDetail.gameObject.SetActive(false);
						}
						else
						{
							nodeSecIcon.Select("Open");
							tweenDetail.gameObject.SetActive(true);
							tweenDetail.enabled = true;
						}
					});
					return;
			}
		}

		/// <summary>
		/// ノードを選択し、右から左へスライドさせるアニメーション
		/// </summary>
		private void SlideNode(NodeRadio node, string nodeName, bool forceAnime = false)
		{
			var nodeObj = node.Get(nodeName);

			if (!nodeObj.activeInHierarchy || forceAnime)
			{
				node.Select(nodeName);
				var screenRect = node.GetComponent<RectTransform>();
				screenRect.DOPause();
				var anchoredPos = screenRect.anchoredPosition;
				anchoredPos.x = 100;
				screenRect.anchoredPosition = anchoredPos;
				screenRect.DOAnchorPosX(0f, 0.1f).SetEase(Ease.Linear);
			}
		}

		private void InitializeCategoryView()
		{
			categoryCache = new PrefabCache();
			categoryCache.InitializeFromChildlens(childDict["Grid"], 0);
			UpdateCategoryView();
		}

		/// <summary>
		/// Rebuilds the category grid in the dictionary's order, which InitializeCategoryData
		/// sorted by index.
		/// </summary>
		private void UpdateCategoryView()
		{
			categoryCache.ReleaseAll();
			for (int i = 0; i < categoryDict.Count(); ++i)
			{
				var dictPair = categoryDict.GetKeyValuePair(i);
				var categoryInfo = dictPair.Value;
				var prefab = categoryCache.Get();
				prefab.gameObject.SetActive(true);

				var categoryIcon = prefab.GetComponentInChildren<Image>("Image");
				categoryIcon.sprite = categoryInfo.spriteIcon;
				var categoryName = prefab.GetComponentInChildren<Text>("Text");
				categoryName.text = categoryInfo.displayName;

				Button button = prefab.GetComponent<Button>();
				AddCategoryButtonListener(button, categoryInfo);
			}
		}

		/// <summary>
		/// カテゴリボタンリスナー登録メソッド
		/// </summary>
		private void AddCategoryButtonListener(Button button, CategoryInfo categoryInfo)
		{
			// カテゴリボタンボタンに反応させるOnClickを登録
			button.interactable = categoryDataList[categoryInfo.index].Count != 0;
			WindowSetting.setButtonOnClick(button, WindowSetting.SePattern.Conf, () =>
			{
				ShowCategory(categoryInfo.name);
			});
		}

		/// <summary>
		/// Each Lua entry's key becomes the category name. "sid" gives the index, "en" and "dn" the
		/// names, and "ic" and "sic" sprite names in the menu sheet; a missing sprite leaves that
		/// icon null.
		/// </summary>
		private void InitializeCategoryData(SpriteDictionary spriteUiMenu)
		{
			var dataCategory = m.lua.luaState.getTable("dataCategory");
			categoryDict = new OrderedDictionary<string, CategoryInfo>();

			foreach (LuaTable.TablePair dictPair in dataCategory)
			{
				var categoryInfo = new CategoryInfo();
				var luaTable = dictPair.value as LuaTable;
				categoryInfo.index = luaTable.GetIntValue("sid");
				categoryInfo.name = dictPair.key as string;
				categoryInfo.enName = luaTable["en"] as string;
				categoryInfo.displayName = luaTable["dn"] as string;
				Sprite sprite;
				if(spriteUiMenu.TryGetValue(luaTable["ic"]as string, out sprite))
				{
					categoryInfo.spriteIcon = sprite;
				}
				if(spriteUiMenu.TryGetValue(luaTable["sic"]as string, out sprite))
				{
					categoryInfo.spriteIconSmall = sprite;
				}
				categoryDict[categoryInfo.name] = categoryInfo;
			}

			categoryDict.Sort(pair => pair.Value.index);
		}

		/// <summary>
		/// Returns null for an unknown category name; GetCategoryIcon below behaves the same way.
		/// </summary>
		public Sprite GetCategorySmallIcon(string category)
		{
			CategoryInfo categoryInfo;
			if (categoryDict.TryGetValue(category, out categoryInfo))
			{
				return categoryInfo.spriteIconSmall;
			}
			return null;
		}

		public Sprite GetCategoryIcon(string category)
		{
			CategoryInfo categoryInfo;
			if (categoryDict.TryGetValue(category, out categoryInfo))
			{
				return categoryInfo.spriteIcon;
			}
			return null;
		}

		/// <summary>
		/// Creates one empty list per category before the first fill, because UpdateDataElements
		/// only clears and refills these lists.
		/// </summary>
		private void InitializeDataElements()
		{
			categoryDataList = new List<List<DataElement>>();
			for (int i = 0; i < categoryDict.Count; ++i)
			{
				categoryDataList.Add(new List<DataElement>());
			}
			UpdateDataElements();
		}

		/// <summary>
		/// Rebuilds dataDict from the Lua flag table and refills the per-category lists. Call it
		/// again after Lua flags change, as Show does.
		/// </summary>
		public void UpdateDataElements()
		{
			var func = m.lua.luaState.getFunction("dtGetData");
			var luaFlagTable = GetLuaFlagTable();
			var luaDataTable = GetLuaDataTable();

			foreach (var elementList in categoryDataList)
			{
				elementList.Clear();
			}

			dataDict = new Dictionary<string, DataElement>();
			foreach (LuaTable.TablePair pair in luaFlagTable)
			{
				string keyName = (string)pair.key;
				var dataTable = (LuaTable)func.call(keyName);
				if (dataTable == null)
				{
					continue;
				}
				var flagTable = ((LuaTable)pair.value);
				// A missing "open" value counts as 0, and such entries are skipped as not yet
				// opened. Lua numbers arrive as double.
				var openIndex = (int)(double)(flagTable["open"] ?? 0.0);
				if (openIndex == 0)
				{
					continue;
				}

				var element = new DataElement();
				element.name = keyName;
				element.openIndex = openIndex;
				element.sortIndex = dataTable.GetIntValue("sid");
				string categoryName = (string)dataTable["ct"];
				categoryDict.TryGetValue(categoryName, out element.category);
				element.serialCode = (string)dataTable["sr"];
				element.displayName = (string)dataTable["dn"];
				element.textureName = (string)dataTable["tn"];
				element.thumbnailName = (string)dataTable["th"];
				element.detailTextureName = (string)dataTable["dt"];
				element.detailMainSpriteName = (string)dataTable["dms"];
				element.text = (string)dataTable["txt"];
				// Tags are stored as one comma-separated string in Lua.
				element.tags = ((string)dataTable["tags"]).Split(',');
				var luaSectionState = ((LuaTable)flagTable["st"]);
				element.luaSectionState = luaSectionState;
				// One slot per Lua section state; UpdateStates fills them.
				element.sectionStates = new DataSectionState[luaSectionState.Count()];
				element.UpdateStates();
				dataDict[keyName] = element;
				// The element is filed under its category's index, so each entry's "ct" must name
				// a known category.
				categoryDataList[element.category.index].Add(element);
			}
		}

		public bool TryGetDataElement(string name, out DataElement dataElement)
		{
			return dataDict.TryGetValue(name, out dataElement);
		}

		static private LuaTable GetLuaFlagTable()
		{
			return m.lua.luaState.getTable("globalFlag.data");
		}

		static private LuaTable GetLuaFlagTable(string name)
		{
			return (LuaTable)GetLuaFlagTable()[name];
		}

		static private LuaTable GetLuaDataTable()
		{
			return m.lua.luaState.getTable("dataTable");
		}

		static private LuaTable GetLuaDataTable(string name)
		{
			return (LuaTable)GetLuaDataTable()[name];
		}

		static public LuaTable GetLuaDataDetailTable(string name)
		{
			return (LuaTable)m.lua.luaState.getTable("dataDetail")[name];
		}

		/// <summary>
		/// ※テストで使用
		/// 図鑑データを登録する
		/// </summary>
		static public LuaTable EntryData(string name)
		{
			Debug.Log("data entry:" + name);
			return (LuaTable)m.lua.luaState.getFunction("dtEntry").call(name);
		}

		private void InitializeViewQueue()
		{
			mViewQueue = new ViewQueue<ViewState>(viewQueueMax);
		}

		Action mResumeAction;
		bool isResumeSearchMap;
		bool isResumeAdv;

		/// <summary>
		/// Returns quietly if the Unity object has been destroyed. Elements, tags and category
		/// buttons are rebuilt from current Lua data, the history is cleared, and the name is
		/// routed through ShowLink. resumeAction runs when the window closes.
		/// </summary>
		public void Show(string dataName, bool showBg = true, Action resumeAction = null)
		{
			if (this == null) { return; }

			state = State.Open;
			
			childDict["Canvas_bk"].gameObject.SetActive(showBg);
			mResumeAction = resumeAction;

			UpdateDataElements();
			CreateTag();
			UpdateCategoryView();
			
			mViewQueue.Reset();

			ShowLink(dataName);
		}

		/// <summary>
		/// Completes only after both this window and the companion data window are closed.
		/// </summary>
		public IEnumerator ShowAsync(string dataName, bool showBg = true, Action resumeAction = null)
		{
			Show(dataName, showBg, resumeAction);
			while (isShowAnything)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Lookup order is data entry, then category, then tag; the first match wins. An unknown
		/// name opens hot topics, and the window is made visible first if needed. For data entries,
		/// HideOthers is called later in OpenDataViewAsync.
		/// </summary>
		private void ShowLink(string dataName)
		{
			DataElement element;
			if (dataDict.TryGetValue(dataName, out element))
			{
				ShowData(dataName);
				return;
			}
			
			CategoryInfo categoryInfo;
			if (categoryDict.TryGetValue(dataName, out categoryInfo))
			{
				HideOthers();
				ShowCategory(dataName);
				return;
			}
			
			List<DataElement> tagDataList;
			if (tagDict.TryGetValue(dataName, out tagDataList))
			{
				HideOthers();
				ShowTag(dataName);
				return;
			}

			if (!gameObject.activeSelf)
			{
				HideOthers();
				gameObject.SetActive(true);
			}
			ShowHotTopic();
		}

		/// <summary>
		/// Pushes a history entry with type None even when ShowDataInner fell back to hot topics.
		/// The page starts scrolled to the top; leaving it saves the vertical position, and
		/// returning restores it. ShowHotTopic, ShowCategory and ShowTag follow the same pattern
		/// for their own scroll views.
		/// </summary>
		private void ShowData(string dataName)
		{
			ShowDataInner(dataName);
			var entry = mViewQueue.Entry(new ViewState()
			{
				type = TabType.None,
				name = dataName,
			});

			var objectName = "scrollview_data";
			var scrollRect = this.GetComponentInChildren<ScrollRect>(objectName);

			scrollRect.normalizedPosition = new Vector2(0f, 1f);
			entry.onUnSelect = () => 
			{
				entry.position = scrollRect.normalizedPosition.y;
			};
			entry.onSelect = () =>
			{
				scrollRect.normalizedPosition = new Vector2(0f, entry.position);
			};
		}

		/// <summary>
		/// Returns false and shows hot topics when the name is not a data entry.
		/// </summary>
		private bool ShowDataInner(string dataName)
		{
			// 図鑑データ
			DataElement element;
			if (dataDict.TryGetValue(dataName, out element))
			{
				OpenDataView(dataName);
				return true;
			}

			ShowHotTopicInner();
			return false;
		}
		
		private void ShowHotTopic()
		{
			ShowHotTopicInner();
			var entry = mViewQueue.Entry(new ViewState()
			{
				type = TabType.HotTopic,
			});
			
			var objectName = "scrollview_list";
			var scrollRect = this.GetComponentInChildren<ScrollRect> (objectName);

			scrollRect.normalizedPosition = new Vector2(0f, 1f);
			entry.onUnSelect = () => 
			{
				entry.position = scrollRect.normalizedPosition.y;
			};
			entry.onSelect = () =>
			{
				scrollRect.normalizedPosition = new Vector2(0f, entry.position);
			};
		}

		/// <summary>
		/// Sorting is switched off after the list is built, because hot topics ignore the sort
		/// setting.
		/// </summary>
		private void ShowHotTopicInner()
		{
			mNowTab = TabType.HotTopic;
			mIsTop = true;
			OpenListView(TabType.HotTopic);
			objTabType.SetActive(false);
			CreateListOfHotTopic();
			buttonSort.interactable = false;
		}

		private void ShowCategory(string categoryName)
		{
			ShowCategoryInner(categoryName);
			var entry = mViewQueue.Entry(new ViewState()
			{
				type = TabType.Category,
				name = categoryName,
			});
			
			var objectName = "scrollview_category";
			var scrollRect = this.GetComponentInChildren<ScrollRect>(objectName);

			scrollRect.normalizedPosition = new Vector2(0f, 1f);
			entry.onUnSelect = () => 
			{
				entry.position = scrollRect.normalizedPosition.y;
			};
			entry.onSelect = () =>
			{
				scrollRect.normalizedPosition = new Vector2(0f, entry.position);
			};
		}

		/// <summary>
		/// A known category shows its entry list. Any other name shows the category grid, with the
		/// header label and sorting turned off.
		/// </summary>
		private bool ShowCategoryInner(string categoryName)
		{
			mNowTab = TabType.Category;
			CategoryInfo categoryInfo;
			if (categoryDict.TryGetValue(categoryName, out categoryInfo))
			{
				mIsTop = false;
				OpenListView(TabType.Category);
				CreateListOfCategory(categoryInfo);
				mIsTop = true;
				return true;
			}

			mIsTop = true;
			SelectTabInner(mNowTab);
			objTabType.SetActive(false);
			SlideNode(mNodeList, "scrollview_category");
			buttonSort.interactable = false;
			return false;
		}

		public void ShowTag(string tagName)
		{
			ShowTagInner(tagName);
			var entry = mViewQueue.Entry(new ViewState()
			{
				type = TabType.Tag,
				name = tagName,
			});

			var objectName = "scrollview_tag";
			var scrollRect = this.GetComponentInChildren<ScrollRect>(objectName);

			scrollRect.normalizedPosition = new Vector2(0f, 1f);
			entry.onUnSelect = () => 
			{
				entry.position = scrollRect.normalizedPosition.y;
			};
			entry.onSelect = () =>
			{
				scrollRect.normalizedPosition = new Vector2(0f, entry.position);
			};
		}

		/// <summary>
		/// A known tag shows its entry list. Any other name shows the tag cloud, with the header
		/// label and sorting turned off.
		/// </summary>
		private bool ShowTagInner(string tagName)
		{
			mNowTab = TabType.Tag;
			List<DataElement> selectTagList;
			if (tagDict.TryGetValue(tagName, out selectTagList))
			{
				mIsTop = true;
				OpenListView(TabType.Tag);
				CreateListOfTag(tagName);
				return true;
			}

			mIsTop = false;
			SelectTabInner(mNowTab);
			objTabType.SetActive(false);
			SlideNode(mNodeList, "scrollview_tag");
			buttonSort.interactable = false;
			return false;
		}

		/// <summary>
		/// Replays the earlier page through the *Inner methods, so going back does not push a new
		/// history entry.
		/// </summary>
		private void Back()
		{
			var view = mViewQueue.Back();
			switch (view.type)
			{
				case TabType.HotTopic:
					ShowHotTopicInner();
					break;
				case TabType.Category:
					ShowCategoryInner(view.name);
					break;
				case TabType.Tag:
					ShowTagInner(view.name);
					break;
				case TabType.None:
					ShowDataInner(view.name);
					break;
			}
		}

		/// <summary>
		/// Delegates to the companion window, optionally hiding its detail button.
		/// </summary>
		public void ShowSimple(string name, bool enableDetail = true)
		{
			if (this == null) { return; }

			dataWindowScene.EnableDetailButton(enableDetail);
			dataWindowScene.Show(name);
		}

		/// <summary>
		/// Waits until both windows are closed, like ShowAsync.
		/// </summary>
		public IEnumerator ShowSimpleAsync(string name, bool enableDetail = true)
		{
			ShowSimple(name, enableDetail);
			while (isShowAnything)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Acts only when the window is inactive. It records whether the search map interface and
		/// Adv were actually hidden, so ResumeOthers brings back only those.
		/// </summary>
		private void HideOthers()
		{
			if (!gameObject.activeSelf)
			{
				isResumeSearchMap = false;
				var search = SearchMap.instance;
				if (search != null)
				{
					isResumeSearchMap = search.mInterface.Hide();
				}
				isResumeAdv = Adv.Hide();
				gameObject.SetActive(true);
				state = State.Open;
			}
		}

		/// <summary>
		/// The resume action runs at most once per Show, because it is cleared after being called.
		/// </summary>
		private void ResumeOthers()
		{
			var search = SearchMap.instance;
			if (search != null)
			{
				if (isResumeSearchMap)
				{
				    search.mInterface.Show();
				}
			}

			main.TryAction(mResumeAction);
			mResumeAction = null;
			
			if (isResumeAdv)
			{
				Adv.Resume();
			}

			state = State.Close;
		}
	}
}
