// The start: stands in for the engine's player. Builds the content into a CDN stand-in, creates the
// boot object and runs frames at 60 a second for --seconds N, the log on the console.
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		float seconds = 5;
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--seconds") { seconds = float.Parse(args[i + 1], System.Globalization.CultureInfo.InvariantCulture); }
		}

		// The boot stops where the first screen's scene is missing; the player then resets the app.
		bool resetDue = false, resetDone = false;
		Application.logMessageReceived += (condition, stackTrace, type) => {
			if (type != LogType.Log && condition.Contains("TakosanDemo")) { resetDue = true; }
		};

		string dataDir = Path.Combine(AppContext.BaseDirectory, "PlayerData");
		Say("data " + dataDir + ", version " + Application.version + ", platform " + AppUtil.GetPlatformName());
		Boot.Setup(dataDir);
		Say("boot object created; app info at " + m.appInfosUrl);

		int frames = (int)(seconds * 60);
		var clock = Stopwatch.StartNew();
		int stage = 0;
		for (int frame = 0; frame < frames && !Frames.quitRequested; frame++)
		{
			Frames.Step();
			stage = Report(stage);
			if (resetDue && !resetDone)
			{
				resetDone = true;
				Say("the boot stopped at the missing TakosanDemo scene: m.instance.Reset()");
				m.instance.Reset();
			}
			long due = (frame + 1) * 1000L / 60;
			if (clock.ElapsedMilliseconds < due) { System.Threading.Thread.Sleep((int)(due - clock.ElapsedMilliseconds)); }
		}
		Say("stopped after " + Time.frameCount + " frames (" + Time.time.ToString("0.00") + " s)");
		return 0;
	}

	/// <summary>Tells each boot step as it is reached; returns the steps told so far.</summary>
	static int Report(int stage)
	{
		var app = m.instance;
		if (stage == 0 && app != null && app.appInfoCtl != null && ResourceCtl.instance != null)
		{
			var info = app.appInfoCtl.GetAppInfo();
			Say("app info accepted: version " + info.version + " listed, abNumber " + info.abNumber + ", minVersion " + app.appInfoCtl.appInfos.minVersion);
			stage++;
		}
		if (stage == 1 && ResourceCtl.instance.IsReady())
		{
			Say("bundle manifest read: " + string.Join(", ", Array.FindAll(Boot.bundles, b => ResourceCtl.instance.Exist(b, b))));
			stage++;
		}
		if (stage == 2 && SoundCtl.sSoundSettings != null)
		{
			Say("sound settings loaded: " + SoundCtl.sBankInfoDict.Count + " banks");
			stage++;
		}
		if (stage == 3 && app.mainSettings != null)
		{
			Say("system settings loaded");
			stage++;
		}
		if (stage == 4 && m.isLuaInitialized)
		{
			Say("Lua scripts initialized");
			stage++;
		}
		return stage;
	}

	static void Say(string message)
	{
		Console.WriteLine("[Player] " + message);
	}
}
