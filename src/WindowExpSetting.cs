/*
 * Shows one shared text panel while a pointer is held on any listed RectTransform, and hides it on
 * release. setWindowExpSetting registers a PointerDown and a PointerUp handler on each entry's
 * EventTrigger through WindowSetting.setEventTrigger. On press, the panel takes the entry's pivot
 * and moves to the entry's position. It is then shifted to the chosen corner, gets the entry's
 * text and is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class WindowExpSetting : MonoBehaviour
{
    [System.Serializable]
    public struct PanelStatus
    {
        public RectTransform setRect;
        [Multiline]
        public string exp;
        /// <summary>
        /// Corner of setRect where the panel is placed.
        /// </summary>
        public PivotPresets setRectAnchor;
        /// <summary>
        /// Corner of the panel that sits on that point.
        /// </summary>
        public PivotPresets panelShowPivot;
        /// <summary>
        /// Passed to setEventTrigger for PointerDown; PointerUp always gets SePattern.None.
        /// </summary>
        public WindowSetting.SePattern se;
    }
    public enum PivotPresets
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }
    [SerializeField] Text mExpText;
    public List<PanelStatus> PanelSetList;
    public void setWindowExpSetting()
    {
        RectTransform panelRect = GetComponent<RectTransform>();

        foreach (var ps in PanelSetList)
        {
            // Each setRect needs an EventTrigger. ps is a fresh variable on each pass, so every
            // handler keeps its own entry.
            var eventTrigger = ps.setRect.GetComponent<EventTrigger>();
            WindowSetting.setEventTrigger(eventTrigger, EventTriggerType.PointerDown, ps.se, () =>
            {
                // The pivot is set first, so the moves that follow put the chosen panel corner on
                // the target point.
                SetExpPivot(panelRect, ps.panelShowPivot);
                transform.position = ps.setRect.position;
                SetExpAnchor(transform, ps.setRect, ps.setRectAnchor);
                mExpText.text = ps.exp;
                gameObject.SetActive(true);
            });
            WindowSetting.setEventTrigger(eventTrigger, EventTriggerType.PointerUp, WindowSetting.SePattern.None, () =>
            {
                gameObject.SetActive(false);
            });
        }
    }
    /// <summary>
    /// 把自己的pivot設定成指定點
    /// </summary>
    /// <param name="preset"></param>
    private void SetExpPivot(RectTransform r, PivotPresets preset)
    {
        // Pivot coordinates run from 0 to 1, with (0,0) at the bottom left and (1,1) at the top
        // right.
        switch (preset)
        {
            // Left
            case PivotPresets.TopLeft:
                r.pivot = new Vector2(0, 1);
                break;
            case PivotPresets.TopRight:
                r.pivot = new Vector2(1, 1);
                break;
            case PivotPresets.BottomLeft:
                r.pivot = new Vector2(0, 0);
                break;
            case PivotPresets.BottomRight:
                r.pivot = new Vector2(1, 0);
                break;
        }

    }

    /// <summary>
    /// Starts from setRect's pivot position. Subtracting width times pivot.x reaches its left edge,
    /// and adding width reaches its right edge; subtracting height times pivot.y reaches its
    /// bottom, and adding height reaches its top. Every case also adds 30 upward. Example: a 200 by
    /// 100 rect with pivot (0.5,0.5) and TopRight gives x +100 and y +80.
    /// </summary>
    private void SetExpAnchor(Transform trans, RectTransform r, PivotPresets preset)
    {
        switch (preset)
        {
            case PivotPresets.TopLeft:
                trans.transform.localPosition = new Vector3(trans.transform.localPosition.x - (r.rect.width * r.pivot.x), trans.transform.localPosition.y + 30 - (r.rect.height * r.pivot.y) + (r.rect.height));
                break;
            case PivotPresets.TopRight:
                trans.transform.localPosition = new Vector3(trans.transform.localPosition.x - (r.rect.width * r.pivot.x) + (r.rect.width), trans.transform.localPosition.y + 30 - (r.rect.height * r.pivot.y) + (r.rect.height));
                break;
            case PivotPresets.BottomLeft:
                trans.transform.localPosition = new Vector3(trans.transform.localPosition.x - (r.rect.width * r.pivot.x), trans.transform.localPosition.y + 30 - (r.rect.height * r.pivot.y));
                break;
            case PivotPresets.BottomRight:
                trans.transform.localPosition = new Vector3(trans.transform.localPosition.x - (r.rect.width * r.pivot.x) + (r.rect.width), trans.transform.localPosition.y + 30 - (r.rect.height * r.pivot.y));
                break;
        }

    }
}
