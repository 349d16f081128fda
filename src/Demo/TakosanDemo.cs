/*
 * Runs a demo scene that drops pooled character objects from a spawn point at a fixed interval,
 * lets a click on one return it to the pool, and turns an on-screen target by device tilt. Updater
 * runs every frame: it counts time and raises a spawn request that FixedUpdater serves in the
 * physics step, where tilt is also applied. Once the pool limit is hit, the bottom lid opens and
 * spawning stops until every object has been released; then the lid closes and spawning resumes.
 * PrepareAsync must finish before any updates, since it sets up the cameras, the cache and both
 * subscriptions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UniRx;
using DG.Tweening;

namespace Demo
{
	/// 刺激的なデモ
	public class TakosanDemo : SceneBase
	{
		/// 誕生タイマー
		float timer;

		/// タコさんカメラ
		Camera takosanCamera;

		/// ユーザーインタフェースカメラ
		Camera cameraUi;

		/// コライダーマスク
		int colliderLayerMask;

		/// 生成ポイント
		Transform generatePoint;

		/// 生成リクエスト
		bool generateRequest;

		/// 誕生間隔
		public float generateInterval = 1.5f;

		/// 誕生数の上限
		public readonly int generateMax = 120;

		/// 生成幅
		public float generateWidth = 2.6f;

		/// 生成回転
		public float generateRotate = 180f;

		/// 生成
		public bool generate = true;

		/// かたむけたよ, って感じ
		static readonly float accelerationMinValue = 0.1f;
		/// かたむけ感度
		public float accelerationPower = 0.5f;
		// 関数Initializeデフォルトの誕生間隔
		public static float defaultGenerateInterval = 1.5f;

		/// 『タコさん』キャッシュ
		public PrefabCache takosanCache = new PrefabCache();

		/// 『タコさん』アセットバンドル名
		readonly string takosanAssetBundleName = "char/cha_sausage000";

		readonly Vector3 accelerationMin = new Vector3(accelerationMinValue, accelerationMinValue);
		readonly Vector3 accelerationMax = new Vector3(1.0f, 1.0f);

		public float rotationMax = 180f;

		public Average rotAverage = new Average(32);

		public Vector3 dummyAcceleration = Vector3.down;
		
		/// <summary>
		/// Running mean over the last max samples, with max 2, inputs 1, 3, 5 give 1, 2, then (9 -
		/// 1) / 2 = 4.
		/// </summary>
		public class Average
		{
			readonly Queue<float> queue;
			float sum;
			float mMax;
			public Average(int max = 8)
			{
				queue = new Queue<float>(max);
				this.max = max;
			}
			public float max
			{
				get {
					return mMax;
				}
				set {
					while(value < queue.Count) {
						queue.Dequeue();
					}
					mMax = value;
				}
			}
			public float Get(float value)
			{
				sum += value;
				if(queue.Count < max) {
					queue.Enqueue(value);
				} else {
					sum -= queue.Dequeue();
					queue.Enqueue(value);
				}
				return sum / queue.Count;
			}
		}
		public enum BottomState
		{
			Close,
			Open
		}
		/// <summary>
		/// Starts as Close, the first enum member.
		/// </summary>
		BottomState mBottomState;

		public enum GenerateState
		{
			Generate,
			Sleep,
		}
		/// <summary>
		/// Starts as Generate, the first enum member, so a newly loaded scene spawns at once.
		/// </summary>
		GenerateState mGenerateState;

		#region Singleton		
		/// SINGLETON instance
		public static TakosanDemo instance{
			get;
			protected set;
		}
		#endregion

		#region Initializer
		/// 初期化
		public static IEnumerator Initialize()
		{
			if(instance == null) {
				// The first call loads the scene as an overlay and stores it; later calls only
				// restart generation on the existing instance.
				yield return main.sceneCtl.Overlap(null, "TakosanDemo").StartAsCoroutine(scene => {
					instance = (TakosanDemo)scene;
				});
			} else {
				instance.BeginGenerate();
			}
		}
		#endregion

		#region implemented abstract members of SceneBase
		
		/// 事前読み込み
		public override IEnumerator PrepareAsync()
		{
			locked = true;
			// The asset bundle is loaded before the cache is filled from the "objects" child.
			yield return ResourceCtl.instance.LoadAssetBundleAssetAsync<GameObject>(takosanAssetBundleName, org => {});

			// カメラと共有のテクスチャ
			Camera mainCamera = m.instance.mainCamera;
			takosanCamera = childDict["TakosanCamera"].GetComponent<Camera>();
			// The character camera draws into the same render texture as the main camera.
			takosanCamera.targetTexture = mainCamera.targetTexture;
			cameraUi = m.instance.eventCamera;

			// コライダーマスク
			colliderLayerMask = LayerMask.GetMask("Demo");

			// アクティビティ
			childDict["takosan"].gameObject.SetActive(true);

			// オブジェクトキャッシュ
			takosanCache.InitializeFromChildlens(childDict["objects"], generateMax);

			// 生成ポイント
			generatePoint = childDict["GeneratePoint"];

			// Update関数の設定
			Observable.EveryUpdate().Subscribe(_ => Updater()).AddTo(this);

			// FixedUpdate関数の設定
			Observable.EveryFixedUpdate().Subscribe(_ => FixedUpdater()).AddTo(this);

			// Setting the timer to a full interval makes the first spawn request come on the first
			// update.
			timer = generateInterval;
		}
		#endregion

		#region Monobehavir functions
		void OnDestroy()
		{
			ResourceCtl.instance.UnloadAssetBundle(takosanAssetBundleName);
			// Clearing the instance makes the next Initialize load the scene again.
			instance = null;
		}
		#endregion

		/// 更新処理
		void Updater()
		{
			if(mGenerateState == GenerateState.Sleep) {
				// In Sleep (set by ReleaseAll), the object deactivates itself once no cached
				// object is in use.
				if(!generate) {
					/// もういらないよ……
					if(takosanCache.usingCount == 0) {
						this.gameObject.SetActive(false);
					}
					return;
				}
			} else {
				if(generate) {
					timer += Time.deltaTime;

					if(generateInterval <= timer) {
						generateRequest = true;
						// Subtracting keeps the leftover time, with an interval of 1.5 and a timer
						// of 1.6, 0.1 carries over.
						timer -= generateInterval;
					}
				} else if(takosanCache.usingCount == 0) {
					/// 有効化
					generate = true;
					CloseBottom();
				}

				if(Input.GetMouseButtonDown(0)) {
					Ray ray = cameraUi.ScreenPointToRay(Input.mousePosition);

					// This is a 2D raycast along the UI camera ray, 100 units long, that only hits
					// the "Demo" layer.
					RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction, 100.0f, colliderLayerMask);
					if(hit.collider) {
						PrefabRootObject obj = hit.collider.GetComponent<PrefabRootObject>();
						if(obj != null) {
							takosanCache.Release(obj);
						}
					}
				}
			}
		}

		/// 定周期更新処理
		void FixedUpdater()
		{
			// The request flag passes the spawn from Update to the fixed step, so objects are
			// placed during physics.
			if(generateRequest) {
				generateRequest = false;

				if(takosanCache.usingCount < generateMax){
					PrefabRootObject obj = takosanCache.Get();

					obj.gameObject.SetActive(true);

					Vector3 pos = generatePoint.position;
					// Shifts x by a random amount within ±generateWidth, and z rotation by a
					// random amount within ±generateRotate.
					pos.x += UnityEngine.Random.Range(-generateWidth, generateWidth);
					obj.transform.position = pos;

					Vector3 rot = obj.transform.localEulerAngles;
					rot.z = UnityEngine.Random.Range(-generateRotate, generateRotate);
					obj.transform.localEulerAngles = rot;

					Takosan takosan = obj.GetComponent<Takosan>();
					takosan.demo = this;
				} else if(mGenerateState == GenerateState.Generate) {
					OpenBottom();
					generate = false;
				}
			}

			UpdateAcceleration();
		}

		public void ResetAccelerationPosition()
		{
			accelerationPosition = Vector3.zero;
		}

		/// 加速度更新
		void UpdateAcceleration()
		{
			// While the lid is open, tilt is not tracked; OpenBottom turns the target back to zero
			// instead.
			if(isBottomOpen) {
				return;
			}

			Vector3 acc = Input.acceleration;
			if(!Input.gyro.enabled) {
				// Without the gyro, the normalized dummyAcceleration is used, which defaults to
				// straight down.
				acc = dummyAcceleration.normalized;
			}

			// This is the acceleration projected onto the y-z plane; it is flipped when its
			// dominant component is positive, so that upward tilt gives angles past 90°.
			Vector3 lAxis = new Vector3(0, acc.y, acc.z).normalized;

			if(Mathf.Abs(acc.z) < Mathf.Abs(acc.y)) {
				if(0 < acc.y) {
					lAxis = -lAxis;
				}
			} else {
				if(0 < acc.z) {
					lAxis = -lAxis;
				}
			}

			// 内積
			float dotP = Vector3.Dot(acc, lAxis);
			// The clamp keeps rounding error out of Acos, which would return NaN outside [-1, 1].
			dotP = Mathf.Clamp(dotP, -1.0f, 1.0f);

			float rad = Mathf.Acos(dotP);

			// For (0.6, -0.8, 0), the dot product is 0.8 and acos gives about 0.64 rad; positive x
			// negates this to about -36.9° before averaging.
			if(0 < acc.x) {
				rad = -rad;
			}
			rad = rotAverage.Get(rad);

			accelerationTarget.localEulerAngles = new Vector3(0, 0, Mathf.Rad2Deg * rad);
		}

		/// 画面のやじるしの外象を右往左往するコントローラ
		public Transform accelerationTarget {
			get {
				return childDict["AccelerationTarget"];
			}
		}

		/// コントローラの座標
		public Vector3 accelerationPosition {
			get {
				return childDict["AccelerationTarget"].localPosition;
			}
			protected set {
				childDict["AccelerationTarget"].localPosition = value;
			}
		}

		/// 蓋状態を取得
		public BottomState bottomState {
			get {
				return mBottomState;
			}
		}

		/// 蓋が空いてるか確認
		public bool isBottomOpen {
			get {
				return mBottomState == BottomState.Open;
			}
		}

		[ContextMenu("OpenBottom")]
		/// 蓋を開くよ
		public void OpenBottom()
		{
			if(mBottomState == BottomState.Open) {
				return;
			}

			mBottomState = BottomState.Open;

			// The lid opens slowly over 3 seconds, with the pivots turning by ±90°; closing takes
			// 0.5 seconds.
			float time = 3.0f;
			childDict["pivot_left"].transform.DOLocalRotate(new Vector3(0, 0, -90.0f), time);
			childDict["pivot_right"].transform.DOLocalRotate(new Vector3(0, 0, 90.0f), time);

			accelerationTarget.DOLocalRotate(Vector3.zero, 1.0f);
		}

		[ContextMenu("CloseBottom")]
		/// 蓋をしめるよ
		public void CloseBottom()
		{
			if(mBottomState == BottomState.Close) {
				return;
			}

			mBottomState = BottomState.Close;

			float time = 0.5f;
			childDict["pivot_left"].transform.DOLocalRotate(new Vector3(0, 0, 0), time);
			childDict["pivot_right"].transform.DOLocalRotate(new Vector3(0, 0, 0), time);
		}

		/// 生成状態を取得
		public GenerateState generateState {
			get {
				return mGenerateState;
			}
		}

		/// すべてを解放
		public void ReleaseAll()
		{
			mGenerateState = GenerateState.Sleep;
			generate = false;
			// The lid opens, and Updater then hides the scene once every object has been released.
			OpenBottom();
		}

		/// 生成を開始
		public void BeginGenerate()
		{
			mGenerateState = GenerateState.Generate;
			this.gameObject.SetActive(true);
			generate = true;
			generateInterval = defaultGenerateInterval;
			// The timer starts at a full interval so spawning starts on the next frame.
			timer = generateInterval;
			CloseBottom();
		}
	}
}
