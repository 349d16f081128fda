/*
 * Drives a progress indicator that follows the mouse, filling an image and showing a percentage
 * while a search runs. Start takes the first child as root and hides it. Begin, or the first
 * Searching call, shows the root and resets rate. Each later Searching call raises rate by
 * deltaTime spread over time seconds, and it returns false once an earlier call has reached 1.
 * Complete or Failure play an end animation whose callback hides the root. Complete also shortens
 * later searches to searchedSearchTime.
 */
using UnityEngine;
using SearchMapScenes.Data;

public class EffectSearching : PrefabRootObject
{
    GameObject mRoot;
    RectTransform mRectTransform;
    UnityEngine.UI.Image mImage;
    UnityEngine.UI.Text mText;
    Animator mAnimator;
    public float rate;
    public float time = 1f;
    public float searchedSearchTime = 0.25f;

    // Use this for initialization
    void Start()
    {
        mRoot =  transform.GetChild(0).gameObject;
        mImage = GetComponentInChildren<UnityEngine.UI.Image>();
        mText = GetComponentInChildren<UnityEngine.UI.Text>("TextRate");
        mRectTransform = mRoot.GetComponent<RectTransform>();
        mAnimator = mRoot.GetComponent<Animator>();
        mRoot.SetActive(false);
    }

    public bool Begin(float time)
    {
        this.time = time;
        rate = 0f;
        mRoot.SetActive(true);
        mAnimator.Play("normal");
        return _Searching(0f);
    }

    public bool Searching(float deltaTime)
    {
        // An inactive root means no search is running, so the call restarts with the current time
        // value and drops its own deltaTime.
        if (!mRoot.activeSelf) return Begin(time);
        return  _Searching(deltaTime);
    }

    bool _Searching(float deltaTime)
    {
        // マウスカーソルの位置に移動
        mRectTransform.position = Input.mousePosition;

        var isSearching = true;
        if (rate < 1f)
        {
            // Example: with time 2 and deltaTime 0.5, each call adds 0.25. The call that reaches 1
            // still reports true; only the following call reports false.
            rate += (1f/time) * deltaTime;
            if(1f <= rate)
            {
                rate = 1f;
            }
        }
        else
        {
            isSearching = false;
        }

        // F1 gives one decimal, so a rate of 0.25 shows as 25.0%.
        mText.text = (rate * 100f).ToString("F1") + "%";

        mImage.fillAmount = rate;

        return isSearching;
    }

    public void Complete()
    {
        GetComponentInChildren<UnityEngine.UI.Text>("TextComplete").text = m.GetMessage("SearchMap", "ScanComplete");

        main.animCtl.Play(this.mAnimator, "complete", () =>
        {
            mRoot.SetActive(false);
        });

        // Later restarts through Searching reuse this shorter duration, while a direct Begin call
        // overrides it.
        time = searchedSearchTime;

        // 再生
        if (SearchMap.settings != null)
        {
            var se = SearchMap.settings.se.searchCompleted;

            if (!string.IsNullOrEmpty(se))
            {
                main.seCtl.Play(se);
            }
        }
    }

    public void Failure()
    {
        // When no search is shown, nothing happens, so no cancel animation plays on an idle
        // indicator.
        if (mRoot.activeSelf)
        {
	        GetComponentInChildren<UnityEngine.UI.Text>("TextComplete").text = m.GetMessage("SearchMap", "ScanCancel");
	
	        main.animCtl.Play(this.mAnimator, "failure", () =>
		    {
		        mRoot.SetActive(false);
		    });
        }
    }
    /// <summary>
    /// Hides the indicator at once, without an end animation.
    /// </summary>
    public void Reset()
    {
        rate = 0f;
        mRoot.SetActive(false);
    }
}
