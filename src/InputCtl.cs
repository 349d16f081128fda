/*
 * Detects the frame on which the touch count rises to a required number.
 */
using UnityEngine;

public class InputCtl
{
	public InputCtl()
	{
	}

	public int oldTouchCount { get; protected set; }
	public int touchCount { get { return Input.touchCount; } }

	public static bool isTouchDevice { get { return true; } }

	void Start()
	{
	}

	// 毎フレームの最後に呼んでほしい処理
	public void LateUpdate()
	{
		oldTouchCount = Input.touchCount;
	}

    // 現在のタッチ数
    // 前フレームで必要数より少なかった
	public bool TouchFingerTrigger(int count)
	{
		// With count 2, going from one finger to two or three returns true on that frame only;
		// staying at two does not.
		if( oldTouchCount < count && count <= touchCount )
		{
			return true;
		}
		return false;
	}
}
