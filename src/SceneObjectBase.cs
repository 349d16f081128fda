/*
 * Gives scene components a cached lookup of the SceneBase above them.
 */
using UnityEngine;

public class SceneObjectBase : MonoBehaviour 
{
	SceneBase mScene;
	public SceneBase scene
	{
		get {
			if( null == mScene ) {
				mScene = GetComponentInParent<SceneBase>();
			}
			return mScene;
		}
	}
}
