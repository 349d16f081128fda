/*
 * Scrolls the map view and keeps its column letters and row numbers aligned with it. Initialize
 * binds the scroll view and the two label strips and moves the strips on every scroll change.
 * Setup sizes the labels and content from the ViewMap's mapSize, and MoveTo tweens toward a cell
 * using its mapArea, so both need that ViewMap built first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using UnityExtension;

namespace SearchMapScenes
{
	public class ViewMapWindow
	{
		public LayoutElement layoutContent;
		public RectTransform rectContent;
		public ScrollRect scrollView;
		public RectTransform rectCurrentPosition;

		/// <summary>
		/// The cell the view is centred on, 1-based like ViewMap's local points; MoveTo tweens from
		/// here.
		/// </summary>
		public Vector2 nowPoint = new Vector2( 5, 5 );

		PrefabCache textColumnCache = new PrefabCache();
		PrefabCache textRowCache = new PrefabCache();
		ViewMap viewMap;

		public void Initialize( SceneBase mapScene, ViewMap viewMap )
		{
			this.viewMap = viewMap;
			layoutContent = mapScene.GetComponentInChildren<LayoutElement>( "Content" );
			rectContent = mapScene.GetComponentInChildren<RectTransform>( "Content" );

			var rectMapnoColumn = mapScene.GetComponentInChildren<RectTransform>( "mapnoColumn" );
			var rectMapnoRow = mapScene.GetComponentInChildren<RectTransform>( "mapnoRow" );
			textColumnCache.InitializeFromChildlens( rectMapnoColumn, 0 );
			textRowCache.InitializeFromChildlens( rectMapnoRow, 0 );

			scrollView = mapScene.GetComponentInChildren<ScrollRect>( "Scroll View" );

			scrollView.OnValueChangedAsObservable().Subscribe( scrollPosition => {
				var conSize = rectContent.sizeDelta;
				var viewSize = scrollView.viewport.rect.size;
				var offsetX = ( conSize.x - viewSize.x ) * scrollPosition.x;
				var offsetY = ( conSize.y - viewSize.y ) * scrollPosition.y;

				rectMapnoColumn.localPosition = new Vector2( -offsetX, 0 );

				// Example: a content height of 1000 in a 600-unit viewport gives a height of 400.
				// The row strip then sits at 0 when the scroll y is 1 and at 400 when it is 0. A
				// negative height is clamped to 0.
				var height = (conSize.y - viewSize.y);
				if( height < 0 ) {
					height = 0;
				}
				rectMapnoRow.localPosition = new Vector2( 0, height - offsetY );
			} );
		}

		public void Setup()
		{
			CreateLattice();
		}

		void CreateLattice()
		{
			var mapSize = viewMap.mapSize;
			textColumnCache.ReleaseAll();
			for( int c = 1; c <= mapSize.x; c++ )
			{
				var text = textColumnCache.Get();
				text.gameObject.SetActive( true );
				text.GetComponent<Text>().text = ( (char)( 'A' + c - 1 ) ).ToString();
			}

			textRowCache.ReleaseAll();
			for( int r = 1; r <= mapSize.y; r++ )
			{
				var text = textRowCache.Get();
				text.gameObject.SetActive( true );
				// Rows are numbered from mapSize.y down to 1, matching ViewMap.GetPositionMessage.
				text.GetComponent<Text>().text = ( mapSize.y - r + 1 ).ToString();
			}

			// Each cell takes 100 units, plus 50 per axis; for example, mapSize (10,8) gives 1050
			// by 850.
			this.layoutContent.minWidth = mapSize.x * 100f + 50f;
			this.layoutContent.minHeight = mapSize.y * 100f + 50f;
		}

		public Tweener MoveTo( int nodeNo, float time )
		{
			var node = viewMap.mapInfo.nodes[ nodeNo ];
			return MoveTo( node.x, node.y, time );
		}

		/// <summary>
		/// Every tween step stores nowPoint and rescrolls, so the view passes smoothly through the
		/// cells in between.
		/// </summary>
		public Tweener MoveTo( int x, int y, float time )
		{
			var area = viewMap.mapArea;
			var target = new Vector2( x - area.xMin + 1
				, y - area.yMin + 1
			);

			return DOTween.To( () => nowPoint
				, ( Vector2 point ) => {
				nowPoint = point;
				MoveTo( nowPoint );
			}
				, target
				, time
			);
		}

		void MoveTo( Vector2 point )
		{
			var conSize = rectContent.sizeDelta;
			var viewSize = scrollView.viewport.rect.size;
			var moveArea = conSize - viewSize;
			var position = Vector2.zero;

			// Centres the cell in the viewport, clamped to the scroll range; an axis with no range
			// stays at its start, left or top. Y is flipped because normalized 1 means the top.
			position.x = 0 < moveArea.x ? Mathf.Clamp( point.x * 100 - (viewSize.x * 0.5f), 0, moveArea.x ) / moveArea.x : 0;
			position.y = 1f - ( 0 < moveArea.y ? Mathf.Clamp( point.y * 100 - (viewSize.y * 0.5f), 0, moveArea.y ) / moveArea.y : 0 );

			scrollView.normalizedPosition = position;
		}
	}
}
