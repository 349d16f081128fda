/*
 * Shows a popup number for each value by reusing cached prefabs: one pool serves values of zero or
 * below, the other positive values. Entry spaces calls at least delayTime apart and takes the
 * oldest cached object. After the computed delay it activates the object and sets its text, then
 * starts the animation one frame later. Initialize must run before Entry.
 */
using UnityEngine;
using System;
using UniRx;
using TextFx;

public class PopupNumber {
  private float lastEntryTime;
  private PrefabCache prefabCacheDamage = new PrefabCache();
  private PrefabCache prefabCacheRepair = new PrefabCache();
  private float delayTime = 0.2f;

  public int entryCount { get; protected set; }

  public PopupNumber() {
  }
  
  public void Initialize(GameObject originalDamage, GameObject originalRepair, int cacheCount = 4) {
    prefabCacheDamage.InitializeFromElement(originalDamage.GetComponent<PrefabRootObject>(), cacheCount);
    prefabCacheRepair.InitializeFromElement(originalRepair.GetComponent<PrefabRootObject>(), cacheCount);
    entryCount = 0;
  }

  public void Entry(int value, Action onEntry = null) {

    float now = Time.time;
    float delta = now - lastEntryTime;
    if (delayTime <= delta) {
      delta = 0;
      lastEntryTime = now;
    } else {
      // Spacing example with delayTime 0.2: lastEntryTime is already queued ahead at 10.2 and a
      // call comes at 10.1, so delta is -0.1. The wait becomes 0.3 and lastEntryTime moves to
      // 10.4, one step after the previous popup rather than after now.
      delta = delayTime - delta;
      if (delta < 0) {
        delta = 0;
      }
      lastEntryTime += delayTime;
    }

    //最も古いキャラクターのゲームオブジェクトを取得してくるです
    PrefabRootObject prefab;
    if (value <= 0) {
      prefab = prefabCacheDamage.GetOldest();
    }
    else {
      prefab = prefabCacheRepair.GetOldest();
    }

    // Stays raised until the animation has started on the next frame, so a nonzero count means
    // popups are still scheduled.
    entryCount++;

    Observable.Timer(TimeSpan.FromSeconds(delta)).Subscribe(_=> {
      prefab.gameObject.SetActive(true);

      TextFxUGUI textFx = prefab.GetComponent<TextFxUGUI>();
      textFx.text = value.ToString();

      //アニメーションが始まらないフレームがあったので、ダメ押しで１フレーム待ってみる
      Observable.NextFrame().Subscribe(__=>{
        textFx.AnimationManager.PlayAnimation(0, 0);

        main.TryAction(onEntry);
        entryCount--;
      }).AddTo(prefab.gameObject);

    }).AddTo(prefab.gameObject);
  }
}
