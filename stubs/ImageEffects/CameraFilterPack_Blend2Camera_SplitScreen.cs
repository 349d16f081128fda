// Stand-in for Camera Filter Pack's split-screen blend of two cameras; the plug-in is not in the project.
// It keeps its settings; nothing is drawn.
using UnityEngine;

public class CameraFilterPack_Blend2Camera_SplitScreen : MonoBehaviour
{
	public float SplitX = 0.5f;
	public float Smooth = 0.1f;
	public float Rotation;
	public float SwitchCameraToCamera2;
}
