/*
 * Plays one tween on this object's transform or Text each time the component is enabled, and
 * restarts the running tween instead of adding another. A zero fromVector makes the tween relative
 * to the current rotation, scale or position. Any other fromVector is applied first by a
 * zero-length tween, and the animation then runs to toVector. Yoyo rotation from zero is split
 * into three chained tweens, so the swing is centred on the starting angle.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TweenPlay : MonoBehaviour
{
    private enum TargetType
    {
        Rotation,
        Scale,
        Move,
        TextColor,
        TextFade
    }

    [SerializeField] private TargetType target;
    [SerializeField] private Vector3 fromVector;
    [SerializeField] private Vector3 toVector;
    [SerializeField] private float duration;
    [SerializeField] private Ease easetype;
    /// <summary>
    /// Passed to SetLoops, where -1 repeats without end; for yoyo rotation it also sets the number
    /// of swings.
    /// </summary>
    [SerializeField] private int looptime;
    [SerializeField] private LoopType looptype;

    void OnEnable()
    {
        // Any tween already on its target (the Text for text targets, else this transform) is
        // restarted instead of adding another, so repeated enabling never stacks tweens.
        Component tweenTarget = (target == TargetType.TextColor || target == TargetType.TextFade) ? (Component)GetComponent<Text>() : transform;
        if (DOTween.IsTweening(tweenTarget))
        {
            tweenTarget.DORestart();
            return;
        }

        switch (target)
        {
            case TargetType.Rotation:
                if (fromVector == Vector3.zero && looptype == LoopType.Yoyo && looptime != 1 && looptime != 0)
                {
                    // With toVector (0,0,30), duration 1 and looptime 3, the first tween turns -30
                    // over 0.5 s. The looping tween then swings +60 and back twice, reaching +30
                    // at 1.5 s and -30 at 2.5 s. The closing tween turns +30 from 2.5 s and ends
                    // at the start angle.
                    var halfduration = duration / 2f;
                    var fullSwing = 2 * toVector;
                    var swingCount = looptime - 1;
                    transform.DORotate(-toVector, halfduration).SetRelative().SetEase(easetype);

                    transform
                        .DORotate(fullSwing, duration, RotateMode.Fast)
                        .SetRelative()
                        .SetEase(easetype)
                        .SetLoops(swingCount, looptype)
                        .SetDelay(halfduration);

                    // An endless count has no end to return from. An odd swing count ends at
                    // +toVector and an even one at -toVector, and the sign of the divisor undoes
                    // either.
                    if (looptime != -1)
                        transform
                            .DORotate(fullSwing / (swingCount % 2 == 1 ? -2 : 2), halfduration)
                            .SetRelative()
                            .SetEase(easetype)
                            .SetDelay(duration * swingCount + halfduration);
                }
                else if (fromVector == Vector3.zero)
                {
                    // FastBeyond360 with a relative value lets a turn of (0,0,360) spin fully
                    // instead of producing no motion.
                    transform
                        .DORotate(toVector, duration, RotateMode.FastBeyond360)
                        .SetRelative()
                        .SetEase(easetype)
                        .SetLoops(looptime, looptype);
                }
                else
                {
                    // The zero-length tween snaps to fromVector before the animated tween starts
                    // from there.
                    transform.DORotate(fromVector, 0);
                    transform
                        .DORotate(toVector, duration, RotateMode.FastBeyond360)
                        .SetEase(easetype)
                        .SetLoops(looptime, looptype);
                }
                break;
            case TargetType.Scale:
                if (fromVector == Vector3.zero)
                {
                    // Scales per axis by factor: localScale (2,2,1) with toVector (0.5,0.5,1)
                    // tweens to (1,1,1).
                    transform
                    .DOScale(new Vector3(transform.localScale.x * toVector.x, transform.localScale.y * toVector.y, transform.localScale.z * toVector.z), duration)
                    .SetEase(easetype)
                    .SetLoops(looptime, looptype);
                }
                else
                {
                    transform.DOScale(fromVector, 0);
                    transform
                        .DOScale(toVector, duration)
                        .SetEase(easetype)
                        .SetLoops(looptime, looptype);
                }
                break;

            case TargetType.Move:
                if (fromVector == Vector3.zero)
                {
                    transform
                    .DOLocalMove(toVector, duration, false)
                    .SetEase(easetype)
                    .SetLoops(looptime, looptype)
                    .SetRelative();
                }
                else
                {
                    transform.DOLocalMove(fromVector, 0, false);
                    transform
                        .DOLocalMove(toVector, duration, false)
                        .SetEase(easetype)
                        .SetLoops(looptime, looptype);
                }
                break;

            case TargetType.TextColor:
                Text text = GetComponent<Text>();
                // x, y and z are read as r, g and b, and alpha is 1.
                text.DOColor(new Color(fromVector.x, fromVector.y, fromVector.z), 0);
                text.DOColor(new Color(toVector.x, toVector.y, toVector.z), duration)
                    .SetEase(easetype)
                    .SetLoops(looptime, looptype);
                break;

            case TargetType.TextFade:
                Text textFade = GetComponent<Text>();
                // Only x is used, as the alpha.
                textFade.DOFade(fromVector.x, 0);
                textFade.DOFade(toVector.x, duration)
                    .SetEase(easetype)
                    .SetLoops(looptime, looptype);
                break;
        }
    }
}
