/*
 * Float reactive property that can animate toward a target with DOTween, running at the speed of
 * its TweenGroup. Setting Value directly stops any running tween, while To starts one; OnComplete,
 * SetLoops and SetEase act on that tween, so they only take effect when called after To. Each
 * tween step pushes the new value to subscribers and to onUpdate.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UniRx;
using System.Collections.Generic;

public class TweenFloat : ReactiveProperty<float>
{
  public string name = string.Empty;
  public TweenGroup group;

  public TweenFloat(TweenGroup group = null) {
    if (group == null) {
      group = new TweenGroup(null);
    }
    this.group = group;
  }

  protected override void Dispose(bool disposing)
  {
    if (mTween != null) {
      mTween.Kill(false);
      mTween = null;
    }
    group = null;
    base.Dispose(disposing);
  }

  Tweener mTween;
  public bool isTweening{ get { return mTween != null; } }
  public new float Value{
    get { return base.Value; }
    set {
      KillTween();
      if (base.Value != value) {
        base.Value = value;
        OnUpdate();
      }
    }
  }

  void KillTween() {
    if (mTween != null) {
      mTween.Kill(false);
      mTween = null;
    }
  }

  /// <summary>
  /// Reads the group's effective speed but writes its localSpeed; example: with the group's parent
  /// at speed 3, setting speed to 2 reads back 6.
  /// </summary>
  public float speed { get { return group.speed.Value; } set { group.localSpeed.Value = value; } }

  public TweenFloat To(float target, float duration, Ease ease = Ease.Linear) {
    if (duration != 0) {
      KillTween();
      // The setter writes base.Value, not Value, because Value's setter would kill this same
      // tween.
      mTween = DOTween.To(() => Value, a => base.Value = a, target, duration)
      .SetEase(ease).OnUpdate(OnUpdate).OnComplete(OnComplete);
      mTween.timeScale = speed;
    }else{
      Value = target;
    }
    return this;
  }

  public IObservable<float> ToObservable(float target, float duration, Ease ease = Ease.Linear) {
    return Observable.FromCoroutine<float>(observer => ToObserver(observer, target, duration, ease));
  }

  System.Collections.IEnumerator ToObserver(IObserver<float> observer, float target, float dulation, Ease ease) {
    // A zero duration sets the target at once and starts no tween, so there is nothing to wait for.
    var complete = (dulation == 0);
    To(target, dulation, ease).OnComplete(() => complete = true);
    do{
      // Each pass emits the value, then waits frame by frame until it changes or the tween ends.
      var oldValue = Value;
      observer.OnNext(Value);
      while (oldValue == Value && !complete) {
        yield return null;
      }
    }while (!complete);
    observer.OnCompleted();
  }

	/// <summary>
	/// "-1" is infinity.
	/// </summary>
  public Tween SetLoops(int loopCount) {
    if (mTween == null) return null;
    return mTween.SetLoops(loopCount);
  }

  public Tween SetEase(Ease ease) {
    if (mTween == null) return null;
    return mTween.SetEase(ease);
  }

  public void Complete() {
    if (mTween == null) return;
    mTween.Complete();
    mTween = null;
  }

  public void OnUpdate() {
    if (mTween != null) {
      // Speed is copied into timeScale on every step, so a group speed change takes effect during
      // the tween.
      mTween.timeScale = speed;
    }
    if (onUpdate != null) onUpdate(Value);
  }

  void OnComplete() {
    if (mTween != null) {
      mTween = null;
    }
    if (onComplete != null) {
      // The callback is cleared before it runs, so it fires once and may register a new one.
      var callback = onComplete;
      onComplete = null;
      callback();
    }
  }

  Action onComplete;
  public TweenFloat OnComplete(Action action) {
    if (mTween != null) {
      onComplete = action;
    }

    return this;
  }

  public TweenFloat OnKill(Action action) {
    mTween.OnKill(() => action());
    return this;
  }

  public event Action<float> onUpdate;

  public static implicit operator float(TweenFloat i) {
    return i.Value;
  }

}
