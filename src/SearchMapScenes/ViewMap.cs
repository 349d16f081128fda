/*
 * Draws the search map as a grid of 100-unit cells. Every node of the SearchMapInfo passed to
 * Setup becomes a MapPoint, whose type, right and down route types and event list come from the
 * open level, per-node movability, one-way links and state read through m.lua. Pooled point
 * toggles and route images are then placed from those points, and the lattice lines are sized to
 * the computed mapSize. Initialize must come first, because it binds the pools and the map root.
 * Node coordinates map to 1-based local cells through mapArea, which SetPosition,
 * GetPositionMessage and ViewMapWindow all rely on.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityExtension;

namespace SearchMapScenes
{
	public class ViewMap : IDisposable
	{
		/// <summary> 主人公の現在位置 </summary>
		public Point nowPoint;

		/// <summary>
		/// The hero's cell in the 1-based local grid produced by GetLocalPoint.
		/// GetPositionMessage() labels this cell, so it only follows the map once SetPosition has
		/// run.
		/// </summary>
		public Point nowLocalPoint = new Point { x = 5
			, y = 5
		};

		/// <summary>
		/// Grid size in cells, replaced on each UpdateMapInner. CreateLattice here and in
		/// ViewMapWindow reads it, so both must run after the map has been built.
		/// </summary>
		public Vector2 mapSize = new Vector2( 10, 8 );

		PrefabCache imglineColumnCache = new PrefabCache();
		PrefabCache imglineRowCache = new PrefabCache();
		PrefabCache pointCache = new PrefabCache();
		PrefabCache routeCache = new PrefabCache();

		RectTransform rectCurrentPosition;
		RectTransform rectMapRoot;

		public SpriteDictionary spriteUiMenu;

		/// <summary>
		/// 地図に常にお喋りを表示するかどうか
		/// </summary>
		public bool isShowTalkerAllways = false;

		/// <summary>
		/// 地図に常に動物を表示するかどうか
		/// </summary>
		public bool isShowAnimalsAllways = false;

		/// <summary>
		/// 地図に常に敵を表示するかどうか
		/// </summary>
		public bool isShowEnemyAllways = false;

		/// <summary>
		/// 地図に常に宝箱を表示するかどうか
		/// </summary>
		public bool isShowTreasureAllways = false;

		/// <summary>
		/// 地図に常にキャンプを表示するかどうか
		/// </summary>
		public bool isShowCampAllways = false;

		/// <summary>
		/// イベントマークを表示しないかどうか
		/// </summary>
		public bool disableEventMark = false;

		/// <summary>
		/// ポイントの詳細を表示しないかどうか
		/// </summary>
		public bool disablePointDetail = false;

		/// <summary>
		/// Receives the point list after every rebuild and is advanced each frame by the
		/// subscription made in InitializeToggleEventMark.
		/// </summary>
		SearchMapMapEventMark eventMark = new SearchMapMapEventMark();

		/// <summary>
		/// The per-frame subscription. AddTo also binds it to the map root's GameObject, so it ends
		/// either when that object is destroyed or when Dispose is called.
		/// </summary>
		IDisposable updateHandler;

		public void Dispose()
		{
			if( updateHandler != null ) {
				updateHandler.Dispose();
			}
		}

		/// <summary>
		/// PointType values not listed here keep whatever sprite the pooled toggle already carries.
		/// </summary>
		Dictionary<PointType, string> pointTypeToSpriteNameDict = new Dictionary<PointType, string>
		{
			{ PointType.Unknown, "uimap_icon000" },
			{ PointType.Rest, "uimap_icon001" },
			{ PointType.Portal, "uimap_icon002" },
			{ PointType.Start, "uimap_icon003" },
			{ PointType.Trap, "uimap_icon004" },
			{ PointType.Warp, "uimap_icon005" },
		};

		Dictionary<RouteType, string> routeTypeToSpriteNameDict = new Dictionary<RouteType, string>()
		{
			{ RouteType.Normal, "uimap_route000" },
			{ RouteType.Unknown, "uimap_route001" },
			{ RouteType.Closed, "uimap_route002" },
			{ RouteType.Oneway, "uimap_route003" },
			{ RouteType.Mirage, "uimap_route004" },
			{ RouteType.Bump, "uimap_route005" },
		};

		/// <summary>
		/// Offset from a point's position to its route image, half a cell toward the neighbour,
		/// indexed by the integer value of SearchMap.Direction. routeRotate uses the same index, so
		/// both tables must follow that enum's order.
		/// </summary>
		readonly Vector3[] routeOffset = new Vector3[] { new Vector3( 0, 50, 0 )
			, new Vector3( -50, 0, 0 )
			, new Vector3( 50, 0, 0 )
			, new Vector3( 0, -50, 0 )
		};

		readonly Quaternion[] routeRotate = new Quaternion[] { Quaternion.Euler( 0, 0, 90 )
			, Quaternion.Euler( 0, 0, 180 )
			, Quaternion.Euler( 0, 0, 0 )
			, Quaternion.Euler( 0, 0, 270 )
		};

		/// <summary>
		/// Points of the current rebuild. UpdateMap refills it with one entry per node, while the
		/// demo path fills it by hand.
		/// </summary>
		List<MapPoint> pointList = new List<MapPoint>();

		/// <summary>
		/// 開放レベル
		/// </summary>
		public OpenLevel openLevel;

		/// <summary>
		/// Called with the clicked point and its toggle when a point toggle is clicked, unless
		/// disablePointDetail was set when the points were built.
		/// </summary>
		public Action<MapPoint, PrefabRootObject> pointOnClickAction;

		/// <summary>
		/// Binds the pools to template children found by name under the scene, then sets the open
		/// level from the clear count. A startup scene shows the three-point demo at once instead
		/// of waiting for Setup.
		/// </summary>
		public void Initialize( SceneBase mapScene, SpriteDictionary spriteUiMenu )
		{
			this.spriteUiMenu = spriteUiMenu;

			var startup = mapScene.isStartupScene;

			imglineColumnCache.InitializeFromChildlens( mapScene.childDict["lineColumn"], 0 );
			imglineRowCache.InitializeFromChildlens( mapScene.childDict["lineRow"], 0 );
			pointCache.InitializeFromElement( mapScene.GetComponentInChildren<PrefabRootObject>( "toggle_mapicon" ), 0 );
			routeCache.InitializeFromElement( mapScene.GetComponentInChildren<PrefabRootObject>( "img_route" ), 0 );
			rectMapRoot = mapScene.GetComponentInChildren<RectTransform>( "content_offset" );

			rectCurrentPosition = mapScene.GetComponentInChildren<RectTransform>( "panel_select" );

			ResetOpenLevel();

			if( startup ) {
				UpdateFirst_Demo();
			}
		}

		/// <summary>
		/// Sets NormalPoint once any map has been cleared at least once, otherwise Normal. Any
		/// level assigned from outside is overwritten.
		/// </summary>
		public void ResetOpenLevel()
		{
			openLevel = OpenLevel.Normal;
			if( 0 < SearchMap.GetMapClearCount() ) {
				openLevel = OpenLevel.NormalPoint;
			}
		}

		/// <summary>
		/// Builds a fixed three-point map without any SearchMapInfo: a rest point at (0,0) with a
		/// mirage route to the right and a one-way route downward, plus points at (1,0) and (0,1)
		/// that set only their coordinates. mapInfo stays unset, so SetPosition(int nodeNo) needs
		/// Setup first.
		/// </summary>
		void UpdateFirst_Demo()
		{
			m.lua.luaState[ "globalMapFlag.areaId" ] = "1-1-1";

			pointList.Clear();
			pointList.Add( new MapPoint {
				x = 0,
				y = 0,
				type = PointType.Rest,
				right = RouteType.Mirage,
				down = RouteType.Oneway,
				downRevert = false,
				events = new EventInfo[] {
					new EventInfo {
						type = EventType.PlayerPosition,
					},
				},
			} );

			pointList.Add( new MapPoint {
				x = 1,
				y = 0,
			} );

			pointList.Add( new MapPoint {
				x = 0,
				y = 1,
			} );

			UpdateMapInner();

			CreateLattice();
		}

		/// <summary>
		/// Fits mapArea around all points with a two-cell margin on every side and at least six
		/// cells per axis, then rebuilds the pooled images. Both pools are released first so that
		/// objects from the previous rebuild can be reused.
		/// </summary>
		void UpdateMapInner()
		{
			var xRange = new Range();
			var yRange = new Range();

			foreach( var p in pointList ) {
				xRange.Entry( p.x );
				yRange.Entry( p.y );
			}
			xRange.max++;
			yRange.max++;

			var areaOffset = new Vector2( 2, 2 );

			var areaOrigin = new Vector2( xRange.min, yRange.min );
			// Worked example: if both ranges give size 2, mapSize is (2,2) + (4,4) = (6,6). The
			// clamp below keeps even a single point at 6x6 or larger.
			mapSize = new Vector2 ( xRange.size, yRange.size ) + areaOffset * 2;

			var mapSizeMin = new Vector2( 6, 6 );
			mapSize.x = Mathf.Max( mapSize.x, mapSizeMin.x );
			mapSize.y = Mathf.Max( mapSize.y, mapSizeMin.y );

			// mapArea starts two cells before the smallest coordinate. A point at the minimum x
			// therefore lands at ConvertPosition x = 200 and local cell x = 3.
			mapArea = new Rect( areaOrigin - areaOffset, mapSize);

			pointCache.ReleaseAll();
			routeCache.ReleaseAll();

			// Routes get their own pass before the points. Each point draws only its right and
			// down links, so a link between two neighbours is drawn once, by the left or upper
			// node.
			foreach( var mapPoint in pointList ) {
				SetupPointRoute( mapPoint );
			}

			foreach( var mapPoint in pointList ) {
				SetupPoint( mapPoint );
			}

			// Runs after every SetupPoint, so each MapPoint passed on already holds its
			// imageEventMark.
			SetupToggleEventMark();
		}

		/// <summary>
		/// Places one pooled toggle per point. For PointType.None the icon, fill, activation and
		/// click handler are skipped, yet the toggle is still positioned and its event image is
		/// hidden and recorded.
		/// </summary>
		void SetupPoint( MapPoint mapPoint )
		{
			var toggle = pointCache.Get();
			var localPosition = ConvertPosition( mapPoint.x, mapPoint.y );
			toggle.transform.localPosition = localPosition;

			if( mapPoint.type != PointType.None ) {
				string spriteName;
				var imagePoint = toggle.GetComponent<Image>();
				if( pointTypeToSpriteNameDict.TryGetValue( mapPoint.type, out spriteName ) ) {
					imagePoint.sprite = spriteUiMenu[ spriteName ];
				}

				var imageDim = toggle.GetComponentInChildren<Image>( "rate_mapicon" );
				// The child image repeats the icon, filled to the searched rate from Lua; for
				// example, 0.5 fills half of it.
				imageDim.fillAmount = mapPoint.searchedRate;
				imageDim.sprite = imagePoint.sprite;

				toggle.gameObject.SetActive( true );

				if( disablePointDetail ) {
					// Removing the listeners keeps a reused toggle from firing a handler attached
					// during an earlier rebuild.
					toggle.GetComponent<Toggle>().onValueChanged.RemoveAllListeners( );
				} else {
					toggle.GetComponent<Toggle>()
						.setToggleOnClick( WindowSetting.SePattern.Conf, ( isOn ) => {
							if( pointOnClickAction != null ) {
								pointOnClickAction( mapPoint, toggle );
							}
						} );
				}
			}

			var imageEvent = toggle.GetComponentInChildren<Image>( "img_mapevent" );
			// Hidden on every rebuild, reused toggles included, and stored on the MapPoint for the
			// event-mark setup that follows.
			imageEvent.gameObject.SetActive( false );

			mapPoint.imageEventMark = imageEvent;
		}

		void SetupPointRoute( MapPoint mapPoint )
		{
			var localPosition = ConvertPosition( mapPoint.x, mapPoint.y );
			SetupPointRoute( localPosition, mapPoint.right, SearchMap.Direction.Right, mapPoint.rightRevert );
			SetupPointRoute( localPosition, mapPoint.down, SearchMap.Direction.Down, mapPoint.downRevert );
		}

		/// <summary>
		/// Nothing is drawn for RouteType.None. When isReverse is set, the image keeps the offset
		/// of the original direction but takes the rotation of the opposite one.
		/// </summary>
		void SetupPointRoute( Vector3 localPosition, RouteType routeType, SearchMap.Direction direction, bool isReverse )
		{
			if( routeType == RouteType.None ) {
				return;
			}

			var route = routeCache.Get();
			route.gameObject.SetActive( true );
			route.transform.localPosition = localPosition + routeOffset[(int)direction];

			string spriteName;
			if( routeTypeToSpriteNameDict.TryGetValue( routeType, out spriteName ) ) {
				route.GetComponent<Image>().sprite = spriteUiMenu[ spriteName ];
			}

			if( isReverse ) {
				direction = SearchMap.oppositeDirection[(int)direction];
			}
			route.transform.localRotation = routeRotate[(int)direction];
		}

		void InitializeToggleEventMark()
		{
			// Advances the marks by the frame time only while the map root is active in the
			// hierarchy, so a hidden map does not advance them.
			updateHandler = Observable.EveryUpdate().Subscribe( (_) => {
				if( rectMapRoot.gameObject.activeInHierarchy ) {
					eventMark.Update( Time.deltaTime );
				}
			} ).AddTo( rectMapRoot.gameObject );
		}

		void SetupToggleEventMark()
		{
			eventMark.Setup( pointList, spriteUiMenu );
		}

		/// <summary>
		/// Creates one line per map column and one per map row. For example, mapSize (10,8) gives
		/// ten column lines of minHeight 800 and eight row lines of minHeight 1000; each line's
		/// length is the map's extent across it.
		/// </summary>
		void CreateLattice()
		{
			imglineColumnCache.ReleaseAll();

			for( int c = 1; c <= mapSize.x; c++ )
			{
				var column = imglineColumnCache.Get();
				column.gameObject.SetActive( true );
				column.GetComponent<LayoutElement>().minHeight = mapSize.y * 100f;
			}

			imglineRowCache.ReleaseAll();

			for( int r = 1; r <= mapSize.y; r++ )
			{
				var row = imglineRowCache.Get();
				row.gameObject.SetActive( true );
				row.GetComponent<LayoutElement>().minHeight = mapSize.x * 100f;
			}
		}

		/// <summary>
		/// 現在位置を設定する
		/// </summary>
		void SetPositionInner( Point p )
		{
			nowLocalPoint.x = p.x;
			nowLocalPoint.y = p.y;

			rectCurrentPosition.localPosition = new Vector3( ( nowLocalPoint.x - 1 ) * 100, ( nowLocalPoint.y - 1 ) * -100, 0 );
		}

		/// <summary>
		/// Convert the position.
		/// </summary>
		/// <returns>The position.</returns>
		/// <param name="x">The x coordinate.</param>
		/// <param name="y">The y coordinate.</param>
		Vector3 ConvertPosition( int x, int y )
		{
			// Node coordinates become the map root's local space at 100 units per cell, with y
			// growing downward. This equals (local - 1) * 100 for the cell GetLocalPoint gives,
			// which keeps the marker aligned with the points.
			return new Vector3( ( x - mapArea.xMin ) * 100.0f
				, ( y - mapArea.yMin ) * -100.0f
				, 0.0f
			);
		}

		/// <summary>
		/// マップ上の主人公の位置を設定する
		/// </summary>
		public void SetPosition( int x, int y )
		{
			// Keeps the raw node coordinates in nowPoint and moves the marker to the matching
			// local cell. It needs a mapArea from a previous rebuild.
			nowPoint.x = x;
			nowPoint.y = y;
			SetPositionInner( GetLocalPoint( x, y ) );
		}

		Point GetLocalPoint( int x, int y )
		{
			// Example: mapArea.xMin = -2 (smallest x is 0) turns node x 0 into local x 3.
			return new Point {
				x = x - (int)mapArea.xMin + 1,
				y = y - (int)mapArea.yMin + 1,
			};
		}

		/// <summary>
		/// マップ上の主人公の位置を設定する
		/// </summary>
		public void SetPosition( int nodeNo )
		{
			// Indexes mapInfo.nodes, so Setup must have run first.
			var node = mapInfo.nodes[ nodeNo ];
			SetPosition( node.x, node.y );
		}

		/// <summary>
		/// Grid rectangle in node coordinates, set by UpdateMapInner. ViewMapWindow.MoveTo reads it
		/// too.
		/// </summary>
		public Rect mapArea { get; protected set; }

		/// <summary>
		/// マップ情報
		/// </summary>
		public SearchMapInfo mapInfo { get; protected set; }

		/// <summary>
		/// 通常開放以上
		/// </summary>
		bool isOpenNormalPoint {
			get {
				// Each level check compares with <=, so it also holds for any OpenLevel with a
				// higher value.
				return OpenLevel.NormalPoint <= openLevel;
			}
		}

		/// <summary>
		/// 全開放以上
		/// </summary>
		bool isOpenAllPointPosition {
			get {
				return OpenLevel.AllPoint <= openLevel;
			}
		}

		/// <summary>
		/// 全開放
		/// </summary>
		bool isOpenAll {
			get {
				return OpenLevel.All <= openLevel;
			}
		}

		/// <summary>
		/// The order matters: onewayDict must be built before UpdateMap reads it through
		/// GetRouteType, and the lattice needs the mapSize that UpdateMap computes.
		/// </summary>
		public void Setup( SearchMapInfo mapInfo )
		{
			this.mapInfo = mapInfo;

			CreateOnewayLink();

			UpdateMap();

			CreateLattice();

			InitializeToggleEventMark();
		}

		/// <summary>
		/// For each node at either end of a link that has no partner link back, maps a direction
		/// index to the other node, with -1 where there is none.
		/// </summary>
		Dictionary<int, int[] > onewayDict = new Dictionary<int, int[]>();

		/// <summary>
		/// Example: node 3 links to node 7 in direction d, while node 7's link in
		/// oppositeDirection[d] is -1. Then onewayDict[3][d] = 7 and onewayDict[7][opposite] = 3,
		/// so the receiving node can still draw the route.
		/// </summary>
		void CreateOnewayLink()
		{
			onewayDict.Clear();
			for( var i = 0; i < mapInfo.nodes.Count; i++ ) {
				var node = mapInfo.nodes[ i ];
				for( var d = 0; d < (int)SearchMap.Direction.Max; d++ ) {
					var di = (int)SearchMap.oppositeDirection[ d ];
					var trgId = node.l[ d ].n;
					if( 0 <= trgId ) {
						var trgNode = mapInfo.nodes[ trgId ];
						// 逆方向の繋がり先が -1 なら
						if( trgNode.l[di].n < 0 ) {
							// 現在位置の指定の方向IDを対象位置のIDで置き換える
							SetOneWay( i, (SearchMap.Direction)d, trgId  );

							// 対象位置の指定の方向IDを現在位置のIDで置き換える
							SetOneWay( trgId, (SearchMap.Direction)di, i  );
						}
					}
				}
			}
		}

		void SetOneWay( int nodeNo, SearchMap.Direction direction, int trgNodeNo )
		{
			int[] table;
			if( !onewayDict.TryGetValue( nodeNo, out table ) )
			{
				// A new table starts with -1 in every direction, meaning no one-way link.
				table = Enumerable.Repeat( -1, (int)SearchMap.Direction.Max ).ToArray( );
				onewayDict[ nodeNo ] = table;
			}

			table[(int)direction] = trgNodeNo;
		}

		/// <summary>
		/// 目的地
		/// </summary>
		int mTargetNodeNo;

		/// <summary>
		/// Marks table from Lua, re-read on every UpdateMap. GetPointEvents walks it once for each
		/// node.
		/// </summary>
		SLua.LuaTable mLuaTableMapMarks;

		/// <summary>
		/// Movability per node and direction, filled at the start of UpdateMap so that route checks
		/// do not query mapInfo again.
		/// </summary>
		bool[,] movableCache;

		/// <summary>
		/// The caches, the target and the marks are read before the point loop because
		/// CreateMapPoint consults them for every node. The target arrives from Lua as a double and
		/// is truncated to int.
		/// </summary>
		public void UpdateMap()
		{
			CacheMovableState();
			CacheMovedNode();

			/// 目的地
			mTargetNodeNo = (int)(double)m.lua.luaState[ "globalMapFlag.targetNode" ];

			///　キャラクターが作成したマーク情報
			mLuaTableMapMarks = (SLua.LuaTable)m.lua.luaState.getFunction( "charCtl.getMapMarks" ).call();

			pointList.Clear();
			for( var i = 0; i < mapInfo.nodes.Count; i++ ) {
				// CreateMapPoint always returns a point, so every node gets one, including nodes
				// of type None.
				var mapPoint = CreateMapPoint( i );
				if( mapPoint != null ) {
					pointList.Add( mapPoint );
				}
			}

			UpdateMapInner();
		}

		MapPoint CreateMapPoint( int nodeNo )
		{
			var events = GetPointEvents( nodeNo );
			var type = GetPointType( nodeNo );
			// A node hidden by the open level still becomes Unknown when it carries events, which
			// gives its marks a point to attach to.
			if( type == PointType.None && 0 < events.Length ) {
				type = PointType.Unknown;
			}

			var node = mapInfo.nodes[ nodeNo ];
			RouteType right, down;
			bool rightRevert, downRevert;
			right = GetRouteType( nodeNo, SearchMap.Direction.Right, out rightRevert );
			down = GetRouteType( nodeNo, SearchMap.Direction.Down, out downRevert );

			return new MapPoint {
				nodeNo = nodeNo,
				type = type,
				x = node.x,
				y = node.y,
				right = right,
				rightRevert = rightRevert,
				down = down,
				downRevert = downRevert,
				events = events,
				isExistSubmission = events.Any( (EventInfo a) => a.type == EventType.Submission ),
				searchedRate = (float)(double)m.lua.luaState.getFunction( "smObjGetSearchedNodeRate" ).call( nodeNo ),
			};
		}

		/// <summary>
		/// For open nodes, later checks override earlier ones, giving the priority Trap over Start
		/// over Portal over Rest. Unopened nodes show as Unknown when all point positions are open,
		/// or at NormalPoint level when node.sc is false; otherwise they are None.
		/// </summary>
		PointType GetPointType( int nodeNo )
		{
			var node = mapInfo.nodes[ nodeNo ];
			var type = PointType.None;

			if( IsOpenNode( nodeNo ) ) {
				type = PointType.Rest;

				var isPortal = mapInfo.IsPortal( node );
				if( isPortal ) {
					type = PointType.Portal;
				}

				if( mapInfo.ss == nodeNo ) {
					type = PointType.Start;
				}

				var nodeTags = GetNodeTags( nodeNo );
				if( nodeTags != null && nodeTags[ "trap" ] != null )
				{
					type = PointType.Trap;
				}
			} else if( isOpenAllPointPosition ) {
				type = PointType.Unknown;
			} else if( isOpenNormalPoint && !node.sc ) {
				type = PointType.Unknown;
			}

			return type;
		}

		SLua.LuaTable GetNodeTags( int nodeNo )
		{
			return (SLua.LuaTable)m.lua.luaState.getFunction( "SMNODE_GETTAGS" ).call( nodeNo );
		}

		/// <summary>
		/// Classifies the link leaving nodeNo in the given direction. isRevert is set only when
		/// this node has no link that way but receives a one-way link; the route is then drawn from
		/// here, and it counts as closed if the sender cannot move back. A visible route is Normal,
		/// Oneway, Mirage (one-way and closed), Closed, or Bump (Normal with a '-' in mc). A hidden
		/// route becomes Unknown when all positions are open or when a visited end can move across;
		/// otherwise it is None.
		/// </summary>
		RouteType GetRouteType( int nodeNo, SearchMap.Direction direction, out bool isRevert )
		{
			var route = RouteType.None;

			var node = mapInfo.nodes[ nodeNo ];
			var nextId = node.l[ (int)direction ].n;
			var isOneway = false;
			var isClosed = false;

			var nodeStatus = this.IsMovedNode( nodeNo );
			var oppositeDirection = SearchMap.oppositeDirection[ (int)direction ];
			isRevert = false;

			// 繋がっているが、通れない場合
			if( 0 <= nextId && !IsMovable( nodeNo, direction ) ) {
				isClosed = true;
			}

			///< 一方通行
			int[] oneway;
			if( onewayDict.TryGetValue( nodeNo, out oneway ) ) {
				var oneway_nextNo = oneway[ (int)direction ];
				if( 0 <= oneway_nextNo ) {
					isOneway = true;
					if( nextId < 0 ) {
						isRevert = true;

						// 通れない
						if( !IsMovable( oneway_nextNo, oppositeDirection ) ) {
							isClosed = true;
						}

						nextId = oneway_nextNo;
					}
				}
			}

			if( nextId < 0 ) {
				return route;
			}

			var nextNodeStatus = this.IsMovedNode( nextId );
			// Lua decides whether the pair nodeNo and nextId counts as moved. Either that result
			// or full opening reveals the route's real type.
			var nextMoved = (bool)m.lua.luaState.getFunction( "smIsMovedTo" ).call( nodeNo, nextId );

			if( nextMoved || isOpenAll )
			{
				route = RouteType.Normal;

				if( isOneway ) {
					route = RouteType.Oneway;
					if( isClosed ) {
						route = RouteType.Mirage;
					}
				} else if( isClosed ) {
					route = RouteType.Closed;
				}

				if( route == RouteType.Normal ) {
					if( 0 <= node.l[ (int)direction ].mc.IndexOf( "-" ) ) {
						route = RouteType.Bump;
					}
				}
			} else if( isOpenAllPointPosition ) {
				route = RouteType.Unknown;
			} else if( nodeStatus && IsMovable( nodeNo, direction ) ) {
				route = RouteType.Unknown;
			} else if( nextNodeStatus && IsMovable( nextId, oppositeDirection ) ) {
				route = RouteType.Unknown;
			}
	
			return route;
		}

		/// <summary>
		/// Rebuilt on each UpdateMap, so its size always matches the current mapInfo's node count.
		/// </summary>
		void CacheMovableState()
		{
			movableCache = new bool [ mapInfo.nodes.Count, (int)SearchMap.Direction.Max ];
			for( var nodeNo = 0; nodeNo < mapInfo.nodes.Count; nodeNo++ ) {
				for( var dir = 0; dir < (int)SearchMap.Direction.Max; dir++ ) {
					movableCache[ nodeNo, dir ] = mapInfo.IsMovable( nodeNo, (SearchMap.Direction)dir );
				}
			}
		}

		bool IsMovable( int nodeNo, SearchMap.Direction direction )
		{
			return movableCache[ nodeNo, (int)direction ];
		}

		bool[] movedNodeCache;

		/// <summary>
		/// Makes one Lua call per node on each refresh. IsMovedNode and IsOpenNode then read only
		/// this array.
		/// </summary>
		void CacheMovedNode()
		{
			movedNodeCache = new bool[ mapInfo.nodes.Count ];
			for( var nodeNo = 0; nodeNo < mapInfo.nodes.Count; nodeNo++ ) {
				movedNodeCache[ nodeNo ] = (bool)m.lua.luaState.getFunction( "smIsMovedNodeGlobal" ).call( nodeNo );
			}
		}

		bool IsMovedNode( int nodeNo )
		{
			return movedNodeCache[ nodeNo ];
		}

		bool IsOpenNode( int nodeNo )
		{
			// At level All every node is open; otherwise only nodes that Lua reports as moved are.
			return this.isOpenAll || this.IsMovedNode( nodeNo );
		}

		/// <summary>
		/// Collects the Lua marks at the node's coordinates, plus a target marker and a camp
		/// marker. On an unopened node, or for a mark not yet encountered, enemy, animal, talker,
		/// treasure and camp marks are dropped unless their show-always flag is set; other mark
		/// types always pass. Example: an unencountered enemy mark with isShowEnemyAllways false
		/// yields nothing.
		/// </summary>
		EventInfo[] GetPointEvents( int nodeNo )
		{
			if( disableEventMark ) {
				return new EventInfo[ 0 ];
			}

			// 移動済みノード
			var nodeState = this.IsOpenNode( nodeNo );

			var eventInfoList = new List<EventInfo>();

			var node = mapInfo.nodes[ nodeNo ];
			// マーク処理
			foreach( SLua.LuaTable.TablePair pair in mLuaTableMapMarks ) {
				var table = ( SLua.LuaTable ) pair.value;
				if( node.x == table.GetIntValue( "x", -1 ) && node.y == table.GetIntValue( "y", -1 ) ) {
					var eventType = (EventType)table.GetIntValue( "mark", -1 );
					var encountered = (bool)table["encountered"];
					if( !nodeState || !encountered ) {
						switch( eventType ) {
						case EventType.Enemy: if( !this.isShowEnemyAllways ) eventType = EventType.None; break;
						case EventType.Animal: if( !this.isShowAnimalsAllways ) eventType = EventType.None; break;
						case EventType.Talker: if( !this.isShowTalkerAllways ) eventType = EventType.None; break;
						case EventType.Treasure: if( !this.isShowTreasureAllways ) eventType = EventType.None; break;
						case EventType.Camp:     if( !this.isShowCampAllways ) eventType = EventType.None; break;
						}
					}
					if( eventType != EventType.None ) {
						var info = new EventInfo();
						info.type = eventType;
						info.text = (string)table["name"];
						eventInfoList.Add( info );
					}
				}
			}

			// 目的地
			if( nodeNo == mTargetNodeNo ) {
				eventInfoList.Add( new EventInfo {
					type = EventType.Event,
					text = "目的地",
				} );
			}

			// キャンプ
			var nodeTags = this.GetNodeTags( nodeNo );
			// A camp tag adds a Camp event whatever isShowCampAllways says; that flag only governs
			// camp marks from Lua.
			if( nodeTags != null && nodeTags[ "camp" ] != null )
			{
				eventInfoList.Add( new EventInfo {
					type = EventType.Camp,
					text = "キャンプ",
				} );
			}

			return eventInfoList.ToArray();
		}

		/// <summary>
		/// Each listed bit sets one show-always flag, and its absence clears the flag. For example,
		/// markBits 10 (2 | 8) shows talkers and enemies only. Bits 1, 16 and 32 have no effect
		/// here.
		/// </summary>
		public void ApplyOpenMark( int markBits )
		{
			this.isShowTalkerAllways = ( 0 != ( markBits & 2 ) );
			this.isShowAnimalsAllways = ( 0 != ( markBits & 4 ) );
			this.isShowEnemyAllways = ( 0 != ( markBits & 8 ) );
			this.isShowTreasureAllways = ( 0 != ( markBits & 64 ) );
			this.isShowCampAllways = ( 0 != ( markBits & 128 ) );
		}

		public void SetMapRoot( Transform parent )
		{
			// Passing false for worldPositionStays keeps the root's local layout under the new
			// parent.
			rectMapRoot.SetParent( parent, false );
		}

		public string GetPositionMessage()
		{
			return GetPositionMessage( nowLocalPoint );
		}

		StringBuilder stringBuilder = new StringBuilder();

		/// <summary>
		/// Column letters are base 25 using A to Y, most significant first; rows count up from the
		/// bottom. Example: local (1,1) with mapSize.y 8 gives "A-8". Local x 27 gives x = 26,
		/// whose digits are 1 and 1, so the column is "BB".
		/// </summary>
		string GetPositionMessage( Point p )
		{
			var x = p.x - 1;
			var y = (int)( mapSize.y - p.y );
			var max = 25;
			// The builder is shared across calls, so it is cleared before each use.
			stringBuilder.Length = 0;
			while( 0 <= x )
			{
				var i = x % max;
				stringBuilder.Insert( 0, (char)( 'A' + i ) );
				x /= max;
				if( x == 0 )
				{
					break;
				}
			}

			stringBuilder.Append( '-' );
			stringBuilder.Append( ( y + 1 ).ToString() );
			return stringBuilder.ToString();
		}

		public string GetPositionMessageByNodeNo( int nodeNo )
		{
			// Indexes mapInfo.nodes, so Setup must have run first.
			var node = mapInfo.nodes[ nodeNo ];
			return GetPositionMessage( GetLocalPoint( node.x, node.y ) );
		}
	}
}
