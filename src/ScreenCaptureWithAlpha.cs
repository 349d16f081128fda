/*
 * Camera component that destroys itself as soon as Start runs.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class ScreenCaptureWithAlpha : MonoBehaviour
{
	void Start ()
	{
		Destroy(this);
	}
}
