// Stand-in for Standard Assets' image effect BlurOptimized (a camera blur); Standard Assets are not in the project.
// Nothing is drawn: the image goes through unblurred.
using UnityEngine;

public class BlurOptimized : MonoBehaviour
{
	public virtual void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		Graphics.Blit(source, destination);
	}
}
