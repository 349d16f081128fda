/*
 * Map asset pairing its SearchMapInfo with named script texts.
 */
using UnityEngine;

public class SoSearchMapData : ScriptableObject
{
	public SearchMapInfo mapInfo;

	public Script[] scripts;


	[System.Serializable]
	public class Script
	{
		public string name;
		public string text;
	}
}
