/*
 * Holds JsonUtility-serializable version data: a minimum version, a server URL and per-version
 * entries pairing a version string with an asset-bundle number and URL. It decides whether the
 * running build must update, finds the running build's entry, and adds or updates entries before
 * SaveAsJson writes the file.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class AppInfo
{
    public string version;
    public int abNumber;
    public string abUrl;
}

[Serializable]
public class AppInfos
{
	public string minVersion;
	public string infoServerUrl;
	public AppInfo[] appInfos;

	static readonly char[] splitVersionCharacters = new char[] { '.' };

	public void SaveAsJson(string path)
	{
		var json = JsonUtility.ToJson(this);
		System.IO.File.WriteAllText(path, json);
	}

    public static AppInfos LoadFromJson(string json)
    {
        return JsonUtility.FromJson<AppInfos>(json);
    }

	public bool IsNeedUpdateApp()
	{
        if (this == null || !appInfos.Any(a => a.version == Application.version))
        {
            return true;
        }

		var version = Application.version;
		var appVersions = version.Split(splitVersionCharacters).Select(int.Parse).ToArray();
		var minVersions = minVersion.Split(splitVersionCharacters).Select(int.Parse).ToArray();

		bool belowMinimum = false;
		for (int i = 0; i < appVersions.Length; ++i)
		{
			if (minVersions[i] < appVersions[i])
			{
				return false;
			}

			if (minVersions[i] != appVersions[i])
			{
				belowMinimum = true;
				break;
			}
		}

		return belowMinimum;
	}

	public AppInfo GetAppInfo()
	{
		var version = Application.version;
		foreach(var appInfo in appInfos)
		{
			if (appInfo.version == version)
			{
				return appInfo;
			}
		}
		Debug.LogError("not found data for " + version);
        return null;
	}

    public void Entry(string version, int abNumber)
    {
        var entry = appInfos.FirstOrDefault(a => a.version == version);
		if (entry == null)
		{
            appInfos = appInfos.Concat(new AppInfo[]
            {
                new AppInfo()
                {
                    version = version,
                    abNumber = abNumber
                }
            }).ToArray();
		}
		else
		{
			entry.abNumber = abNumber;
		}
	}
}
