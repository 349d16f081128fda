/*
 * Scrolls a text label horizontally inside a mask when the text is wider than the mask, and
 * otherwise places it without moving. Start clones the text into a second copy and watches the
 * text for changes. Reset lays out both copies, placing the second one the text width plus margin
 * to the right, and enables that copy only when scrolling. After delay seconds, Update moves both
 * copies left at speed units per second. A copy that passes fully off the left is placed behind
 * the other, so the two loop end to end.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class TextScroll : MonoBehaviour
{
	public enum Align
	{
		Center,
		Left,
	}

	public Align align;
	public Text text;

	public float delay = 1f;
	public float speed = 60f;
	public float margine = 4f;
	public RectTransform rectTransformMask;

	private Vector3 startPosition;
	private Vector3[] nowPositions = new Vector3[2];
	private float elapsedTime;
	private float displayWidth;

	private Text[] texts = new Text[2];
	private RectTransform[] rectTransforms = new RectTransform[2];

	bool isScroll { get { return displayWidth < text.preferredWidth; } }

	void Start()
	{
		if( null == rectTransformMask ) {
			// A Mask in a parent is needed when none is assigned; its width is read only once,
			// here.
			rectTransformMask = GetComponentInParent<Mask>().rectTransform;
		}

		if( null == text ) {
			text = GetComponentInChildren<Text>();
		}

		displayWidth = rectTransformMask.rect.width;

		startPosition = text.rectTransform.localPosition;

		texts[0] = text;
		texts[1] = Instantiate(text.gameObject).GetComponent<Text>();
		rectTransforms[0] = text.rectTransform;
		rectTransforms[1] = texts[1].rectTransform;
		// Passing false keeps the clone's local position and size instead of its world placement.
		rectTransforms[1].SetParent(rectTransforms[0].parent, false);

		// テキストが変更された時は位置をリセットする
		text.ObserveEveryValueChanged(a => a.text).Subscribe(_ => {
			texts[1].text = texts[0].text;
			Reset();
		});

		Reset();
	}

	void Reset()
	{
		// OnValidate can run before Start has made the copy, so nothing is done until both texts
		// exist.
		if( null == text || null == texts[1] )
		{
			return;
		}

		float textSize = texts[0].preferredWidth;
		float offset = textSize + margine;

		// 開始はテキストを最初に表示させておく
		nowPositions[0] = startPosition;
		if( false == isScroll )
		{
			// 幅にテキストが収まる場合はTextComponentのAlignmentにあわせる
			switch( align ) {
			case Align.Center:
				// With a display width of 200 and a text width of 120, the text shifts right by 40
				// to sit centred.
				nowPositions[0].x += (displayWidth - textSize)*0.5f;
				break;
			}
		} else
		{
			// 長いテキストなので左から表示する
		}

		// ２個目のテキストは前のテキストの大きさ＋マージンで必ずはみ出る
		// なめらかに表示させるために後ろにくっつけさせておく
		nowPositions[1] = startPosition;
		nowPositions[1].x += offset;

		elapsedTime = 0f;

		if( null != rectTransforms[0] ) {
			rectTransforms[1].gameObject.SetActive( isScroll );
		}

		ApplyPosition();
	}

	void OnValidate()
	{
		Reset();
	}
	
	void Update()
	{
		if( false == isScroll ) {
			return;
		}

		float deltaTime = Time.deltaTime;
		elapsedTime += deltaTime;

		// 表示遅延
		if (elapsedTime <= delay) {
			return;
		}

		UpdatePosition (deltaTime);

		ApplyPosition();
	}

	void UpdatePosition(float deltaTime)
	{
		float textSize = texts[0].preferredWidth;
		float offset = textSize + margine;

		// 移動
		for( int i = 0; i < texts.Length; ++i )
		{
			nowPositions[i].x -= speed * deltaTime;
			if( nowPositions[i].x < startPosition.x - textSize )
			{
				// テキストが枠外になったら、もう片方の位置から表示させる
				nowPositions[i].x = nowPositions[i ^ 1].x + offset;
			}
		}
	}

	void ApplyPosition()
	{
		float textSize = texts[0].preferredWidth;
		float offset = textSize + margine;

		rectTransforms[0].localPosition = nowPositions[0];
		rectTransforms[1].localPosition = nowPositions[1];

		// Each copy's width becomes the text width plus margin, matching the spacing used in
		// Reset.
		rectTransforms[0].sizeDelta = new Vector2(offset, rectTransforms[0].sizeDelta.y);
		rectTransforms[1].sizeDelta = rectTransforms[0].sizeDelta;
	}
}
