/*
 * Camera image effect that, when renderTexture is set, writes the base blur of the frame into it,
 * while the camera's own output always receives the unblurred source.
 */
using UnityEngine;

namespace Lib
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Camera))]
    [AddComponentMenu("Image Effects/Blur/Blur (Optimized&Bypass)")]
    public class BlurOptimizedBypass : BlurOptimized
    {
        public RenderTexture renderTexture;

        // Called by camera to apply image effect
        public override void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            if(renderTexture != null)
            {
                base.OnRenderImage(source, renderTexture);
            }
            Graphics.Blit(source, destination);
        }
    }
}
