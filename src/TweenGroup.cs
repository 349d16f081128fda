/*
 * Scales time for a tree of groups: each group's speed is its parent's speed times its own
 * localSpeed, and TweenFloat tweens, Interval and Wait all run at that speed. time starts at the
 * real time since startup and advances only when Update is called.
 */
using UnityEngine;
using System;
using UniRx;
using System.Collections;
using System.Collections.Generic;

public class TweenGroup{
  public ReactiveProperty<TweenGroup> parent = new ReactiveProperty<TweenGroup>();

  public TweenGroup(TweenGroup parent = null) {
    this.parent.Value = parent;
    Reset();
  }
  public float time{ get; protected set; }
  public void Reset() {
    time = Time.realtimeSinceStartup;
  }
  public void Update(float deltaTime) {
    time += deltaTime * speed.Value;
  }

  TweenFloat mLocalSpeed;
  public TweenFloat localSpeed { 
    get {
      if (mLocalSpeed == null) {
        mLocalSpeed = new TweenFloat();
        mLocalSpeed.Value = 1;
      }
      return mLocalSpeed;
    }
  }
  ReadOnlyReactiveProperty<float> mSpeed;
  public ReadOnlyReactiveProperty<float> speed {
    get {
      if (mSpeed == null) {
        // Example: a parent effective speed of 2 with a localSpeed of 0.5 gives 1. A missing
        // parent counts as 1. The parent's speed is followed as it changes.
        mSpeed =
          parent.Select(a => (a == null ? Observable.Return(1f) : a.speed)).Switch()
          .ToReadOnlyReactiveProperty()
          .CombineLatest(localSpeed, (a, b) => a * b)
          .ToReadOnlyReactiveProperty();
      }
      return mSpeed;
    }
  }

  public IObservable<long> Interval(float second) {
    return Observable.FromCoroutine<long>(observer => IntervalObserver(observer, second));
  }
  public IEnumerator IntervalObserver(IObserver<long> observer, float second) {
    var counter = 0L;
    var tweenFloat = new TweenFloat(this);
    // Each period animates a TweenFloat of this group from second down to 0 and emits the next
    // counter once it ends; the sequence never completes by itself.
    while (true) {
      var complete = false;
      tweenFloat.Value = second;
      tweenFloat.To(0, second).OnComplete(() => complete = true);
      while (!complete) {
        yield return null;
      }
      observer.OnNext(counter++);
    }
  }

  public IObservable<float> Wait(float second) {
    return Observable.FromCoroutine<float>(observer => WaitObserver(observer, second));
  }
  public IEnumerator WaitObserver(IObserver<float> observer, float second) {
    var oldTime = Time.realtimeSinceStartup;
    var remain = second;
    while (0 < remain) {
      observer.OnNext(remain);

      yield return null;

      var time = Time.realtimeSinceStartup;
      // Real elapsed time is scaled by speed and capped at Time.maximumDeltaTime; example: second
      // 1 at speed 2 loses 0.2 over a 0.1 s frame. A second of 0 or less completes at once after
      // emitting second.
      var dtime = (time - oldTime) * speed.Value;
      oldTime = time;

      if (Time.maximumDeltaTime < dtime) {
        dtime = Time.maximumDeltaTime;
      }

      if (remain < dtime) {
        remain = 0;
      }else{
        remain -= dtime;
      }
    }
    observer.OnNext(second);
    observer.OnCompleted();
  }
}
