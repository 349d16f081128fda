/*
 * Shows a page in a native web view below a header bar that holds back, forward and close buttons.
 * OpenUrlAsync is a coroutine: it locks the event system, creates the WebViewObject and loads the
 * URL. It then waits for the load callback, waits again until the close button hides the view, and
 * unlocks. Start must run first, because it finds the buttons and showRoot that the coroutine
 * uses.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class WebView : RootObjectBase
{
    WebViewObject webViewObject;
    GameObject showRoot;
    /// <summary>
    /// True from LoadURL until the load callback or the close button clears it; the coroutine's
    /// first loop waits on it.
    /// </summary>
    bool isBusy { get; set; }
    bool isShow
    {
        get { return webViewObject.GetVisibility(); }
    }

    public int headerHeight = 80;
    Button buttonPrev;
    Button buttonNext;
    Button buttonClose;

    public void Start()
    {
        showRoot = childDict["ImageBack"].gameObject;
        buttonPrev = GetComponentInChildren<Button>("ButtonPrev");
        buttonPrev.onClick.AddListener(() =>
        {
            webViewObject.GoBack();
        });
        buttonNext = GetComponentInChildren<Button>("ButtonNext");
        buttonNext.onClick.AddListener(() =>
        {
            webViewObject.GoForward();
        });
        buttonClose = GetComponentInChildren<Button>("ButtonClose");
        buttonClose.onClick.AddListener(() =>
        {
            // Clearing isBusy here ends the coroutine's first wait even when a page never finished
            // loading.
            webViewObject.SetVisibility(false);
            showRoot.SetActive(false);
            isBusy = false;
            DestroyWebView();
        });
    }

    void InstantiateWebView()
    {
        var canvasScaler = GetComponentInParent<CanvasScaler>();
        // Converts the header height from reference-resolution units to pixels. Example:
        // Screen.height 1920, headerHeight 80 and reference height 1280 give 120.
        float height = Screen.height * headerHeight / canvasScaler.referenceResolution.y;
        webViewObject = gameObject.AddComponent<WebViewObject>();
        webViewObject.Init(
            cb: (msg) =>
            {
                Debug.Log(string.Format("CallFromJS[{0}]", msg));
            },
            err: (msg) =>
            {
                Debug.Log(string.Format("CallOnError[{0}]", msg));
            },
            ld: (msg) =>
            {
                isBusy = false;
                UpdateButtonState();
                Debug.Log(string.Format("CallOnLoaded[{0}]", msg));
            },
            enableWKWebView: true
        );
        // Only a top margin is set, so the header with its buttons stays visible above the page.
        webViewObject.SetMargins(0, (int)height, 0, 0);
        webViewObject.SetVisibility(false);
        UpdateButtonState();
    }

    void DestroyWebView()
    {
        Destroy(webViewObject);
    }

    [ContextMenu("UpdateButtonState")]
    void UpdateButtonState()
    {
        buttonPrev.interactable = webViewObject.CanGoBack();
        buttonNext.interactable = webViewObject.CanGoForward();
    }

    public IEnumerator OpenUrlAsync(string url)
    {
        // The returned level is handed back to PopLockEventSystem once the view closes.
        var level = main.LockEventSystem();

        InstantiateWebView();

        using (var loading = main.nowLoading.Busy())
        {
            isBusy = true;

            showRoot.SetActive(true);
            webViewObject.SetVisibility(true);
            // Only spaces are encoded; all other characters pass through unchanged.
            webViewObject.LoadURL(url.Replace(" ", "%20"));

            UpdateButtonState();

            while (isBusy) { yield return null; }

            // The loading indicator ends once the page has loaded, while the using block still
            // wraps the viewing wait below.
            loading.busy = false;

            // Waits until the close button hides the view.
            while (isShow) { yield return null; }
        }

        main.PopLockEventSystem(level);
    }
}
