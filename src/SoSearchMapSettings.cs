/*
 * Holds tunable search-map settings as a ScriptableObject asset: time-of-day LUT stops, the
 * selection highlight animation, gauge and UI colour thresholds, battle timings and sound-effect
 * paths. The nested classes are serializable, so each group can be edited inside the asset.
 */
using UnityEngine;

[SLua.CustomLuaClass]
[System.Serializable]
public class SoSearchMapSettings : ScriptableObject
{
	public TimeSettings time = new TimeSettings();
	public SelectObjectSettings selectObjectSettings = new SelectObjectSettings();

	public float[] antennaDitances = new float[]
	{
		1f, 2f, 3f
	};
	public float[] enemyAntennaDitances = new float[]
	{
		1f, 2f, 3f
	};

	[System.Serializable]
	[SLua.CustomLuaClass]
	public class TimeSettings
	{
		public int oneDay = 12;

		/// <summary>
		/// Ascending endTime upper bounds, as the first-match lookup in TimeZoneCtl.GetLutTexture
		/// needs; the last one equals oneDay.
		/// </summary>
		public TimeLut[] lutTable = new TimeLut[]
		{
			new TimeLut(){ endTime = 5, },
			new TimeLut(){ endTime = 9, },
			new TimeLut(){ endTime = 12, },
		};
	}

	[System.Serializable]
	public class TimeLut
	{
		public int endTime;
		public Texture2D lutTexture;
	}

	[System.Serializable]
	public class SelectObjectSettings
	{
		public float searchedSearchTime = 0.25f;
		public float defaultSearchTime = 1f;

		/// <summary>
		/// Read each frame by SearchMapSearchObjectCtl.UpdateMaterials: the overlap alpha blinks
		/// between alphaMin and alphaMax over alphaInterval seconds, fadeSpeed is the seconds for a
		/// full fade, and uvSpeed is the seconds per unit of texture scroll.
		/// </summary>
		public float alphaMin = 0.4f;
		public float alphaMax = 0.7f;
		public float alphaInterval = 4f;
		public float uvSpeed = 20f;
		public float fadeSpeed = 0.4f;


		public Color colorUnknown = new Color(0.3019608f, 0.654902f, 0.30588236f, 0.5019608f);
		public Color colorSearched = new Color(0.39607844f, 0.54901963f, 0.9137255f, 0.5019608f);
	}

	/// <summary>
	/// Colour stops keyed by ascending rate.
	/// </summary>
	public EnergyGageColor[] energyGageColorTable = new EnergyGageColor[]
	{
		new EnergyGageColor(){ rate = 0f, color = new Color(1f, 58f/255f, 58f/255f), },
		new EnergyGageColor(){ rate = 0.5f, color = new Color(1f, 1f, (200f/255f)), },
		new EnergyGageColor(){ rate = 1f, color = new Color((200f/255f), 1f, 1f), },
	};

	[System.Serializable]
	public class EnergyGageColor
	{
		public float rate;
		public Color color;
	}

	/// <summary>
	/// Returns the index of the first entry whose rate is at or above the given rate, so the table
	/// must ascend. With the defaults, 0 gives 0, 0.1 gives 1, and 0.5 falls through to the last
	/// index, 2.
	/// </summary>
	public int GetUiColorLevel(float rate)
	{
		var table = this.uiColorTable;
		for (int i = 0; i < table.Length; ++i)
		{
			var t = table[i];

			if (rate <= t.rate)
			{
				return i;
			}
		}
		return table.Length - 1;
	}

	public UIColor[] uiColorTable = new UIColor[]
	{
		new UIColor (){ rate = 0f, stateName = "red", speed = 2f},
		new UIColor (){ rate = 0.15f, stateName = "yellow", speed = 1.5f },
		new UIColor (){ rate = 0.3f, stateName = "Default", speed = 1f},
	};

	[System.Serializable]
	public class UIColor
	{
		public float rate;
		public string stateName;
		public float speed;
	}

	public Battle battle = new Battle();	// バトル

	[System.Serializable]
	public class Battle
	{
		public float turnDuration = 9f;
		public float burstDuration = 5f;
		public float failEscapeLockTime = 5.0f;
	}

	public Se se = new Se();			// se

	[System.Serializable]
	public class Se
	{
		// リザルトのゲージ上昇SE
		public string resultGageIncleasing = "se/system/Percussion_Notification_2";
		// リザルトの身体測定ランクアップSE
		public string resultRankUp = "se/system/MUSIC_EFFECT_Bell_Voice_Positive_06_stereo";
		// リザルトのゲージMAXSE
		public string resultGageMax = "se/system/MUSIC_EFFECT_Bell_Voice_Positive_03_stereo";
		// リザルトの攻略の報酬SE
		public string resultSubmission = "se/system/MUSIC_EFFECT_Bell_Voice_Positive_04_stereo";
		// リザルトの改善の報酬SE
		public string resultFixAdd = "se/system/PUZZLE_Success_Bright_Voice_Two_Note_Fast_Delay_stereo";
		// リザルトの改善のMAX報酬SE
		public string resultFixMax = "se/system/MUSIC_EFFECT_Bell_Voice_Positive_09_stereo";
		// 調査完了SE
		public string searchCompleted = "se/searchmap/decision1";
		// 決定SE
		public string decideAction = "se/system/decide";
		// カーソル移動SE
		public string uiMove = "se/system/decide";
		// カーソル移動
		public string uiMoveDecide = "se/system/Percussion_Notification_2";
	}
}
