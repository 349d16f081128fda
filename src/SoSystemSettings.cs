/*
 * Asset-stored defaults: initial volumes, a five-entry message speed rate table, ticket counts and
 * the sound path for message characters.
 */
using UnityEngine;
using System;

public class SoSystemSettings : ScriptableObject {
	public string rstring;
	public VolumeDefault volumeDefault = new VolumeDefault();
	/// <summary>
	/// Five rates at indices 0–4, the same range that SystemSaveData.messageSpeed allows.
	/// </summary>
	public float[] messageSpeedRate = new[]{ 3.0f, 2.0f, 1.0f, 0.2f, 0.0f };
	public TicketCount ticket = new TicketCount();
	public Se se = new Se();

	[Serializable]
	public class VolumeDefault
	{
		public float bgm = 1.0f;
		public float se = 0.75f;
	}

	[Serializable]
	public class TicketCount
	{
		public int recoverRobot = 1;
		public int recoverEnergy = 1;
		public int movieMin = 1;
		public int movieMax = 3;
	}

	[Serializable]
	public class Se {
		public string messageSendCharactor = "se/system/UI_Click_Tap_Hybrid_Smooth_mono";
	}
}
