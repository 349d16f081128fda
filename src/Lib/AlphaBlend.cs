using UnityEngine;

namespace Lib
{
    /// <summary>
    /// Image effect on a camera: blends texture over the camera's image by intensity (0 shows the
    /// camera alone, 1 the texture alone). CrossFadeCtl drives it.
    /// </summary>
    [ExecuteInEditMode]
    [RequireComponent(typeof(Camera))]
    public class AlphaBlend : MonoBehaviour
    {
        [Range(0f, 1f)] public float intensity;
        public Texture texture;
        /// <summary> Blend shader with _BlendTex and _Intensity </summary>
        public Shader shader;
        Material mMaterial;

        void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            if (mMaterial == null)
            {
                mMaterial = new Material(shader);
            }
            mMaterial.SetTexture("_BlendTex", texture);
            mMaterial.SetFloat("_Intensity", intensity);
            Graphics.Blit(source, destination, mMaterial);
        }
    }
}
