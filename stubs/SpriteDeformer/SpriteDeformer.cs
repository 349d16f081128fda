// Stand-in for Sprite Deformer's component (Medvedya.SpriteDeformerTools.SpriteDeformer); the plug-in is not in the project.
// It draws its sprite through the MeshRenderer on its object.
using UnityEngine;

namespace Medvedya.SpriteDeformerTools
{
	public class SpriteDeformer : MonoBehaviour
	{
		MeshRenderer mMeshRender;
		public MeshRenderer meshRender
		{
			get
			{
				if (mMeshRender == null) mMeshRender = GetComponent<MeshRenderer>();
				if (mMeshRender == null) mMeshRender = gameObject.AddComponent<MeshRenderer>();
				return mMeshRender;
			}
		}
	}
}
