/*
 * Applies a given value as the start size of the serialized particle system.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ParticleSizeChange : MonoBehaviour
{
	// パーティクル
    [SerializeField]
    ParticleSystem	par;

	// サイズ変更
	void SetSize( float size )
	{
		par.startSize = size;
	}
}
