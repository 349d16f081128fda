/*
 * Schedules the stages in TweenSetList on enable. Each stage starts after the ChangeTime of every
 * earlier stage, kills the previous stage's tweens, and starts its own tweens through
 * SetTweenStatus. Every tween carries this component as its id, which is how DOTween.Kill and
 * DOTween.Restart find them. Disabling drops the stages that have not started, and the next enable
 * schedules the whole list from zero. TweenPlayArray calls SetTweenStatus directly to start a flat
 * list.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs stages of tweens on enable, tagging every tween with this component so that stages and
/// replays can find them, apart from other objects of the same name.
/// </summary>
public class TweenPlayList : MonoBehaviour
{
    /// <summary>
    /// Unity stores serialized enums by number, so reordering or inserting members changes what
    /// saved data means.
    /// </summary>
    public enum TargetType
    {
        Rotation,
        Scale,
        Move,
        Jump,
        PunchTzP0R1S2,
        ShakeTyP0R1S2,
        TextColor,
        TextFade,
        SpriteColor,
        SpriteFade,
        ImageColor,
        ImageFade,
        ImageFillAmount,
        CanvasGroupFade
    }

    [Serializable]
    public struct TweenSet
    {
        /// <summary>
        /// Tweens started together when this stage begins.
        /// </summary>
        public List<TweenStatus> TweenStatus;
        /// <summary>
        /// Seconds from this stage's start to the next stage's start; the value of the last stage
        /// is never read.
        /// </summary>
        public float ChangeTime;
    }

    [Serializable]
    public struct TweenStatus
    {
        /// <summary>
        /// Transform targets use the vectors as start and end, with a zero from meaning relative.
        /// Jump, punch and shake pack their parameters into the vectors. Colour targets read x, y
        /// and z as r, g and b, and fade or fill targets read only x.
        /// </summary>
        public TargetType target;
        public Vector3 fromVector;
        public Vector3 toVector;
        public float duration;
        public Ease easetype;
        /// <summary>
        /// Passed to SetLoops; -1 repeats without end.
        /// </summary>
        public int looptime;
        public LoopType looptype;
    }

    public TweenSet[] TweenSetList;
    /// <summary>
    /// Running start time, in seconds, of the next stage while OnEnable schedules them.
    /// </summary>
    float second;
    CompositeDisposable mStageTimers = new CompositeDisposable();

    void OnEnable()
    {
        second = 0;
        // A fresh container is needed because OnDisable disposed the old one, and a disposed
        // CompositeDisposable disposes anything added to it at once.
        mStageTimers = new CompositeDisposable();
        foreach (TweenSet ts in TweenSetList)
        {
            mStageTimers.Add(Observable.Timer(TimeSpan.FromSeconds(second))
                .Subscribe(_ =>
                {
                    // Killing everything tagged with this component stops the earlier stage so it
                    // does not fight the new one, and frees its tweens.
                    DOTween.Kill(this);
                    // ts is a new variable on each foreach pass, so every timer starts the tweens
                    // of its own stage.
                    foreach (TweenStatus tw in ts.TweenStatus)
                    {
                        SetTweenStatus(tw);
                    }
                })
                .AddTo(this));
            // ChangeTime values 2, 3 and 4 start the stages at 0, 2 and 5 seconds.
            second += ts.ChangeTime;
        }
    }

    void OnDisable()
    {
        // Stages not started yet are dropped; the next enable schedules them all again.
        mStageTimers.Dispose();
    }

    /// <summary>
    /// Starts the tween that tw describes on this object and tags it with this component. Colour
    /// and fade targets need the matching component on the same object.
    /// </summary>
    public void SetTweenStatus(TweenStatus tw)
    {
        var target = tw.target;
        var fromVector = tw.fromVector;
        var toVector = tw.toVector;
        var duration = tw.duration;
        var easetype = tw.easetype;
        var looptime = tw.looptime;
        var looptype = tw.looptype;

        switch (target)
        {
            case TargetType.Rotation:
                // Yoyo rotation from zero, with a count other than 0 or 1, swings around the start
                // angle: half a swing back, swingCount full swings, then half a swing home. With
                // toVector (0,0,20), duration 2 and looptime 4, the first tween turns -20 over 1
                // s. Three yoyo swings of 40 end at +20 at 7 s, and a final -20 brings the object
                // to rest at the start.
                if (fromVector == Vector3.zero && looptype == LoopType.Yoyo && looptime != 1 && looptime != 0)
                {
                    var halfduration = duration / 2;
                    var fullSwing = 2 * toVector;
                    var swingCount = looptime - 1;

                    // The opening half swing carries the id too, so stage changes and restarts
                    // reach it.
                    transform.DORotate(-toVector, halfduration).SetRelative().SetEase(easetype).SetId(this);

                    transform
                        .DORotate(fullSwing, duration)
                        .SetRelative()
                        .SetEase(easetype)
                        .SetLoops(swingCount, looptype)
                        .SetDelay(halfduration)
                        .SetId(this);

                    // At -1 the swinging never finishes, so no closing tween is made. The divisor
                    // sign returns the object from +toVector after an odd swing count and from
                    // -toVector after an even one.
                    if (looptime != -1)
                        transform
                            .DORotate(fullSwing / (swingCount % 2 == 1 ? -2 : 2), halfduration)
                            .SetRelative()
                            .SetEase(easetype)
                            .SetDelay(duration * swingCount + halfduration)
                            .SetId(this);
                }
                else if (fromVector == Vector3.zero)
                {
                    transform
                        .DORotate(toVector, duration, RotateMode.FastBeyond360)
                        .SetRelative()
                        .SetEase(easetype)
                        .SetLoops(looptime, looptype)
                        .SetId(this);
                }
                else
                {
                    // The zero-length snap to fromVector is tagged like the rest, so Kill(this)
                    // reaches it too.
                    transform.DORotate(fromVector, 0).SetId(this);
                    transform
                        .DORotate(toVector, duration, RotateMode.FastBeyond360)
                        .SetEase(easetype)
                        .SetLoops(looptime, looptype)
                        .SetId(this);
                }
                break;

            case TargetType.Scale:
                if (fromVector == Vector3.zero)
                {
                    // Multiplies the current localScale per axis: (2,2,1) with toVector
                    // (0.5,0.5,1) tweens to (1,1,1). The target is computed when the tween is
                    // made.
                    transform
                    .DOScale(new Vector3(transform.localScale.x * toVector.x, transform.localScale.y * toVector.y, transform.localScale.z * toVector.z), duration)
                    .SetEase(easetype)
                    .SetLoops(looptime, looptype)
                    .SetId(this);
                }
                else
                {
                    transform.DOScale(fromVector, 0).SetId(this);
                    transform
                        .DOScale(toVector, duration)
                        .SetEase(easetype)
                        .SetLoops(looptime, looptype)
                        .SetId(this);
                }
                break;

            case TargetType.Move:
                if (fromVector == Vector3.zero)
                {
                    // toVector is an offset from the current local position.
                    transform
                    .DOLocalMove(toVector, duration, false)
                    .SetEase(easetype)
                    .SetLoops(looptime, looptype)
                    .SetRelative()
                    .SetId(this);
                }
                else
                {
                    transform.DOLocalMove(fromVector, 0, false).SetId(this);
                    transform
                        .DOLocalMove(toVector, duration, false)
                        .SetEase(easetype)
                        .SetLoops(looptime, looptype)
                        .SetId(this);
                }
                break;

            case TargetType.Jump:
                // fromVector.x is the jump power and toVector.x, truncated, is the jump count; the
                // end value is the zero vector.
                transform.DOJump(Vector3.zero, fromVector.x, (int)toVector.x, duration, false)
                    .SetEase(easetype)
                    .SetLoops(looptime, looptype)
                    .SetRelative()
                    .SetId(this);
                break;

            case TargetType.PunchTzP0R1S2:
                // The (int) cast truncates, so a toVector.z of 1.7 selects 1, and values other
                // than 0, 1 and 2 start no tween. fromVector is the punch vector, toVector.x the
                // vibrato and toVector.y the elasticity.
                switch ((int)toVector.z)
                {
                    case 0:
                        transform.DOPunchPosition(fromVector, duration, (int)toVector.x, toVector.y, false)
                            .SetEase(easetype)
                            .SetLoops(looptime, looptype)
                            .SetRelative()
                            .SetId(this);
                        break;

                    case 1:
                        transform.DOPunchRotation(fromVector, duration, (int)toVector.x, toVector.y)
                            .SetEase(easetype)
                            .SetLoops(looptime, looptype)
                            .SetRelative()
                            .SetId(this);
                        break;

                    case 2:
                        transform.DOPunchScale(fromVector, duration, (int)toVector.x, toVector.y)
                            .SetEase(easetype)
                            .SetLoops(looptime, looptype)
                            .SetRelative()
                            .SetId(this);
                        break;
                }
                break;

            case TargetType.ShakeTyP0R1S2:
                // toVector.z picks position, rotation or scale as in the punch case. fromVector.x
                // is the strength, toVector.x the vibrato and toVector.y the randomness. The
                // position shake passes snapping false and fade out true.
                switch ((int)toVector.z)
                {
                    case 0:
                        transform.DOShakePosition(duration, fromVector.x, (int)toVector.x, toVector.y, false, true)
                            .SetEase(easetype)
                            .SetLoops(looptime, looptype)
                            .SetRelative()
                            .SetId(this);
                        break;

                    case 1:
                        transform.DOShakeRotation(duration, fromVector.x, (int)toVector.x, toVector.y)
                            .SetEase(easetype)
                            .SetLoops(looptime, looptype)
                            .SetRelative()
                            .SetId(this);
                        break;

                    case 2:
                        transform.DOShakeScale(duration, fromVector.x, (int)toVector.x, toVector.y)
                            .SetEase(easetype)
                            .SetLoops(looptime, looptype)
                            .SetRelative()
                            .SetId(this);
                        break;
                }
                break;
            case TargetType.TextColor:
                Text text = GetComponent<Text>();
                // The three-argument Color has alpha 1, so a colour target also tweens alpha to
                // full; the fade cases change only alpha.
                text.DOColor(new Color(fromVector.x, fromVector.y, fromVector.z), 0).SetId(this);
                text.DOColor(new Color(toVector.x, toVector.y, toVector.z), duration)
                    .SetEase(easetype)
                    .SetLoops(looptime, looptype)
                    .SetId(this);
                break;

            case TargetType.TextFade:
                Text textFade = GetComponent<Text>();
                // Only x is read, as the alpha at the start and at the end.
                textFade.DOFade(fromVector.x, 0).SetId(this);
                textFade.DOFade(toVector.x, duration)
                    .SetEase(easetype)
                    .SetLoops(looptime, looptype)
                    .SetId(this);
                break;
            case TargetType.SpriteColor:
                SpriteRenderer spriteColor = GetComponent<SpriteRenderer>();
                spriteColor.DOColor(new Color(fromVector.x, fromVector.y, fromVector.z), 0).SetId(this);
                spriteColor.DOColor(new Color(toVector.x, toVector.y, toVector.z), duration)
                    .SetEase(easetype)
                    .SetLoops(looptime, looptype)
                    .SetId(this);
                break;

            case TargetType.SpriteFade:
                SpriteRenderer spriteFade = GetComponent<SpriteRenderer>();
                spriteFade.DOFade(fromVector.x, 0).SetId(this);
                spriteFade.DOFade(toVector.x, duration)
                    .SetEase(easetype)
                    .SetLoops(looptime, looptype)
                    .SetId(this);
                break;

            case TargetType.ImageColor:
                Image imageColor = GetComponent<Image>();
                imageColor.DOColor(new Color(fromVector.x, fromVector.y, fromVector.z), 0).SetId(this);
                imageColor.DOColor(new Color(toVector.x, toVector.y, toVector.z), duration)
                    .SetEase(easetype)
                    .SetLoops(looptime, looptype)
                    .SetId(this);
                break;

            case TargetType.ImageFade:
                Image imageFade = GetComponent<Image>();
                imageFade.DOFade(fromVector.x, 0).SetId(this);
                imageFade.DOFade(toVector.x, duration)
                    .SetEase(easetype)
                    .SetLoops(looptime, looptype)
                    .SetId(this);
                break;

            case TargetType.ImageFillAmount:
                Image imageFill = GetComponent<Image>();
                // x is read here as well; Image clamps fillAmount to the range 0 to 1.
                imageFill.DOFillAmount(fromVector.x, 0).SetId(this);
                imageFill.DOFillAmount(toVector.x, duration)
                    .SetEase(easetype)
                    .SetLoops(looptime, looptype)
                    .SetId(this);
                break;

            case TargetType.CanvasGroupFade:
                CanvasGroup canvasgroup = GetComponent<CanvasGroup>();
                // The CanvasGroup alpha multiplies into every graphic under it.
                canvasgroup.DOFade(fromVector.x, 0).SetId(this);
                canvasgroup.DOFade(toVector.x, duration)
                    .SetEase(easetype)
                    .SetLoops(looptime, looptype)
                    .SetId(this);
                break;
        }
    }
}
