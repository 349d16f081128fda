/*
 * Swaps the Toggle's image between onSprite and offSprite whenever its value changes, through
 * UniRx's OnValueChangedAsObservable.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

[RequireComponent( typeof( Toggle ) )]
public class ToggleSwapImage : MonoBehaviour 
{
	// Toggle
	Toggle	mToggle;
	
	public Sprite	offSprite;
	public Sprite	onSprite;
	
	// 初期化
	void Start()
	{
		// コンポーネント取得
		this.mToggle = GetComponent< Toggle >();
		
		// 切り替え時に画像を差し替え
		this.mToggle.OnValueChangedAsObservable().Subscribe( value => {
			// The observable also emits the current value on subscribe, so the sprite matches from
			// the start.
			this.mToggle.image.sprite = value ? this.onSprite : this.offSprite;
		});
	}
}
