/*
 * Presents Lua-defined answers as buttons during the search part and waits until one is picked.
 * SelectAnswer builds one Choice per answer from the pooled prefabs, optionally marks the
 * highest-affection answers with an arrow, then polls selectedAnswer. The button callbacks set
 * that shared field; answers with a ticket cost set it only after consumption is confirmed. Once
 * an answer is picked, every choice plays its select or unselect animation, the caller gets the
 * Lua key, and the object is hidden.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SLua;
using UnityEngine.UI;

/// <summary>
/// サーチパートの選択肢
/// </summary>
public class SceneSearchMapSelect : SceneBase
{
	/// <summary>
	/// 結果の表示を行うかどうか
	/// </summary>
	public bool isShowChoiceAffection;

	/// <summary>
	/// 各選択肢（内部変数）
	/// </summary>
	public class Choice
	{
		public int index;
		public PrefabRootObject prefab;
		public LuaTable luaTable;
		public int addAffection;
		public Animator animator;

		public void SetBetterChoice(bool better)
		{
			prefab.childDict["node_arrow"].gameObject.SetActive(better);
		}
	}
	private PrefabCache choicePrefabCache;

	/// <summary>
	/// 選ばれた回答の番号（0なら未選択）
	/// </summary>
	private int selectedAnswer;

	public override IEnumerator PrepareAsync()
	{
		choicePrefabCache = new PrefabCache();
		choicePrefabCache.InitializeFromChildlens(childDict["Actions"], 0);
		yield break;
	}

	private Choice EntryAnswer(int index, LuaTable luaTable)
	{
		// A ticket of 0 or less, including the -1 default when missing, means a free answer.
		int ticket = luaTable.GetIntValue("ticket", -1);

		var prefab = choicePrefabCache.Get();

		prefab.gameObject.SetActive(true);

		WindowSetting.setButtonOnClick(prefab.GetComponent<Button>(), WindowSetting.SePattern.Conf, () =>
		{
			// チケット消費する選択肢なら消費する
			if(0 < ticket)
			{
				var parameter = new WindowTicket.Parameter();
				parameter.needTicket = ticket;
				parameter.confirm.title = "Select Choice";
				parameter.confirm.message = m.GetMessage("Ticket", "ChoiceMessage");

				WindowTicket.instance.Consume(parameter, (result) =>
				{
					// A cancelled or failed consumption leaves selectedAnswer at 0, so
					// SelectAnswer keeps waiting.
					if(result == WindowTicket.Result.Consume)
					{
						selectedAnswer = index;
					}
				});
			}
			else
			{
				selectedAnswer = index;
			}
		});
		prefab.GetComponentInChildren<Text>("TextAnswer").text = (string)luaTable["message"];

		// チケット
		var isUseTicket = 0 < ticket;
		prefab.childDict["ImageTicket"].gameObject.SetActive(isUseTicket);
		if(isUseTicket)
		{
			// Rich text with a narrow spacer: ticket 3 shows as "x<size=14> </size>3".
			prefab.GetComponentInChildren<Text>("TextTicketNum").text = string.Format("x<size=14> </size>{0}", ticket);
		}

		var choice = new Choice();
		choice.index = index;
		choice.prefab = prefab;
		choice.luaTable = luaTable;
		// A missing "affection" counts as -1 when the maximum and minimum are computed.
		choice.addAffection = luaTable.GetIntValue("affection", -1);
		choice.animator = prefab.GetComponent<Animator>();
		// Pooled prefabs may still hold the previous Select or Unselect pose, so each one is reset
		// to "Default".
		choice.animator.Play("Default");
		return choice;
	}

	public IEnumerator SelectAnswer(string message, LuaTable luaAnswers, System.Action<int> compFunc)
	{
		// とりあえずアンロックしておく
		main.UnlockEventSystem();

		this.gameObject.SetActive(true);

		// 質問文
		if(!string.IsNullOrEmpty(message))
		{
			Adv.messageWindow.message.text = message;
		}
		Adv.messageWindow.message.SendAction();
		Adv.messageWindow.message.SendAction();

		// アンサー
		choicePrefabCache.ReleaseAll();
		List<Choice> choiceList = new List<Choice>();
		int affectionMax = int.MinValue;
		int affectionMin = int.MaxValue;
		foreach(LuaTable.TablePair pair in luaAnswers)
		{
			// Lua numbers arrive as double; the key becomes selectedAnswer, and selectedAnswer - 1
			// later indexes choiceList, so answers must be a Lua array keyed 1 to n and visited in
			// order.
			int key = (int)(double)pair.key;
			Choice choice = EntryAnswer(key, (LuaTable)pair.value);
			if(affectionMax < choice.addAffection)
			{
				affectionMax = choice.addAffection;
			}
			if(choice.addAffection < affectionMin)
			{
				affectionMin = choice.addAffection;
			}
			choiceList.Add(choice);
		}

		// 判定を表示するか
		bool showBetter = isShowChoiceAffection && (0 < affectionMax || 0 < affectionMin);

		// よりよい選択肢
		foreach (Choice choice in choiceList)
		{
			// Ties all get the arrow; with {2, 2, 0} both 2s are marked.
			choice.SetBetterChoice(showBetter && choice.addAffection == affectionMax);
		}

		// 回答を待つ
		this.selectedAnswer = 0;
		// 0 means nothing has been picked yet; only the button callbacks change it.
		while(selectedAnswer == 0)
		{
			yield return null;
		}

		// 選択肢を押下しアニメーションさせるためロックをはずす
		main.PopLockEventSystem();
		main.LockEventSystem();

		// パターンの再生
		for (int i = 0; i < choiceList.Count; ++i)
		{
			var choice = choiceList[i];
			// With selectedAnswer 2, list entry 1 plays "Select" and every other entry plays
			// "Unselect".
			var aniName = (i == selectedAnswer - 1) ? "Select" : "Unselect";
			main.animCtl.Play(choice.animator, aniName);
		}

		// Only the selected choice's animation is awaited before the result is reported.
		while (main.animCtl.IsPlaying(choiceList[this.selectedAnswer - 1].animator))
		{
			yield return null;
		}

		// 選んだ答えの情報を送る
		compFunc.Invoke(selectedAnswer);

		// 非アクティブにする
		this.gameObject.SetActive(false);
		main.PopLockEventSystem();
	}
}
