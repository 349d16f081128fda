/*
 * Maps this element's rectangle, measured against the parent canvas, to a 0–1 uvRect on its
 * RawImage. Start caches the canvas, both RectTransforms and the RawImage, then computes the rect
 * once.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BlurImage : MonoBehaviour
{
    Canvas canvas;
    RectTransform rectTransformCanvas;
    RectTransform rectTransformMine;
    RawImage rawImage;

	// Use this for initialization
	void Start()
	{
        this.canvas = GetComponentInParent<Canvas>();
        this.rectTransformCanvas = canvas .GetComponent<RectTransform>();
        this.rectTransformMine = GetComponent<RectTransform>();
        this.rawImage = GetComponent<RawImage>();
        this.UpdateRectTransformPosition();
	}
    
    void UpdateRectTransformPosition()
    {
        if (canvas == null || rectTransformMine == null || rawImage == null) return;
        var size = rectTransformCanvas.rect;        // サイズ
        var rect = rectTransformMine.rect;      // サイズ

        // Treats localPosition as an offset from the canvas center, so adding the rect's
        // lower-left offset and half the canvas size gives a distance from the canvas's lower-left
        // corner. Example: canvas width 800, localPosition.x 100 and rect.x -50 give 450, so u =
        // 450 / 800 = 0.5625.
        float posX = rectTransformMine.localPosition.x + rect.position.x + size.width * 0.5f;
        float posY = rectTransformMine.localPosition.y + rect.position.y + size.height * 0.5f;
        rawImage.uvRect = new Rect(posX / size.width, posY / size.height, rect.size.x / size.width, rect.size.y / size.height);
    }
}
