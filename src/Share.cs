/*
 * Captures the screen to a PNG and passes it to SocialConnector.Share. While the capture runs,
 * input is locked and particleTouch is hidden, and both are restored only after sharing.
 */
using UnityEngine;
using SocialConnector;
using System.IO;
using System.Collections;
using UniRx;

public class Share
{
    static readonly string imageFileName = "image.png";

	public static void Snapshot()
    {
		Observable.ToObservable(SnapShotAsync())
			.StartAsCoroutine();
	}

    static string imagePath
    {
		get
        {
			return Application.persistentDataPath + "/" + imageFileName;
		}
    }

	static IEnumerator SnapShotAsync()
	{
		int level = main.LockEventSystem();
		m.particleTouch.SetActive(false);

		// Deleting first makes the existence poll wait for this capture rather than an old file.
		// File.Delete does nothing when the file is missing.
		File.Delete(imagePath);

		ScreenCapture.CaptureScreenshot(imageFileName);
		while (!File.Exists(imagePath))
		{
			yield return null;
		}
		// The file can exist before its bytes are written, so the share also waits for a non-zero
		// length, yielding once per frame.
		while (0 == new FileInfo(imagePath).Length)
		{
			yield return null;
		}

		SocialConnector.SocialConnector.Share(m.GetMessage ("System", "Share"), null, imagePath);

		m.particleTouch.SetActive(true);
		main.PopLockEventSystem(level);
	}
}
