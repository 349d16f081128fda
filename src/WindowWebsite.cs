/*
 * Wires three buttons while the scene prepares and finishes without waiting. Two buttons start
 * coroutines that open external pages, and the close button jumps back to the Title scene with a
 * white-out transition.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UniRx;

public class WindowWebsite : SceneBase {
  public override IEnumerator PrepareAsync() {

    WindowSetting.setButtonOnClick(GetComponentInChildren<Button>("button_Wwaitofficial"), WindowSetting.SePattern.Decide, () =>  {
      m.OpenOfficial().ToObservable().StartAsCoroutine();
    });

    WindowSetting.setButtonOnClick(GetComponentInChildren<Button>("button_Wwaittwitter"), WindowSetting.SePattern.Decide, () =>  {
      m.OpenTwitter().ToObservable().StartAsCoroutine();
    });


    var close = GetComponentInChildren<Button>("button_Wfooterclose");
    WindowSetting.setButtonOnClick(close, WindowSetting.SePattern.Conf, () => {
      // Subscribe is required to start the jump.
      main.sceneCtl.Jump(this, "Title", null, SceneCtl.Effect.WhiteOut).Subscribe();
    });

    yield break;
  }
}
