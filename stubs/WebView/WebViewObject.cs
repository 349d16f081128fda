// Stand-in for unity-webview's WebViewObject (an in-app browser); the plug-in is not in the project.
// It keeps the history and the visibility; a page loads on the next frame, writing a line to the console
// saying what it would show, then calls the load callback (the error callback for a missing file:// page).
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	Action<string> mOnError;
	Action<string> mOnLoaded;
	List<string> mHistory = new List<string>();
	int mIndex = -1;
	string mLoading;
	bool mVisibility;
	int mLeft, mTop, mRight, mBottom;

	public void Init(Action<string> cb = null, Action<string> err = null, Action<string> ld = null, bool enableWKWebView = false)
	{
		mOnError = err;
		mOnLoaded = ld;
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		mLeft = left; mTop = top; mRight = right; mBottom = bottom;
	}

	public void SetVisibility(bool v) { mVisibility = v; }
	public bool GetVisibility() { return mVisibility; }

	public void LoadURL(string url)
	{
		if (string.IsNullOrEmpty(url)) return;
		mHistory.RemoveRange(mIndex + 1, mHistory.Count - mIndex - 1);
		mHistory.Add(url);
		mIndex = mHistory.Count - 1;
		mLoading = url;
	}

	public bool CanGoBack() { return mIndex > 0; }
	public bool CanGoForward() { return mIndex < mHistory.Count - 1; }

	public void GoBack()
	{
		if (CanGoBack()) mLoading = mHistory[--mIndex];
	}

	public void GoForward()
	{
		if (CanGoForward()) mLoading = mHistory[++mIndex];
	}

	void Update()
	{
		if (mLoading == null) return;
		var url = mLoading;
		mLoading = null;
		Console.WriteLine(string.Format("[WebView] {0} {1} (margins {2},{3},{4},{5})", mVisibility ? "shows" : "loads hidden", url, mLeft, mTop, mRight, mBottom));
		if (url.StartsWith("file://") && !System.IO.File.Exists(new Uri(url).LocalPath))
		{
			if (mOnError != null) mOnError(url);
		}
		else if (mOnLoaded != null) mOnLoaded(url);
	}
}
