using UnityEngine;

public static class AppUtil
{
	/// <summary>
	/// The folder of the bundles built for this platform, also the name of its manifest bundle.
	/// </summary>
	public static string GetPlatformName()
	{
		switch (Application.platform)
		{
		case RuntimePlatform.Android:
			return "Android";
		case RuntimePlatform.IPhonePlayer:
			return "iOS";
		case RuntimePlatform.WindowsPlayer:
		case RuntimePlatform.WindowsEditor:
			return "Windows";
		case RuntimePlatform.OSXPlayer:
		case RuntimePlatform.OSXEditor:
			return "OSX";
		default:
			return Application.platform.ToString();
		}
	}

	/// <summary>
	/// The name without the "(Clone)" that Instantiate adds.
	/// </summary>
	public static string RemoveClone(string name)
	{
		return name.Replace("(Clone)", string.Empty);
	}
}
