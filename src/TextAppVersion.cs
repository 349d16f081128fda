/*
 * Writes "Ver." plus the application version into the attached Text once, at start.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TextAppVersion : MonoBehaviour {

	private void Start() {

		Text text = this.GetComponent<Text> ();
		text.text = "Ver." + Application.version;
	}
}
