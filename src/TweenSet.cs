/*
 * Builds DOTween tweens on its own GameObject from Inspector settings. Each tween is a transform
 * motion, a punch, a shake, or a color, fade or fill change on a Text, SpriteRenderer, Image or
 * CanvasGroup. OnEnable, OnDisable and AddTween each run SetTween, but only the one whose trigger
 * matches eventState does anything. Every tween takes this component as its id, so SetTween can
 * find, restart or kill the whole group at once. fromVector and toVector are read differently for
 * each target, as the cases in SetTween show.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TweenSet : MonoBehaviour
{
    //TweenTargetType
    private enum TargetType
    {
        //Transform type
        Rotation,
        Scale,
        Move,
        Jump,

        //Punch
        PunchTzP0R1S2,
        //p0 position
        //p1 rotation
        //p2 scale
        //others- punch
        //others- vibrato
        //others- elasticity

        //Shake
        ShakeTyP0R1S2,
        //p0 position
        //p1 rotation
        //p2 scale
        //others- randomness


        //Reference type
        TextColor,
        TextFade,
        SpriteColor,
        SpriteFade,
        ImageColor,
        ImageFade,
        ImageFillAmount,
        CanvasGroupFade,
    }
    /// <summary>
    /// Chooses which entry point builds the tweens: the OnEnable message, the OnDisable message, or
    /// an outside call to AddTween.
    /// </summary>
    private enum EventState
    {
        OnEnable, OnDisable, Add,
    }
    [SerializeField]
    EventState eventState;
    [SerializeField]
    TargetType target;
    /// <summary>
    /// Start value. A zero vector makes Rotation and Move relative to the current value and makes
    /// Scale a multiple of the current scale. For Jump, x is the jump power; for Punch it is the
    /// punch vector; for Shake, x is the strength; for colors, x, y and z are red, green and blue;
    /// for fades and fill, only x is used.
    /// </summary>
    [SerializeField]
    Vector3 fromVector;
    /// <summary>
    /// End value. For Jump, x is the jump count. For Punch and Shake, x is the vibrato and y is the
    /// elasticity or randomness, and z, cut to an int, picks position (0), rotation (1) or scale
    /// (2).
    /// </summary>
    [SerializeField]
    Vector3 toVector;
    [SerializeField]
    float duration;
    [SerializeField]
    Ease easetype;
    /// <summary>
    /// Passed to SetLoops on the main tween; the Rotation branch treats 0 and 1 as a single pass.
    /// </summary>
    [SerializeField]
    int looptime;
    [SerializeField]
    LoopType looptype;

    /// <summary>
    /// Public, so it can also be called directly, which skips the eventState check made in the
    /// three entry points.
    /// </summary>
    public void SetTween()
    {
        // Restart only when tweens under this id still exist and the trigger is OnEnable. Any
        // other trigger rebuilds the tweens from the current settings. The id is this component,
        // so objects that share a name keep their own tweens.
        if (DOTween.IsTweening(this) && eventState.Equals(EventState.OnEnable))
        {
            DOTween.Restart(this);
        }
        else
        {
            // Kills earlier tweens with this id so they don't run alongside the new ones.
            if (DOTween.IsTweening(this))
            {
                DOTween.Kill(this);
            }
            switch (target)
            {
                case TargetType.Rotation:
                    // Yoyo swing around the current rotation when looptime is neither 0 nor 1
                    // (one pass). It swings half out, loops full swings, then returns half.
                    // Example: toVector (0,0,30), duration 1, looptime 3: -30 over 0.5s, then two
                    // yoyo loops of +60 and -60, then +30 at 2.5s, ending at the start angle.
                    if (fromVector == Vector3.zero && looptype == LoopType.Yoyo && looptime != 1 && looptime != 0)
                    {
                        float halfduration = duration / 2;
                        Vector3 fullSwing = 2 * toVector;
                        int swingCount = (looptime - 1);
                        // The first half swing carries the id too, so Kill and Restart reach it.
                        transform.DORotate(-toVector, halfduration).SetRelative().SetEase(easetype).SetId(this);

                        transform.DORotate(fullSwing, duration).SetRelative().SetEase(easetype).SetLoops(swingCount, looptype).SetDelay(halfduration).SetId(this);

                        if (looptime != -1)
                        {
                            // With an odd swing count the loops end on the far side, so the
                            // closing half swing is reversed. Example: toVector (0,0,30), looptime
                            // 2: -30, one +60 swing ending at +30, then -30 back to the start.
                            // This step is skipped when looptime is -1.
                            transform.DORotate(fullSwing / ((swingCount % 2 == 1) ? -2 : 2), halfduration).SetRelative().SetEase(easetype).SetDelay(duration * swingCount + halfduration).SetId(this);//final
                        }
                    }
                    else if (fromVector == Vector3.zero)
                    {
                        // Relative rotation by toVector; FastBeyond360 keeps angles above 360 as
                        // whole turns instead of taking the shortest path.
                        transform.DORotate(toVector, duration, RotateMode.FastBeyond360).SetRelative().SetEase(easetype).SetLoops(looptime, looptype).SetId(this);
                    }
                    else
                    {
                        // A zero-duration tween sets the start rotation; it carries the id so that
                        // Kill and Restart include it.
                        transform.DORotate(fromVector, 0).SetId(this);
                        transform.DORotate(toVector, duration, RotateMode.FastBeyond360).SetEase(easetype).SetLoops(looptime, looptype).SetId(this);

                    }
                    break;
                case TargetType.Scale:
                    if (fromVector == Vector3.zero)
                    {
                        // Target is the current local scale times toVector, axis by axis, read
                        // when the tween is built. Example: localScale (2,2,1) and toVector
                        // (1.5,1.5,1) give (3,3,1).
                        transform.DOScale(new Vector3(transform.localScale.x * toVector.x, transform.localScale.y * toVector.y, transform.localScale.z * toVector.z), duration).SetEase(easetype).SetLoops(looptime, looptype).SetId(this);
                    }
                    else
                    {
                        transform.DOScale(fromVector, 0).SetId(this);
                        transform.DOScale(toVector, duration).SetEase(easetype).SetLoops(looptime, looptype).SetId(this);
                    }
                    break;
                case TargetType.Move:
                    if (fromVector == Vector3.zero)
                    {
                        // SetRelative turns toVector into an offset from the current local
                        // position.
                        transform.DOLocalMove(toVector, duration).SetEase(easetype).SetLoops(looptime, looptype).SetRelative().SetId(this);
                    }
                    else
                    {
                        transform.DOLocalMove(fromVector, 0).SetId(this);
                        transform.DOLocalMove(toVector, duration).SetEase(easetype).SetLoops(looptime, looptype).SetId(this);
                    }
                    break;
                case TargetType.Jump:
                    // Jumps in place: the zero end point is relative, so the object lands where it
                    // started. fromVector.x is the jump power, and toVector.x, cut to an int, is
                    // the number of jumps.
                    transform.DOJump(Vector3.zero, fromVector.x, (int)toVector.x, duration)
                        .SetRelative()
                        .SetEase(easetype).SetLoops(looptime, looptype).SetId(this);
                    break;
                case TargetType.PunchTzP0R1S2:
                    // Values outside 0 to 2 match no case and create no tween; for example, 1.9 is
                    // cut to 1 and gives a rotation punch.
                    switch ((int)toVector.z)
                    {
                        case 0://>position
                            // fromVector is the punch direction and size, toVector.x the vibrato,
                            // and toVector.y the elasticity.
                            transform.DOPunchPosition(
                                fromVector, duration, (int)toVector.x, toVector.y)
                                .SetRelative()
                                .SetEase(easetype).SetLoops(looptime, looptype).SetId(this);
                            break;
                        case 1://>rotation
                            transform.DOPunchRotation(
                                fromVector, duration, (int)toVector.x, toVector.y)
                                .SetRelative()
                                .SetEase(easetype).SetLoops(looptime, looptype).SetId(this);
                            break;
                        case 2://>scale
                            transform.DOPunchScale(
                                fromVector, duration, (int)toVector.x, toVector.y)
                                .SetRelative()
                                .SetEase(easetype).SetLoops(looptime, looptype).SetId(this);
                            break;
                    }
                    break;
                case TargetType.ShakeTyP0R1S2:
                    switch ((int)toVector.z)
                    {
                        case 0://>position
                            // fromVector.x is one strength for all axes, toVector.x the vibrato
                            // and toVector.y the randomness; the two flags turn snapping off and
                            // fade-out on.
                            transform.DOShakePosition(
                                duration, fromVector.x,
                                (int)toVector.x, toVector.y, false, true)
                                .SetRelative()
                                .SetEase(easetype).SetLoops(looptime, looptype).SetId(this);
                            break;
                        case 1://>rotation
                            // The last flag turns fade-out on, so the shake dies down over the
                            // duration.
                            transform.DOShakeRotation(
                                duration, fromVector.x,
                                (int)toVector.x, toVector.y, true)
                                .SetRelative()
                                .SetEase(easetype).SetLoops(looptime, looptype).SetId(this);
                            break;
                        case 2://>scale
                            transform.DOShakeScale(
                                duration, fromVector.x,
                                (int)toVector.x, toVector.y, true)
                                .SetRelative()
                                .SetEase(easetype).SetLoops(looptime, looptype).SetId(this);
                            break;
                    }
                    break;
                case TargetType.TextColor:
                    // Needs a Text on the same GameObject. Color(r, g, b) sets alpha to 1, so both
                    // tweens also set full opacity.
                    Text text = GetComponent<Text>();
                    text.DOColor(new Color(fromVector.x, fromVector.y, fromVector.z), 0).SetId(this);
                    text.DOColor(new Color(toVector.x, toVector.y, toVector.z), duration).SetEase(easetype).SetLoops(looptime, looptype).SetId(this);
                    break;
                case TargetType.TextFade:
                    Text textFade = GetComponent<Text>();
                    // Only x is used, as the alpha value.
                    textFade.DOFade(fromVector.x, 0).SetId(this);
                    textFade.DOFade(toVector.x, duration).SetEase(easetype).SetLoops(looptime, looptype).SetId(this);
                    break;
                case TargetType.SpriteColor:
                    // Needs a SpriteRenderer on this GameObject; as with Text, both colors have
                    // alpha 1.
                    SpriteRenderer renderer = GetComponent<SpriteRenderer>();
                    renderer.DOColor(new Color(fromVector.x, fromVector.y, fromVector.z), 0).SetId(this);
                    renderer.DOColor(new Color(toVector.x, toVector.y, toVector.z),
                        duration).SetEase(easetype).SetLoops(looptime, looptype).SetId(this);
                    break;
                case TargetType.SpriteFade:
                    SpriteRenderer spriteFade = GetComponent<SpriteRenderer>();
                    spriteFade.DOFade(fromVector.x, 0).SetId(this);
                    spriteFade.DOFade(toVector.x,
                        duration).SetEase(easetype).SetLoops(looptime, looptype).SetId(this);
                    break;
                case TargetType.ImageColor:
                    // Needs an Image on this GameObject; both colors have alpha 1 here as well.
                    Image image = GetComponent<Image>();
                    image.DOColor(new Color(fromVector.x, fromVector.y, fromVector.z), 0).SetId(this);
                    image.DOColor(new Color(toVector.x, toVector.y, toVector.z),
                        duration).SetEase(easetype).SetLoops(looptime, looptype).SetId(this);
                    break;
                case TargetType.ImageFade:
                    Image imageFade = GetComponent<Image>();
                    imageFade.DOFade(fromVector.x, 0).SetId(this);
                    imageFade.DOFade(toVector.x,
                        duration).SetEase(easetype).SetLoops(looptime, looptype).SetId(this);
                    break;
                case TargetType.ImageFillAmount:
                    Image imageFill = GetComponent<Image>();
                    // The fill amount comes from x alone: it is first set to fromVector.x, then
                    // tweened to toVector.x.
                    imageFill.DOFillAmount(fromVector.x, 0).SetId(this);
                    imageFill.DOFillAmount(toVector.x, duration).SetEase(easetype).SetLoops(looptime, looptype).SetId(this);
                    break;
                case TargetType.CanvasGroupFade:
                    // Needs a CanvasGroup on this GameObject; its alpha fades the group together
                    // with its children.
                    CanvasGroup group = GetComponent<CanvasGroup>();
                    group.DOFade(fromVector.x, 0).SetId(this);
                    group.DOFade(toVector.x,
                        duration).SetEase(easetype).SetLoops(looptime, looptype).SetId(this);
                    break;
            }
        }

    }

    /// <summary>
    /// With the OnEnable trigger, every enable after the first restarts the existing tweens rather
    /// than building new ones.
    /// </summary>
    void OnEnable()
    {
        if (eventState.Equals(EventState.OnEnable))
        {
            SetTween();
        }
    }
    /// <summary>
    /// With the OnDisable trigger, the tweens are killed and rebuilt on each disable.
    /// </summary>
    void OnDisable()
    {
        if (eventState.Equals(EventState.OnDisable))
        {
            SetTween();
        }
    }
    /// <summary>
    /// Entry point for outside callers such as UI events. It does nothing unless eventState is Add,
    /// and each call kills and rebuilds the tweens.
    /// </summary>
    public void AddTween()
    {
        if (eventState.Equals(EventState.Add))
        {
            SetTween();
        }
    }
}
