/*
 * Turns a press and drag on the search map's event trigger into a move direction. In
 * FlickAndButton mode, pointer down records the start point and asks the menu to begin a move,
 * then direction selection. If the pointer is still down once selection is ready, BeginFlick polls
 * the pointer every frame, limits the direction to the movable bit mask, highlights it and tweens
 * the main camera toward that direction's offset. Pointer up then pushes the direction, or resets
 * the camera and may cancel. In ButtonOnly mode both handlers return at once.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.EventSystems;
using UniRx;
using TextFx;
using DG.Tweening;

namespace SearchMapScenes {
  public class FlickMove {
    private static readonly float cameraMoveRange = 0.1f;
    private static readonly float cameraMoveTime = 0.4f;

    public Mode mode {
      get {
        return mMode;
      }
      set {
        if (mMode != value) {
          mMode = value;
        }
      }
    }
    public enum Mode {
      ButtonOnly,
      FlickAndButton
    }
    Mode mMode;

    public SearchMap.Direction direction { get; protected set; }

    SearchMap.Direction validDirection;

    SearchMapMenu menuScene;
    EventTrigger eventTrigger;

    Vector2 touchStartPosition;
    IDisposable updateObserver;

    EventTrigger.Entry entryPointerDown;
    EventTrigger.Entry entryPointerUp;

    bool isPointerDown;
    bool isFlicking;

    TweenFloat camera_x = new TweenFloat();
    TweenFloat camera_size = new TweenFloat();
    
    /// <summary>
    /// Each x is the camera's local x and each y its orthographic size. Up narrows the view
    /// slightly to 6.3 and Down widens it to 6.5. The Unable entry lets the camera tween back while
    /// a flick is still held.
    /// </summary>
    readonly Dictionary<SearchMap.Direction, Vector2> cameraOffsetDict = new Dictionary<SearchMap.Direction, Vector2>() {
      { SearchMap.Direction.Unable, new Vector2(0, 6.4f)},
      { SearchMap.Direction.Up,     new Vector2(0, 6.3f)},
      { SearchMap.Direction.Down,   new Vector2(0, 6.5f)},
      { SearchMap.Direction.Right,  new Vector2( cameraMoveRange, 6.4f)},
      { SearchMap.Direction.Left,   new Vector2(-cameraMoveRange, 6.4f)},
    };

    /// <summary>
    /// Reference resolution that touch positions are scaled into, so thresholds such as the 32-unit
    /// dead zone do not depend on the device.
    /// </summary>
    readonly int baseWidth = 720;
    readonly int baseHeight = 1280;
    float touchOffsetX;

    public FlickMove(SearchMapMenu menuScene, EventTrigger eventTrigger) {
      this.menuScene = menuScene;
      direction = SearchMap.Direction.Unable;
      this.eventTrigger = eventTrigger;
        
      entryPointerDown = new EventTrigger.Entry();
      entryPointerDown.eventID = EventTriggerType.PointerDown;
      entryPointerDown.callback.AddListener((BaseEventData ed)=>{
        if (mode != Mode.FlickAndButton) {
          return;
        }
        if (!menuScene.toggleMove.interactable) {
          return;
        }
        touchStartPosition = GetTouchPosition();
        direction = SearchMap.Direction.Unable;
        validDirection = direction;
        isPointerDown = true;
        // The callbacks may complete after the finger has lifted. In that case the release point
        // is judged once below, instead of starting a per-frame flick.
        menuScene.StartMove((bool isCancel)=>{
          if (!isCancel) {
            menuScene.SelectToggleMove();
            menuScene.StartSelectMoveDirection((_isCancel, movableBits)=>{
              if (!_isCancel) {
                if (isPointerDown) {
                  BeginFlick(movableBits);
                }
                else {
                  var touchPosition = GetTouchPosition();
                  var dir = GetDirection(touchPosition);
                  // Bit n of movableBits allows the direction whose enum value is n. For example,
                  // 0b0101 allows values 0 and 2 only.
                  if ((movableBits & (1 << (int)dir)) == 0) {
                    dir = SearchMap.Direction.Unable;
                  }
                  if (dir != SearchMap.Direction.Unable) {
                    menuScene.PushMoveButton(dir); //方向ボタンからはみ出したところでタッチを終える場合もあるので、ここでプッシュ
                  }
                  else {
                    ResetCameraPosition();
                  }
                }
              }
            });
          }
        });
      });
      eventTrigger.triggers.Add(entryPointerDown);

      entryPointerUp = new EventTrigger.Entry();
      entryPointerUp.eventID = EventTriggerType.PointerUp;
      entryPointerUp.callback.AddListener((BaseEventData ed)=>{
        if (mode != Mode.FlickAndButton) {
          return;
        }
        EndFlick();
      });
      eventTrigger.triggers.Add(entryPointerUp);
    }

    void ResetCameraPosition() {
      SetCameraPosition(0, SearchMap.defaultCameraSize);
    }

    void SetCameraPosition(float x, float size) {
      var cameraLocalPosition = m.instance.mainCamera.transform.localPosition;
      cameraLocalPosition.x = x;
      cameraLocalPosition.y = 0;
      m.instance.mainCamera.transform.localPosition = cameraLocalPosition;
      m.instance.mainCamera.orthographicSize = size;
    }

    void BeginFlick(int movableBits) {
      // Disposes any earlier poll first, so only one per-frame subscription ever drives the
      // camera.
      if (updateObserver != null) {
        updateObserver.Dispose();
        updateObserver = null;
      }

      camera_x.Value = 0;
      camera_size.Value = SearchMap.defaultCameraSize;

      updateObserver = Observable.EveryUpdate().Subscribe(_=>{
        
        var touchPosition = GetTouchPosition();
        var _direction = GetDirection(touchPosition);
        if (_direction != SearchMap.Direction.Unable) {
          if ((movableBits & (1 << (int)_direction)) == 0) {
            _direction = SearchMap.Direction.Unable;
          }
        }

        // Tweens are retargeted only when the direction changes; restarting them every frame would
        // keep them at their start value.
        if (direction != _direction) {
          direction = _direction;

          if (_direction != SearchMap.Direction.Unable) {
            validDirection = _direction;
          }

          menuScene.SelectMoveDirection(direction);

          var target = cameraOffsetDict[direction];
          camera_x.To(target.x, cameraMoveTime).SetEase(Ease.InOutQuad);
          camera_size.To(target.y, cameraMoveTime).SetEase(Ease.InOutQuad);
        }

        // Applies the tweened values every frame, whether or not the direction changed.
        SetCameraPosition(camera_x.Value, camera_size.Value);

      }).AddTo(menuScene);

      isFlicking = true;
    }

    void EndFlick() {

      isPointerDown = false;
      // A release with no flick running only clears isPointerDown, which the direction-selection
      // callback checks.
      if (!isFlicking) {
        return;
      }
      isFlicking = false;

      if (updateObserver != null) {
        updateObserver.Dispose();
        updateObserver = null;
      }

      // A direction held at release is pushed. If the finger ended in the dead zone after having
      // shown a valid direction, the move is cancelled unless Adv.isHighLighting is set. A drag
      // that never left the dead zone keeps the selection open.
      if (direction != SearchMap.Direction.Unable) {
        menuScene.PushMoveButton(direction);
      }
      else {
        ResetCameraPosition();
        if (validDirection != SearchMap.Direction.Unable) {
          if (!Adv.isHighLighting) {
            menuScene.CancelMove();
          }
        }
      }
    }
    
    /// <summary>
    /// Fits the reference area to the screen height and centres it horizontally. On a 1440x1920
    /// screen, width is 1920*720/1280 = 1080 and the offset is 180, so pixel x 180 maps to 0. The
    /// integer product is divided before scaling.
    /// </summary>
    Vector2 GetTouchPosition() {
      var height = Screen.height;
      var width = height * baseWidth / baseHeight;
      touchOffsetX = (Screen.width - width) * 0.5f;

      var x = (Input.mousePosition.x - touchOffsetX) * baseWidth  / width;
      var y = Input.mousePosition.y * baseHeight / height;
      
      return new Vector2(x, y);
    }

    SearchMap.Direction GetDirection(Vector2 touchPosition) {

      // y grows upward from the screen bottom, so touches in the upper half (y of 640 or more)
      // never yield a direction.
      if (baseHeight * 0.5f <= touchPosition.y) {
        return SearchMap.Direction.Unable;
      }

      var total = touchPosition - touchStartPosition;

      //動いた量が小さいなら判定しない
      var judgeTotal = 32f;
      // Dead zone of 32 reference units: a drag of (20, 20) has sqrMagnitude 800, below 1024, and
      // gives Unable.
      if (total.sqrMagnitude < judgeTotal * judgeTotal) {
        return SearchMap.Direction.Unable;
      }

      //x軸の動いた量が y軸以上なら x軸、それ以外なら y軸
      if (Mathf.Abs(total.x) < Mathf.Abs(total.y)) {
        //y軸の動いた量が 0未満なら 下、それ以外なら 上
        return total.y < 0 ? SearchMap.Direction.Down : SearchMap.Direction.Up;
      }
      else {
        //x軸の動いた量が 0未満なら 左、それ以外なら 右
        return total.x < 0 ? SearchMap.Direction.Left : SearchMap.Direction.Right;
      }

    }

  }
}
