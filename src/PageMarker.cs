/*
 * Shows one toggle marker per page of a PageScrollRect and turns on the current page's marker.
 * Start hides the first child as a template, subscribes to the scroll rect's events and builds the
 * markers once by hand. PageMaxChanged clones the template until there are enough markers,
 * activates the first pageMax and hides the rest, then reselects the current page.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

// RequireComponent
[RequireComponent( typeof(UnityEngine.UI.ToggleGroup) )]
public class PageMarker : MonoBehaviour 
{
	// PageScrollRect
	public PageScrollRect	pageScrollRect;

	// オリジナルのインスタンス
	GameObject mOriginalInstance;

	// ToggleGroup
	UnityEngine.UI.ToggleGroup	mToggleGroup;

	// Toggleリスト
	List< UnityEngine.UI.Toggle >	mToggleList		= new List< UnityEngine.UI.Toggle >();
	List< GameObject >				mInstanceList	= new List< GameObject >();

	// 初期化
	void Start()
	{
		// 最初の子をオリジナルとして使う
		this.mOriginalInstance = this.transform.GetChild(0).gameObject;
		this.mOriginalInstance.SetActive( false );

		// 各コンポーネント取得
		this.mToggleGroup = GetComponent< UnityEngine.UI.ToggleGroup >();
		
		// Toggle全部off
		this.mToggleGroup.SetAllTogglesOff();
		
		// delegate追加
		this.pageScrollRect.onMaxChanged	+= this.PageMaxChanged;
		
		// 初期化
		// Called by hand once, because the max-changed event only fires on later size changes.
		this.PageMaxChanged( this.pageScrollRect.pageMax );
		this.pageScrollRect.onIndexChanged	+= this.PageIndexChanged;
	}
	
	// 最大ページ数が更新された
	void PageMaxChanged( int pageMax )
	{
		// 最大ページ数変わったので生成してやる
		for( int i = this.mInstanceList.Count; i < pageMax; i ++ )
		{
			// Clones are only added, never destroyed, so a smaller page count hides extra markers.
			GameObject instance = Instantiate( this.mOriginalInstance );
			instance.transform.SetParent( this.transform, false );	

			// Passing true also finds a Toggle on an inactive object, needed because clones of the
			// hidden template start inactive.
			this.mToggleList.Add( instance.GetComponentInChildren< UnityEngine.UI.Toggle >( true ) );
			this.mInstanceList.Add( instance );
		}

		// 表示切り替え
		for( var i = 0; i < pageMax; ++i )
		{
			this.mInstanceList[ i ].SetActive( true );
		}
		for( var i = pageMax; i < this.mInstanceList.Count; ++i )
		{
			this.mInstanceList[ i ].SetActive( false );
		}
		
		this.PageIndexChanged( this.pageScrollRect.pageIndex );
	}

	// Indexが更新された
	void PageIndexChanged( int page )
	{		
		// PageScrollRect.pageIndex is zero or negative, while onIndexChanged already passes a
		// positive value, so negatives are flipped to match.
		if( page < 0 )
		{
			page = -page;
		}

		// Out-of-range pages leave the toggles unchanged.
		if( (page >= 0) && (page < this.mToggleList.Count) )
		{
			this.mToggleList[ page ].isOn = true;
		}
	}
}
