/*
 * Plays a particle effect at the mouse position while the left button is held. A press restarts
 * the effect and records the time. After release or StopContinue it keeps playing until
 * mMinPlayTime has passed since the press. The object follows the pointer while the button is held
 * or the effect plays.
 */
using UnityEngine;

public class ParticleTouch : MonoBehaviour
{
	public Camera camera;

	public bool isEmit = true;

	ParticleSystem mDefaultParticle;
	ParticleSystem mParticle;

	bool mMouseDown = false;
	float mMouseDownTime = 0;

	float mMinPlayTime = 0.2f;

	// Use this for initialization
	void Start ()
	{
		this.mParticle = GetComponent<ParticleSystem>();
		this.mDefaultParticle = this.mParticle;
		if (this.camera == null) camera = Camera.main;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// マウスがクリックされたら再生
		if (this.isEmit && Input.GetMouseButtonDown(0))
		{
			// Stopping first makes a press during playback restart the effect from its start.
			if (this.mParticle.isPlaying)
			{
				this.mParticle.Stop();
			}
			this.mParticle.Play();
			this.mMouseDown = true;
			this.mMouseDownTime = Time.realtimeSinceStartup;
		}

		// マウスが話されたら中断
		if (Input.GetMouseButtonUp(0))
		{
			this.mMouseDown = false;
		}

		// 最低時間を経過していて、
		// 再生中だったら、停止
		if (this.mMouseDown == false)
		{
			if (this.mParticle.isPlaying)
			{
				// Real time since startup is used, so the 0.2 s minimum is not affected by the
				// game's time scale.
				if (this.mMouseDownTime + this.mMinPlayTime <= Time.realtimeSinceStartup)
				{
					this.mParticle.Stop();
				}
			}
		}

		// マウスがクリックされている間か
		// 再生中は座標更新
		if ((this.mMouseDown == true) || this.mParticle.isPlaying)
		{
			Vector3 mousePos = Input.mousePosition;
			Vector3 pos = this.camera.ScreenToWorldPoint(mousePos);
			// z is zeroed after conversion, placing the effect on the z = 0 plane.
			pos.z = 0;
			this.transform.position = pos;
		}
	}

	public void StopContinue()
	{
		this.mMouseDown = false;
	}

	public void Clear()
	{
		if (this.mParticle != null)
		{
			this.mParticle.Clear();
		}
	}

	public void SetActive(bool active)
	{
		this.mParticle.gameObject.SetActive(active);
	}
}
