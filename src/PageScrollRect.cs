/*
 * A horizontal ScrollRect that snaps to whole pages after a drag and reports page count and page
 * changes. Page width is the content GridLayoutGroup's cell width plus spacing. pageMax divides
 * the content width by it, and pageIndex rounds the content's x offset by it. Awake watches the
 * content size through UniRx and fires onMaxChanged when the count changes. OnEndDrag picks a
 * page, tweens the content there with DOTween and fires onIndexChanged.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using UniRx;

public class PageScrollRect : ScrollRect 
{
	/// <summary>
	/// The page count last seen; Awake sets it before it starts watching the content size.
	/// </summary>
	int mPageMax	= -1;
	/// <summary>
	/// Cell width plus spacing; for example, 600 + 20 = 620 units per page.
	/// </summary>
	float pageWidth;
	/// <summary>
	/// Last page snapped to, kept as pageIndex's zero-or-negative value; starts at 0.
	/// </summary>
	int prevPageIndex;
	RectTransform mRectTransformContent;

	// delegate
	public delegate void onIndexChangedCallback( int index );
	public event onIndexChangedCallback onIndexChanged;
	public delegate void onMaxChangedCallback( int max );
	public event onMaxChangedCallback onMaxChanged;

	// 初期化
	protected override void Awake()
	{
		base.Awake();

		var grid = this.content.GetComponent<GridLayoutGroup>();
		this.pageWidth = grid.cellSize.x + grid.spacing.x;
		this.mRectTransformContent	= this.content.GetComponent<RectTransform>();

		this.mPageMax = this.pageMax;
		// The page count is compared as well, because many widths map to the same count and only a
		// count change should notify.
		this.mRectTransformContent.ObserveEveryValueChanged( a => a.sizeDelta ).Subscribe( _ => {
			var value = this.pageMax;
			if( this.mPageMax != value ) {
				if( onMaxChanged != null ) {
					onMaxChanged( value );
				}
				this.mPageMax = value;
			}				
		});
	}

	// Page数
	public int pageMax
	{
		get
		{
			var width = this.mRectTransformContent.sizeDelta.x;
			// Truncates, so a width of 1900 with a page width of 620 gives 3 pages.
			return (int)(width / this.pageWidth);
		}
	}

	public int pageIndex
	{
		get
		{
			// Content moves left as pages advance, so the index is zero or negative; x -1240 with
			// width 620 gives -2, and rounding picks the nearest page.
			return Mathf.RoundToInt( this.content.anchoredPosition.x / this.pageWidth );
		}
	}

	public override void OnBeginDrag( UnityEngine.EventSystems.PointerEventData eventData )
	{
		base.OnBeginDrag( eventData );
	}

	public override void OnEndDrag( UnityEngine.EventSystems.PointerEventData eventData )
	{
		base.OnEndDrag( eventData );
		this.StopMovement();

		// 位置補正
		int index = this.pageIndex;

		// スクロールが小さかった場合ページングを妨げる
		if ( index == prevPageIndex ) 
		{
			// When the drag ends near its starting page, a last-frame movement of 5 units or more
			// still turns one page in the drag's direction.
			if ( Mathf.Abs( eventData.delta.x ) >= 5.0f ) 
			{
				index += (int)Mathf.Sign( eventData.delta.x );				
			}
		} 

		// With 3 pages this is -2, so valid targets run from -2 to 0.
		var rightLimitIndex = (this.pageMax - 1) * -1;

		// For an out-of-range target no snap tween runs and prevPageIndex stays unchanged.
		if (rightLimitIndex <= index && index <= 0)
		{
			DOTween.To( 
						   () => this.mRectTransformContent.anchoredPosition,
						   ( anchoredPosition ) => this.mRectTransformContent.anchoredPosition = anchoredPosition,
						   new Vector2( index * this.pageWidth, this.content.anchoredPosition.y ),
						   0.3f )
				   .SetEase( Ease.InOutSine );
			 
		 	// インデックスが変わったか?
			if ( (this.prevPageIndex != index) && onIndexChanged != null ) 
			{
				// Listeners get the page as a positive number; an index of -2 is reported as 2.
				this.onIndexChanged( -index );
			}

			// Only an index in range is kept.
			prevPageIndex	= index;
		}
	}
}
