using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The boot through the Player's setup: app info, bundle manifest, sound settings.</summary>
[Collection("Engine")]
public class PlayerBootTests : IDisposable
{
	readonly string mDataDir = Path.Combine(Path.GetTempPath(), "player-boot-" + Guid.NewGuid().ToString("N"));
	readonly List<string> mErrors = new List<string>();
	readonly Application.LogCallback mOnLog;

	public PlayerBootTests()
	{
		Frames.Reset();
		SoundCtl.sSoundSettings = null;
		mOnLog = (condition, stackTrace, type) => { if (type != LogType.Log) { mErrors.Add(condition); } };
		Application.logMessageReceived += mOnLog;
	}

	public void Dispose()
	{
		Application.logMessageReceived -= mOnLog;
		Frames.Reset();
		Directory.Delete(mDataDir, true);
	}

	[Fact]
	public void BootReadsTheAppInfoAndTheManifestAndReachesTheSoundSettings()
	{
		Boot.Setup(mDataDir);

		Assert.True(Frames.RunUntil(() => SoundCtl.sSoundSettings != null, 600));
		Assert.False(m.instance.appInfoCtl.appInfos.IsNeedUpdateApp());
		Assert.True(ResourceCtl.instance.IsReady());
		Assert.True(ResourceCtl.instance.Exist("se/system", "decide"));
		Assert.NotEmpty(SoundCtl.sSoundSettings.voiceGroups);
	}

	[Fact]
	public void AnAppInfosWithoutTheVersionSendsTheBootDownTheForcedUpdate()
	{
		Boot.Setup(mDataDir);
		Boot.WriteAppInfos(mDataDir, "0.9.0");

		Frames.Step(300);
		Assert.True(m.instance.appInfoCtl.appInfos.IsNeedUpdateApp());
		Assert.Equal("0.9.0", m.instance.appInfoCtl.appInfos.minVersion);
		Assert.Contains(mErrors, e => e.Contains("DialogCommon"));
		Assert.Null(SoundCtl.sSoundSettings);
	}
}
