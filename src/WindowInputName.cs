/*
 * Runs a name-entry window. Initialize loads and hides the scene and builds an InputName.
 * InputAsync then sets the title, message, starting text and length limit, waits in
 * InputName.Input until the decide button is pressed, and passes the final text to compAction. The
 * window is hidden again afterwards.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using UniRx;

/// <summary>
/// 名前入力ウインドウ
/// </summary>
public class WindowInputName : SceneBase
{
	public InputName inputName;

	public static WindowInputName instance { get; protected set; }

	/// <summary>
	/// 初期化
	/// </summary>
	public static IEnumerator Initialize()
	{
		if (instance != null)
		{
			yield break;
		}

		yield return main.sceneCtl.Overlap(null, "WindowInputName", null, null, new SceneCtl.SceneOffset(11))
		.StartAsCoroutine(
			scene =>
			{
				// The cast assumes the loaded scene's root component is a WindowInputName.
				instance = (WindowInputName)scene;
				instance.gameObject.SetActive(false);
				instance.InitializeInputName();

			});
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void InitializeInputName()
	{
		var inputNameRoot = GetComponentInChildren<RootObjectBase>("window_inputname");
		this.inputName = new InputName(inputNameRoot);
	}

	/// <summary>
	/// 入力待機
	/// </summary>
	public IEnumerator InputAsync(string title, string message, string value, int limit, Action<string> compAction)
	{
		gameObject.SetActive(true);

		inputName.limit = limit;
		inputName.root.GetComponentInChildren<UnityEngine.UI.Text>("text_title").text = title;
		inputName.root.GetComponentInChildren<UnityEngine.UI.Text>("text_message").text = message;
		// A null starting value becomes an empty string.
		inputName.name = value ?? string.Empty;

		yield return inputName.Input();

		compAction(inputName.name);

		gameObject.SetActive(false);
	}
	/// <summary>
	/// 名前入力機能
	/// </summary>
	public class InputName
	{
		public RootObjectBase root;
		public UnityEngine.UI.InputField inputName;
		public UnityEngine.UI.Button buttonDecide;
		public ReadOnlyReactiveProperty<bool> valid;

		private bool decided = false;

		public int limit = 6;

		public InputName(RootObjectBase rootInputName)
		{
			this.root = rootInputName;
			this.inputName = root.GetComponentInChildren<UnityEngine.UI.InputField>("InputField");
			this.buttonDecide = root.GetComponentInChildren<UnityEngine.UI.Button>("button_Wfooterclose");

			// limit is read on each text change. With limit 6, "abcdef" is valid, while an empty
			// string or seven characters is not; valid then enables or disables the decide button.
			this.valid = this.inputName.OnValueChangedAsObservable().Select(a => 0 < a.Length && a.Length <= this.limit).ToReadOnlyReactiveProperty();
			this.valid.Subscribe(
				a =>
				{
					this.buttonDecide.interactable = a;
				});

			// Setting decided ends the wait loop in Input; the check stays for later inputs.
			WindowSetting.setButtonOnClick(this.buttonDecide, WindowSetting.SePattern.Decide, () => { this.decided = true; });
		}

		public string name
		{
			get
			{
				return this.inputName.text;
			}
			set
			{
				this.inputName.text = value;
			}
		}

		public void SetActive(bool active)
		{
			// Skips SetActive when the active state would not change.
			if (active == this.root.gameObject.activeSelf) return;
			this.root.gameObject.SetActive(active);
		}

		/// <summary>
		/// 決定待機
		/// </summary>
		public IEnumerator Input()
		{
			//非フォーカス状態
			this.inputName.name = string.Empty;
			yield return null;

			this.SetActive(true);

			// input状態になっていないと、onValueChangedが呼ばれない。
			this.decided = false;

			// Polls once per frame until the decide button sets decided.
			while (this.decided == false)
			{
				yield return null;
			}

			this.SetActive(false);
		}
	}
}
