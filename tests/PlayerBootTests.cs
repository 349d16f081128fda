/*
 * Runs the Player's boot against a fresh temporary data folder and checks where it ends. Each test
 * calls Boot.Setup and then steps the shared frame loop. One waits for the sound settings to
 * appear. The other rewrites the app info with a minimum version and expects one dialog and no
 * sound settings. The constructor clears the static sound settings, and both the constructor and
 * Dispose reset the frames, so runs don't leak into each other.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The boot through the Player's setup: app info, bundle manifest, sound settings.</summary>
[Collection("Engine")]
public class PlayerBootTests : IDisposable
{
	/// <summary>
	/// xUnit makes a new instance for each test, so each test gets its own folder, which Dispose
	/// deletes with everything in it.
	/// </summary>
	readonly string mDataDir = Path.Combine(Path.GetTempPath(), "player-boot-" + Guid.NewGuid().ToString("N"));

	public PlayerBootTests()
	{
		Frames.Reset();
		// The settings are static and outlive a test, so clearing them keeps the null checks below
		// meaningful.
		SoundCtl.sSoundSettings = null;
	}

	public void Dispose()
	{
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
		int dialogs = 0;
		SceneManager.RegisterScene("DialogCommon", () => dialogs++);
		Boot.Setup(mDataDir);
		// This is written after Setup but before any frame runs, so the boot reads it and its
		// 0.9.0 is expected to become minVersion.
		Boot.WriteAppInfos(mDataDir, "0.9.0");

		Frames.Step(300);
		Assert.True(m.instance.appInfoCtl.appInfos.IsNeedUpdateApp());
		Assert.Equal("0.9.0", m.instance.appInfoCtl.appInfos.minVersion);
		Assert.Equal(1, dialogs);
		// The forced update stops the boot before it reaches the sound settings.
		Assert.Null(SoundCtl.sSoundSettings);
	}
}
