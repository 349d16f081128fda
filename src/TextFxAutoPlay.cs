/*
 * Enables this object's TextFxUGUI on start and starts its animation with PlayAnimation(0f, 0).
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TextFx;

public class TextFxAutoPlay : MonoBehaviour
{
	void Start()
	{
		GetComponent<TextFxUGUI>().enabled = true;
		GetComponent<TextFxUGUI>().AnimationManager.PlayAnimation(0f, 0);
	}
}
