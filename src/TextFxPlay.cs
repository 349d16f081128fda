/*
 * Wraps a serialized TextFxUGUI with two private methods, one setting its text and one starting
 * its animation with PlayAnimation(0f, 0).
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TextFx;

public class TextFxPlay : MonoBehaviour
{
	// テキスト
    [SerializeField]
	TextFxUGUI	textfx;

	// テキスト設定
	void SetText( string text )
	{
		this.textfx.SetText( text );
	}

	// アニメ開始
	void PlayAnimation()
	{
		this.textfx.AnimationManager.PlayAnimation( 0f, 0 );
	}
}
