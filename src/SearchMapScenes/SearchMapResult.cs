/*
 * Shows the results screen after a map search, with animated Fix totals, completion gauges,
 * sub-mission icons, a rank/experience bar and a ticket bonus. PrepareAsync reads the result table
 * from Lua, or built-in values when the scene is the startup scene. It fills the UI and registers
 * one animation action per key in playActionDict. StartAsync runs those actions in a fixed order
 * and waits on the playCompleteDict entry each action sets when its animation ends. The close
 * button unlocks once both dictionaries hold the same number of keys, and clicking it builds the
 * bonus list and grants its tickets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

using UniRx;
using UniRx.Triggers;
using SLua;
using DG.Tweening;

namespace SearchMapScenes
{
	public class SearchMapResult : SceneBase
	{
		/// <summary>
		/// Static handle to the live scene, set at the start of PrepareAsync and cleared again in
		/// Dispose.
		/// </summary>
		public static SearchMapResult instance;

		private TextFx.TextFxUGUI TextFxTotalFix;

		private UnityEngine.UI.Image ImageRateFix;

		private TextFx.TextFxUGUI TextFxRankNum;

		private TextFx.TextFxUGUI TextFxRankName;

		private UnityEngine.UI.Image ImageRateFxp;

		private UnityEngine.UI.Button mButtonClose;

		private TweenGroup tweenGroup;

		private TweenFloat dataRate;
		private TweenFloat pointRate;
		private TweenFloat searchedRate;
		private TweenFloat fxpRate;

		private PrefabCache bonusCache = new PrefabCache();

		private SearchMapInfo mapInfo;

		public bool isRankup;

		/// <summary>
		/// Number of fill tweens still running; while it is above zero, the interval set up in
		/// StartAsync keeps replaying the gauge sound.
		/// </summary>
		private int gageIncreasingCount;

		/// <summary>
		/// Fix totals before and after the search; outside demo mode all three are overwritten from
		/// the Lua result table.
		/// </summary>
		private int oldFix = 100000;
		private int nowFix = 1234567;
		private int maxFix = 1234567;

		public override void Dispose()
		{
			base.Dispose ();
			instance = null;
		}

		#region メインフロー

		/// <summary>
		/// Defaults merged into the scene argument. A caller may pass a loaded mapInfo to skip
		/// loading it, and sendAnalytics decides whether the map-clear event is sent.
		/// </summary>
		static Dictionary<string, object> sDefaultArgument = new Dictionary<string, object>() {
			{ "mapInfo", null },
			{ "sendAnalytics", false },
		};

		bool isDemo { get { return this.isStartupScene; } }

		WindowSetting ws;
		SearchMapPlayerInfo playerInfo;
		int oldRank;

		/// <summary>
		/// Both dictionaries use the step names "+fix", "fix", "itemGage", "subMission" and "fxp".
		/// Each action writes its own key into playCompleteDict when its animation ends, and
		/// StartAsync polls for those keys.
		/// </summary>
		Dictionary<string, Action> playActionDict = new Dictionary<string, Action>();
		Dictionary<string, bool> playCompleteDict = new Dictionary<string, bool>();
		Action<float> ShowMedal;

		/// <summary>
		/// isNewComplete is set when any gauge, or the full sub-mission set, became complete in
		/// this run. isAllComplete stays true only if each of the three gauges did, and also the
		/// sub-missions when any of them was newly cleared.
		/// </summary>
		bool isNewComplete;
		bool isAllComplete;

		public override IEnumerator PrepareAsync()
		{
			instance = this;

			// Everything below calls into Lua, so the coroutine waits for the Lua state first.
			while (!m.isLuaInitialized)
				yield return null;

			playerInfo = SearchMapPlayerInfo.GetInstance();

			var args = main.ApplyDefalutArgument(argument, sDefaultArgument);

			// A negative mapNo leaves mapInfo null, and StartMap then skips the map view.
			if (0 <= playerInfo.mapNo) {
				mapInfo = (SearchMapInfo)args ["mapInfo"];
				if (mapInfo == null) {
					yield return SearchMap.LoadMapInfoAsync (playerInfo.mapNo, a => mapInfo = a);
				}
			}

			yield return WindowTicket.InitializeAsync ();
			yield return WindowHelp.InitializeAsync (this);

			yield return spriteUiMenu.LoadAssetBundleSubAssetsAsync("SearchMap/Common", "ui_menu0.png");
			yield return spriteAreaIcon.LoadAssetBundleSubAssetsAsync("SearchMap/Common", "ui_areaicon.png");

			// Frees the area icon sprites when the scene is disposed.
			onDispose += () => {
				if (spriteAreaIcon != null) {
					spriteAreaIcon.Dispose ();
					spriteAreaIcon = null;
				}
			};

			while (!m.isLuaInitialized)
				yield return null;

			// The values below are used as placeholders in demo (startup) mode. Outside demo mode
			// they are replaced by the table returned from smSetupResult, the area by its areaId.
			var area = Area.GetParameter("1-1-2");
			var areaId = "1-1-2";
			var areaName = "St.01";
			var areaNameShort = "アルジェント森林地帯";
			var areaIcon = "forest";
			var clearCount = 1;

			LuaTable resultTable = null;
			Action<int> SetPlayerRank = null;
			if ( ! this.isDemo ) {
				// smSetupResult returns the result table; GetIntValue reads dotted paths such as
				// "old.point", and yields -1 when a key is absent.
				resultTable = (LuaTable)m.lua.luaState.getFunction("smSetupResult").call();
				areaId = (string)resultTable["areaId"];
				area = Area.GetParameter(areaId);
				// The area label falls back to the raw id when the area has no parameters.
				areaName = area != null ? area.shortName : areaId;
				areaNameShort = (string)resultTable["areaName"];
				areaIcon = (string)resultTable["areaIcon"];
				oldFix = resultTable.GetIntValue ("old.point", -1);
				nowFix = resultTable.GetIntValue ("new.point", -1);
				maxFix = resultTable.GetIntValue ("new.pointMax", -1);
				clearCount = resultTable.GetIntValue ("new.clearCnt", -1);
				// Writes the final rank into the table's "new" sub-table, which is the same table
				// later passed to smGetResultBonus. It stays null in demo mode, so the fxp step
				// skips it there.
				SetPlayerRank = a => {
					LuaTable t = (LuaTable)resultTable["new"];
					t["rank"] = a;
					Debug.Log("new lv:" + a + " " + resultTable.GetIntValue ("new.rank", -1));
				};
			}

			// One group drives every tween and interval here; its speed feeds the TextFx speed
			// factors, and StartAsync raises localSpeed on click.
			tweenGroup = new TweenGroup (null);

			ws = GetComponentInChildren<WindowSetting>("window");
			ws.setWindowSetting ();
			GetComponentInChildren<WindowExpSetting> ("window_addexp").setWindowExpSetting ();

			GetComponentInChildren<UnityEngine.UI.Text> ("text_areanum").text = areaName;
			GetComponentInChildren<UnityEngine.UI.Text> ("text_areaname").text = areaNameShort;
			if(!string.IsNullOrEmpty(areaIcon))
				GetComponentInChildren<UnityEngine.UI.Image> ("img_areaicon").sprite = spriteAreaIcon [Area.IconToSpriteName (areaIcon)];

			TextFxTotalFix = GetComponentInChildren<TextFx.TextFxUGUI>("text_totalfix");
			// The total starts at the old value and the "fix" step swaps in nowFix; "{0:#,0}"
			// groups thousands, so 1234567 becomes "1,234,567".
			TextFxTotalFix.SetText( string.Format ("{0:#,0}", oldFix) );

			// Shows the gain, for example 1234567 - 100000 = "+1,134,567". Completion is found by
			// polling Playing every frame, starting one frame after PlayAnimation, until it turns
			// false.
			playActionDict ["+fix"] = () => {
				var TextFxAddFix = GetComponentInChildren<TextFx.TextFxUGUI> ("text_recentfix");
				TextFxAddFix.SetText ("+" + string.Format ("{0:#,0}", nowFix-oldFix) + "<size=32> Fix </size>");
				TextFxAddFix.AnimationManager.PlayAnimation (0f, 0);
				tweenGroup.speed.Subscribe (a => TextFxAddFix.AnimationManager.m_animation_speed_factor = a);

				this.UpdateAsObservable ()
					.Skip (1)
					.TakeWhile (_ => TextFxAddFix.AnimationManager.Playing)
					.DoOnCompleted (() => playCompleteDict ["+fix"] = true).Subscribe ();
			};
			playActionDict ["fix"] = () => {
				TextFxTotalFix.SetText( string.Format ("{0:#,0}", nowFix) );
				TextFxTotalFix.AnimationManager.PlayAnimation (0f, 1);
				tweenGroup.speed.Subscribe (a => TextFxTotalFix.AnimationManager.m_animation_speed_factor = a);

				this.UpdateAsObservable ()
					.Skip (1)
					.TakeWhile (_ => TextFxTotalFix.AnimationManager.Playing)
					.DoOnCompleted (() => playCompleteDict ["fix"] = true).Subscribe ();
			};

			// Old, now and max counts per gauge; the non-demo values use the same anonymous shape
			// so they can be assigned to these variables.
			var dataAmount = new {
				old = 30,
				now = 100,
				max = 100
			};
			var pointAmount = new {
				old = 80,
				now = 140,
				max = 200
			};
			var searchedAmount = new {
				old = 5,
				now = 8,
				max = 10
			};
			if (!isDemo) {
				dataAmount = new {
					old = resultTable.GetIntValue ("old.dataCnt", -1),
					now = resultTable.GetIntValue ("new.dataCnt", -1),
					max = resultTable.GetIntValue ("new.dataMax", -1)
				};
				pointAmount = new {
					old = resultTable.GetIntValue ("old.nodeCnt", -1),
					now = resultTable.GetIntValue ("new.nodeCnt", -1),
					max = resultTable.GetIntValue ("new.nodeMax", -1)
				};
				searchedAmount = new {
					old = resultTable.GetIntValue ("old.scanCnt", -1),
					now = resultTable.GetIntValue ("new.scanCnt", -1),
					max = resultTable.GetIntValue ("new.scanMax", -1)
				};
			}

			// A gauge is newly complete when its count changed and now equals max. With the demo
			// values, data 30→100/100 qualifies, while point 80→140/200 and scan 5→8/10 do not, so
			// isNewComplete is true and isAllComplete false.
			isAllComplete = true;
			if (dataAmount.old != dataAmount.now && dataAmount.now == dataAmount.max) {
				isNewComplete = true;
			} else {
				isAllComplete = false;
			}
			if (pointAmount.old != pointAmount.now && pointAmount.now == pointAmount.max) {
				isNewComplete = true;
			} else {
				isAllComplete = false;
			}
			if (searchedAmount.old != searchedAmount.now && searchedAmount.now == searchedAmount.max) {
				isNewComplete = true;
			} else {
				isAllComplete = false;
			}

			// Rates start at old/max, for example 30/100 = 0.3; the TweenFloat converts to float
			// wherever a fill amount is assigned.
			dataRate = new TweenFloat(tweenGroup) { Value = (float)dataAmount.old / (float)dataAmount.max };
			pointRate = new TweenFloat(tweenGroup) { Value = (float)pointAmount.old / (float)pointAmount.max };
			searchedRate = new TweenFloat(tweenGroup) { Value = (float)searchedAmount.old / (float)searchedAmount.max };

			// The "old" bars stay at the old rate, while the "now" bars start at the same rate and
			// are tweened to the new one, so the gap shows the gain.
			GetComponentInChildren<UnityEngine.UI.Image> ("rate_dataold").fillAmount = dataRate;
			GetComponentInChildren<UnityEngine.UI.Image> ("rate_pointold").fillAmount = pointRate;
			GetComponentInChildren<UnityEngine.UI.Image> ("rate_scanold").fillAmount = searchedRate;

			var ImageRateDataNow = GetComponentInChildren<UnityEngine.UI.Image> ("rate_datanow");
			var ImageRatePointNow = GetComponentInChildren<UnityEngine.UI.Image> ("rate_pointnow");
			var ImageRateSearchedNow = GetComponentInChildren<UnityEngine.UI.Image> ("rate_scannow");
			ImageRateDataNow.fillAmount = dataRate;
			ImageRatePointNow.fillAmount = pointRate;
			ImageRateSearchedNow.fillAmount = searchedRate;

			// A visible icon fades in over the given time; a hidden one is set to alpha 0 at once.
			// Either way it pops from 0.8 scale with an elastic ease.
			Action<string,bool,float> CompleteIconVisible = (name, visible, time) => {
				var canvasGroup = GetComponentInChildren<CanvasGroup>(name);
				if(visible)
					canvasGroup.DOFade(1f, time);
				else
					canvasGroup.alpha = 0;
				canvasGroup.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
				canvasGroup.transform.DOScale(1f, 1.8f).SetEase(Ease.OutElastic);
			};

			dataRate.Subscribe (value => ImageRateDataNow.fillAmount = value);
			pointRate.Subscribe (value => ImageRatePointNow.fillAmount = value);
			searchedRate.Subscribe (value =>
				ImageRateSearchedNow.fillAmount = value);
			playActionDict["itemGage"] = () => {
				// gageIncreasingCount counts gauges that are still filling. While it is above
				// zero, StartAsync repeats the gauge sound every 10 ms, so every increment must be
				// matched by a decrement when the tween completes.
				gageIncreasingCount++;

				// All three gauges share one duration, so only the scan tween's completion sets
				// the flag and decrements the counter.
				float gageTime = 2.0f;
				dataRate.To ((float)dataAmount.now / (float)dataAmount.max, gageTime, Ease.Linear);
				pointRate.To ((float)pointAmount.now / (float)pointAmount.max, gageTime, Ease.Linear);
				searchedRate.To ((float)searchedAmount.now / (float)searchedAmount.max, gageTime, Ease.Linear).OnComplete (
					() => {
						playCompleteDict ["itemGage"] = true;
						gageIncreasingCount--;
					}
				);
			};

			// Demo mode shows two sub-missions, the first one cleared.
			var subAry = new bool[]{ true, false };
			var subNowAry = new bool[]{ true, false };
			if (!isDemo) {
				subAry = GetSubMissionResult((LuaTable)resultTable["old.subMission"]);
				subNowAry = GetSubMissionResult((LuaTable)resultTable["new.subMission"]);
			}

			var clearMissionCount = 0;
			// Turns on the cleared ("A") or uncleared ("N") icon in the 1-based slot "sub{index}",
			// optionally with a pop animation.
			Action<int,bool,bool> CheckSubMission = (index, isCleard, isAnime) => {
				var submission = childDict["sub" + index];
				submission.Find ("img_sub"+(isCleard?"A":"N")).gameObject.SetActive (true);
				if (isAnime) {
					submission.localScale = new Vector3(0.8f,0.8f,0.8f);
					submission.DOScale(1f, 1.8f).SetEase(Ease.OutElastic);
				}
			};

			// The slot count follows the new array, and the old array is indexed with the same
			// indices.
			var subMissionCount = subNowAry.Length;
			var nowClearedCount = 0;
			var startIndex = -1;
			for (int i = 1; i <= subMissionCount; ++i) {
				var oldCleard = subAry [i - 1];
				var nowCleard = subNowAry [i - 1];
				CheckSubMission (i, oldCleard, false);
				if (oldCleard) {
					clearMissionCount++;
				}
				if (nowCleard) {
					nowClearedCount++;
				}
				// startIndex is the first 0-based entry that went from uncleared to cleared; old
				// {true,false} and now {true,true} give 1.
				if (startIndex < 0 && oldCleard != nowCleard && nowCleard) {
					startIndex = i - 1;
				}

				childDict ["sub" + i].gameObject.SetActive (true);
			}
			// Three UI slots exist, and any slots beyond the mission count are hidden.
			var maxSubMission = 3;
			for (int i = subMissionCount + 1; i <= maxSubMission; ++i) {
				childDict [ "sub" + i ].gameObject.SetActive (false);
			}

			// When nothing was newly cleared, the step completes immediately without animating.
			if (startIndex < 0) {
				playActionDict["subMission"] = () => playCompleteDict ["subMission"] = true;
			} else {
				if (nowClearedCount == subMissionCount) {
					isNewComplete = true;
				} else {
					isAllComplete = false;
				}

				// Replays entries from startIndex to the end, one per group-timed second. With
				// startIndex 1 of 2 there is one tick, i = 0, which animates slot 2.
				playActionDict["subMission"] = () => {
					Observable
					 	.Take (tweenGroup.Interval (1.0f), subMissionCount - startIndex)
					 	.Subscribe(i => {
						var isCleard = subNowAry [startIndex+(int)i];
						if(isCleard)
							PlaySe(SearchMap.settings.se.resultSubmission);
						CheckSubMission (startIndex+(int)i+1, isCleard, true);
						if(isCleard)
							clearMissionCount++;
					},
						() => playCompleteDict ["subMission"] = true
					);
				};
			}
			// Compares the current tween values with exactly 1.0. It is called at once with the
			// old values, and again after the gauges have finished.
			ShowMedal = time => {
				CompleteIconVisible("img_datacomplete", (float)dataRate == 1.0f, time);
				CompleteIconVisible("img_pointcomplete", (float)pointRate == 1.0f, time);
				CompleteIconVisible("img_scancomplete", (float)searchedRate == 1.0f, time);
				CompleteIconVisible("img_subtargetcomplete", clearMissionCount == subNowAry.Length, time);
			};
			ShowMedal (0f);

			// Demo mode writes a rank and experience into playerInfo and runs plUpdate so that
			// expNext is computed from them.
			var rank = 9;
			var recentFxp = nowFix - oldFix;
			var oldFxp = 256;
			var rankupFxp = 1000;
			if (!isDemo) {
				rank = (int)playerInfo.rank;
				oldFxp = (int)playerInfo.exp;
				rankupFxp = (int)playerInfo.expNext;
			} else {
				playerInfo.rank.value = rank;
				playerInfo.exp.value = oldFxp;
				m.lua.luaState.getFunction("plUpdate").call ();
				rankupFxp = (int)playerInfo.expNext;
			}
			// The Fix gained is added to experience, for example 256 + 1134567 with the demo
			// values.
			var newFxp = oldFxp + recentFxp;

			TextFxRankNum = GetComponentInChildren<TextFx.TextFxUGUI>("text_ranknum");
			TextFxRankName = GetComponentInChildren<TextFx.TextFxUGUI>("text_rankname");
			var playerRank = new ReactiveProperty<int> ();
			playerRank.Value = rank;
			// The subscription fires at once with the starting rank; the text animation plays only
			// while the object is active.
			playerRank.Subscribe (a => {
				TextFxRankNum.SetText (a.ToString());
				if(TextFxRankNum.gameObject.activeInHierarchy) {
					TextFxRankNum.AnimationManager.PlayAnimation (0f, 1);
					tweenGroup.speed.Subscribe (speed => TextFxRankNum.AnimationManager.m_animation_speed_factor = speed);
				}
			});

			ImageRateFxp = GetComponentInChildren<UnityEngine.UI.Image> ("rate_fxp");
			fxpRate = new TweenFloat (tweenGroup) { Value = oldFxp };
			// A rankupFxp of zero shows a full bar with dashes in place of a target.
			fxpRate.onUpdate += value => {
				if (rankupFxp == 0) {
					GetComponentInChildren<UnityEngine.UI.Text> ("text_restfxp").text = string.Format("{0} /  ----", Mathf.Floor (value) );
					ImageRateFxp.fillAmount = 1f;
				} else {
				GetComponentInChildren<UnityEngine.UI.Text> ("text_restfxp").text = string.Format("{0} /  {1}", Mathf.Floor (value), rankupFxp);
				ImageRateFxp.fillAmount = value / rankupFxp;
			}
			};
			// Pushes the starting experience into the text and bar before any tween runs.
			fxpRate.OnUpdate();
			oldRank = (int)playerInfo.rank;
			playerInfo.exp.value = newFxp;

			// Fills toward min(newFxp, rankupFxp), taking twice the bar fraction in seconds:
			// 256→1000 of 1000 takes (1 - 0.256) * 2 = 1.488 s. On completion plCheckRankup
			// decides between another pass and finishing.
			playActionDict ["fxp"] = () => {
				gageIncreasingCount++;

				int targetFxp = newFxp;
				if(rankupFxp < targetFxp) {
					targetFxp = rankupFxp;
				}

				// No change to show, so the step finishes at once and the counter is restored.
				if(oldFxp == targetFxp) {
					playCompleteDict ["fxp"] = true;
					gageIncreasingCount--;
				} else {
				var targetRate = targetFxp / (float)rankupFxp;
				var oldRate = oldFxp / (float)rankupFxp;
				var fillTime = (targetRate - oldRate) * 2;
				fxpRate.To (targetFxp, fillTime, Ease.Linear).OnComplete (() => {
					bool isRankedUp = (bool)m.lua.luaState.getFunction("plCheckRankup").call ();
					if(isRankedUp) {
						PlaySe(SearchMap.settings.se.resultRankUp);
						// After a rank-up, the bar restarts at zero against the new threshold, and
						// the remaining experience is animated by running this action again.
						newFxp = (int)playerInfo.exp;
						rankupFxp = (int)playerInfo.expNext;
						oldFxp = 0;
						fxpRate.Value = oldFxp;
						playerRank.Value = (int)playerInfo.rank;
						// The nested call increments the counter before the decrement below, so
						// the gauge sound does not stop between passes.
						playActionDict["fxp"]();
						isRankup = true;
					}
					else {
							if(SetPlayerRank != null)
								SetPlayerRank ((int)playerInfo.rank);
							// An expNext of zero is treated as the top rank: the bar shows the
							// current experience against no threshold.
							if((int)playerInfo.expNext == 0) {
								newFxp = (int)playerInfo.exp;
								rankupFxp = (int)playerInfo.expNext;
								fxpRate.Value = (int)playerInfo.exp;
							}
							playCompleteDict ["fxp"] = true;
					}
					gageIncreasingCount--;
				});
				}
			};

			mButtonClose = GetComponentInChildren<UnityEngine.UI.Button> ("closebutton_report");
			bool isBonusAdded = false;
			// Each click switches the window to the SpecialBonus state; the button stays disabled
			// until StartAsync sees every step complete.
			WindowSetting.setButtonOnClick (mButtonClose, WindowSetting.SePattern.Decide, () => {
				ws.selectWindowState("SpecialBonus",string.Empty,"閉じる",false);
				// The bonus is built and its tickets granted at the first click alone.
				if (isBonusAdded) return;
				isBonusAdded = true;
				int addTicket = InitializeBonus(resultTable);
				playerInfo.AddTicket(addTicket);
			});
			mButtonClose.interactable = false;

			// -----------------------------------------------------
			// ビュー
			// -----------------------------------------------------
			InitializeMap ();
			// -----------------------------------------------------

			if (area != null && (bool)args ["sendAnalytics"]) {
				// Lua returns numbers as doubles, hence the cast through double before int.
				AnalyticsCtl.MapClear (
					areaId
					, (int)(double)m.lua.luaState.getFunction ("getMapClearCount").call (areaId)
					, (double)dataAmount.now / (double)dataAmount.max
					, (double)pointAmount.now / (double)pointAmount.max
					, (double)searchedAmount.now / (double)searchedAmount.max
					, (double)dataAmount.old / (double)dataAmount.max
					, (double)pointAmount.old / (double)pointAmount.max
					, (double)searchedAmount.old / (double)searchedAmount.max
					, subNowAry
					, (double)m.lua.luaState.getFunction ("getLocalCounter").call ("playTime")
					, (int)(double)m.lua.luaState.getFunction ("getLocalCounter").call ("moveStep")
				);
			}
		}

		/// <summary>
		/// Converts a 1-based Lua array into a 0-based bool array; each element is cast to bool.
		/// </summary>
		bool[] GetSubMissionResult(LuaTable subMissionTable) {
			var count = subMissionTable.length ();
			var subAry = new bool[ count ];
			for (int i = 0; i < count; i++) {
				subAry [i] = (bool)subMissionTable [i + 1];
			}
			return subAry;
		}

		/// <summary>
		/// Calls smGetResultBonus with the result table, then lists each bonus entry. An entry's
		/// ticket value is "t", times "c" when present, times clearBonusRate, so t=2, c=3 and rate
		/// 2 give 12. The total is returned.
		/// </summary>
		int InitializeBonus(LuaTable resultTable)
		{
			m.lua.luaState.getFunction ("smGetResultBonus").call (resultTable);

			// 特別プレゼント
			bonusCache.InitializeFromChildlens (childDict ["Content_bonus"], 0);
			int bonusSum = 0;
			int bonusRate = (int)(double)playerInfo["clearBonusRate"];
			Action<string,int> AddBonus = (text, ticket) => {
				ticket *= bonusRate;

				var root = bonusCache.Get ();
				root.gameObject.SetActive (true);
				root.GetComponentInChildren<UnityEngine.UI.Text> ("text_ticketex").text = text;
				root.GetComponentInChildren<UnityEngine.UI.Text> ("text_ticketnum").text = ticket.ToString ();
				bonusSum += ticket;
			};
			if (isDemo) {
				AddBonus ("あああああああボーナス", 3);
			} else {
				var bonusTable = (LuaTable)resultTable ["bonus"];
				foreach (LuaTable.TablePair child in bonusTable) {
					var t = (LuaTable)child.value;
					var ticket = t.GetIntValue("t", -1);
					if (t ["c"] != null) {
						var cnt = t.GetIntValue("c", -1);
						ticket *= cnt;
					}
					AddBonus ( (string)t["name"], ticket);
				}
			}
			GetComponentInChildren<UnityEngine.UI.Text> ("text_totalticketnum").text = bonusSum.ToString ();

			// The result close button runs the exit event and then returns to base camp.
			WindowSetting.setButtonOnClick (GetComponentInChildren<UnityEngine.UI.Button> ("closebutton_result"), WindowSetting.SePattern.Decide, () => {
				GoBaseCamp().ToObservable().StartAsCoroutine();
			});
				
			// レベルアップ報告
			var bLvUp = oldRank < (int)playerInfo.rank;
			childDict ["node_levelup"].gameObject.SetActive (bLvUp);
			if (bLvUp) {
				var pms = (LuaTable)m.lua.luaState.getFunction ("plGetRankupParameters").call (oldRank, playerInfo.rank.value);
				var SCAN_RETE_OLD = (double)pms["scs_old"];
				var SCAN_RETE_NEW = (double)pms["scs_new"];
				var ENEMY_NUM_OLD = (double)pms["en_old"];
				var ENEMY_NUM_NEW = (double)pms["en_new"];

				var enemyChange = ENEMY_NUM_OLD < ENEMY_NUM_NEW;
				childDict["node_lven"].gameObject.SetActive(enemyChange);
				childDict["node_lvenup"].gameObject.SetActive(enemyChange);
				if (enemyChange) {
					GetComponentInChildren<UnityEngine.UI.Text> ("text_Wlven").text = (ENEMY_NUM_NEW - ENEMY_NUM_OLD).ToString ();
					GetComponentInChildren<UnityEngine.UI.Text> ("text_Wlvenold").text = ENEMY_NUM_OLD.ToString ();
					GetComponentInChildren<UnityEngine.UI.Text> ("text_Wlvennew").text = ENEMY_NUM_NEW.ToString ();
				}

				// The "0.00%" format multiplies by 100, so 0.125 prints as "12.50%".
				GetComponentInChildren<UnityEngine.UI.Text> ("text_Wlvscanold").text = SCAN_RETE_OLD.ToString ("0.00%");
				GetComponentInChildren<UnityEngine.UI.Text> ("text_Wlvscannew").text = SCAN_RETE_NEW.ToString ("0.00%");
				GetComponentInChildren<UnityEngine.UI.Text> ("text_Wlvscan").text = (SCAN_RETE_NEW - SCAN_RETE_OLD).ToString ("0.00%");
			}

			return bonusSum;
		}

		/// <summary>
		/// Sets up the map, unloads unused assets, places the Adv message window on the UI layer,
		/// and runs the "prepare" event without locking input.
		/// </summary>
		public override IEnumerator ReadyAsync()
		{
			StartMap ();

			UnityEngine.Resources.UnloadUnusedAssets ();
			yield return Adv.Initialize (null, null);
			Adv.windowPriority = 20;
			Adv.messageWindow.SetPosition (UnityEngine.Vector3.zero);
			Adv.instance.SetLayer("UI");

			yield return CallEventAsync("prepare", false);
		}

		bool isPlaySe;
		public override IEnumerator StartAsync()
		{
			// PlaySe stays silent until this point.
			isPlaySe = true;

			yield return CallEventAsync("start",true);

			// Every 10 ms the gauge sound is played while any fill is running; AddTo ends the
			// interval with this component.
			Observable.Interval(System.TimeSpan.FromSeconds(0.01f))
				.Subscribe(_ => {
					if(0 < gageIncreasingCount)
						main.seCtl.Play(SearchMap.settings.se.resultGageIncleasing,string.Empty);
				}).AddTo(this);

			// 最後のパーセンテージ表示は早めたいので
			this.UpdateAsObservable ().Subscribe (_ => {
				// Holding the mouse button speeds the whole group up tenfold, and the speed is not
				// reset afterwards.
				if (UnityEngine.Input.GetMouseButton (0))
					tweenGroup.localSpeed.Value = 10;
			});

			// The gauges and sub-missions start first. After 2 s of group time the gain appears,
			// and 1.2 s later the total. Medals and experience wait until all of these have
			// finished.
			playActionDict ["itemGage"] ();
			playActionDict ["subMission"] ();
			yield return tweenGroup.Interval (2f).First ().StartAsCoroutine ();

			playActionDict ["+fix"] ();
			PlaySe(SearchMap.settings.se.resultFixAdd);
			tweenGroup.Interval (1.2f).First ().Subscribe (_ => {
				playActionDict ["fix"] ();
			});

			while (!playCompleteDict.ContainsKey ("fix"))
				yield return null;

			while ( ! playCompleteDict.ContainsKey ("itemGage") || ! playCompleteDict.ContainsKey ("subMission") )
				yield return null;

			if (isNewComplete) {
				ShowMedal (0.8f);
				if(isAllComplete)
					PlaySe(SearchMap.settings.se.resultFixMax);
				else
					PlaySe(SearchMap.settings.se.resultGageMax);
				yield return tweenGroup.Interval (0.1f).First ().StartAsCoroutine ();
			}

			playActionDict ["fxp"] ();

			// Enables the close button once every registered action has reported completion.
			this.UpdateAsObservable ().TakeWhile (_ => playCompleteDict.Count != playActionDict.Count).DoOnCompleted (() => {
				mButtonClose.interactable = true;
			}).Subscribe ();
		}


		/// <summary>
		/// イベント呼出
		/// </summary>
		/// <returns></returns>
		IEnumerator CallEventAsync (string eventName, bool isAdvClose = true)
		{
			// A missing scenario table or event function makes this a no-op.
			LuaTable luaTableResult = m.lua.luaState.getTable("scenario.result");
			if (luaTableResult == null) {
				yield break;
			}
			LuaFunction luaTableEvent = (LuaFunction)luaTableResult[eventName];
			if (luaTableEvent == null) {
				yield break;
			}

			// Advの管理下に置く
			if (isAdvClose) {
				// Input is locked while the event runs and the Adv window closes, then restored to
				// the saved level.
				var level = main.LockEventSystem ();
				yield return LuaCtl.CallAsCoroutineAsync (luaTableEvent, luaTableResult);
				yield return LuaBind.EventClose ();
				main.PopLockEventSystem (level);
			} else {
				yield return LuaCtl.CallAsCoroutineAsync(luaTableEvent, luaTableResult);
			}
		}

		IEnumerator GoBaseCamp()
		{
			// Runs the exit event and the smResultToBase Lua coroutine before the scene change.
			yield return CallEventAsync ("exit_start");
			yield return LuaCtl.CallAsCoroutineAsync ("smResultToBase");

			// エリア選択
			SearchMap.GoBaseCamp (this);
		}

		#endregion

		#region マップ

		ViewMap viewMap;
		ViewMapWindow viewMapWindow;

		void InitializeMap()
		{
			// The map is built here but filled only in StartMap, with event marks and point
			// details turned off.
			viewMap = new ViewMap ();
			viewMap.Initialize (this, spriteUiMenu);
			viewMap.disableEventMark = true;
			viewMap.disablePointDetail = true;

			viewMapWindow = new ViewMapWindow ();
			viewMapWindow.Initialize (this, viewMap);
		}
		void StartMap()
		{
			// Without map data there is nothing to place, so the view stays empty.
			if (mapInfo == null)
				return;

			viewMap.Setup (mapInfo);
			viewMapWindow.Setup ();

			var playerInfo = SearchMapPlayerInfo.GetInstance ();
			if (0 <= playerInfo.nodeNo) {
				viewMap.SetPosition (playerInfo.nodeNo);

				// The window is moved to the player's node at once and again on the next frame.
				viewMapWindow.MoveTo (playerInfo.nodeNo, 0);

				// 見切れるので、間を置く
				Observable
					.NextFrame ()
					.Subscribe (_ => { 
						viewMapWindow.MoveTo (playerInfo.nodeNo, 0);
					});
			}
		}

		#endregion

		public SpriteDictionary spriteUiMenu = new SpriteDictionary ();
		public SpriteDictionary spriteAreaIcon = new SpriteDictionary ();

		private void PlaySe(string assetBundlePath)
		{
			// Sound effects are played only after StartAsync has set isPlaySe.
			if (isPlaySe)
				main.seCtl.Play(assetBundlePath,string.Empty);
		}
	}
}
