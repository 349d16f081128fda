/*
 * Plays the named background music once at Start, unless the name is empty.
 */
using UnityEngine;

public class PlayBgmObject : MonoBehaviour {
	public string bgmName;

	void Start () {
		if (!string.IsNullOrEmpty(bgmName))
		{
			main.bgmCtl.Play(bgmName, string.Empty);
		}
	}
}
