/*
 * Shows an effect object while any holder keeps it busy, and hides it a short time after the last
 * holder lets go. Entry registers an effect and hides it. Busy shows the effect, resets its timer
 * to defaultActiveTime and returns a handle that adds one reference; disposing the handle removes
 * that reference. The controller's Update ticks every effect, and each effect counts its timer
 * down only while it has no references, so with 0.8 seconds the effect hides about 0.8 seconds
 * after the last release.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BusyEffectCtl
{
    public class BusyEffect
    {
	    public GameObject effect;
	    public int referenceCount;
	
	    public float activeTime;

		public bool isBusy { get { return 0 < referenceCount; } }

	    public BusyHandle Busy()
	    {
		    // A zero timer means the effect is hidden; any other value means it is shown, and only
		    // its timer is renewed.
		    if( 0.0f == activeTime ) {
			    effect.SetActive(true);
		    }
		
		    activeTime = defaultActiveTime;
            return new BusyHandle(this) { busy = true };
	    }
	
	    public void Update()
	    {
		    if( 0 < referenceCount ) {
			    return;
		    }
		
		    if( 0 < activeTime ) {
			    activeTime -= Time.deltaTime;
			    // Hidden only once the timer drops below zero; it is then held at zero so the next
			    // Busy shows it again.
			    if( activeTime < 0.0f ) {
				    activeTime = 0;
				    effect.SetActive(false);
			    }
		    }
	    }
    }

    public class BusyHandle : System.IDisposable
    {
        public BusyEffect busyEffect { get; set; }

        public BusyHandle(BusyEffect busyEffect)
        {
            this.busyEffect = busyEffect;
        }

        private bool mBusy;
        public bool busy
        {
            get { return mBusy; }
            set
            {
                // Repeated sets of the same value are ignored, so disposing a handle twice removes
                // only one reference.
                if (mBusy == value)
                {
                    return;
                }
                if (value)
                {
                    busyEffect.referenceCount++;
                }
                else
                {
                    busyEffect.referenceCount--;
                }
                mBusy = value;
            }
        }

        public void Dispose()
        {
            busy = false;
        }
    }

    private const float defaultActiveTime = 0.8f;
    private List<BusyEffect> mBusyEffectList = new List<BusyEffect>();

	public BusyEffect Entry(GameObject effect)
	{
		var busyEffect = new BusyEffect();
		busyEffect.effect = effect;
		
		effect.SetActive(false);
		
		mBusyEffectList.Add(busyEffect);
		
		return busyEffect;
	}
	
	public void Update()
	{
		for( int i = 0; i < mBusyEffectList.Count; i ++ ) {
			mBusyEffectList[i].Update();
		}
	}
}
