using System;
using System.IO;
using UnityEngine;
using UniRx;
using Xunit;

/// <summary>An m that never starts: sets main's statics as main.Start does.</summary>
class TestRoot : m
{
	static string sDataPath;

	/// <summary>Boots on a fresh temp folder as persistentDataPath (the last test's folder goes), with the effect layer the ADV's arrows go on and the input lock.</summary>
	internal static m Boot()
	{
		var go = new GameObject("m");
		go.SetActive(false);
		new GameObject("EffectRoot").transform.SetParent(go.transform, false);
		new GameObject("EventLock").transform.SetParent(go.transform, false);
		main.instance = go.AddComponent<TestRoot>();
		audioMixerCtl = new AudioMixerCtl();
		if (sDataPath != null) { Directory.Delete(sDataPath, true); }
		Application.persistentDataPath = sDataPath = Directory.CreateTempSubdirectory().FullName;
		return m.instance;
	}

	internal static void StartScenes()
	{
		sceneCtl = new SceneCtl();
	}

	/// <summary>The fade plane, the input lock and the animations.</summary>
	internal static void StartScreen()
	{
		fadePlaneCtl = new FadePlaneCtl(new GameObject("ImageFade").AddComponent<UnityEngine.UI.Image>());
		((TestRoot)instance).ResetEventSystem();
		animCtl = new AnimCtl();
	}

	internal static void StartSound()
	{
		seCtl = new SeCtl(instance.gameObject);
		bgmCtl = new BgmCtl(instance.gameObject);
	}
}

[Collection("Engine")]
public class SoundTests
{
	/// <summary>Builds a bank "se/test", the BGMs "bgm/town" and "bgm/field", and main's mixer and sound settings, and loads them as main does.</summary>
	internal static m Setup()
	{
		Frames.Reset();
		var root = TestRoot.Boot();
		var content = Path.Combine(Application.persistentDataPath, "content");
		foreach (var file in new[] { "se/test/a.wav", "se/test/b.wav", "se/test/high.wav", "se/test/low.wav", "bgm/town/town.wav", "bgm/field/field.wav", "main/GameAudioMixer.mixer" })
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(content, file)));
			File.WriteAllText(Path.Combine(content, file), "-");
		}
		File.WriteAllText(Path.Combine(content, "main", "SoSoundSettings.json"), @"{""voiceGroups"":[{""name"":""test"",""playMax"":2,
			""nameInfos"":[{""name"":""high"",""priority"":200},{""name"":""low"",""priority"":50}],""pathInfos"":[{""name"":""se/test"",""priority"":100}]}],
			""bankInfos"":[{""name"":""bgm/town"",""assets"":[{""name"":""town"",""volume"":0.5}]}]}");
		var cdn = Path.Combine(content, "cdn", AppUtil.GetPlatformName());
		AssetBundleBuilder.Build(content, Path.GetDirectoryName(cdn), AppUtil.GetPlatformName());
		main.nowLoading = new BusyEffectCtl().Entry(new GameObject("NowLoading"));
		ResourceLoadTests.Run(new ResourceLoadWWWOwnCache("file://" + cdn + "/").Initialize());
		ResourceLoadTests.Run(main.audioMixerCtl.EntryAssetBundleAudioMixer("Main"));
		ResourceLoadTests.Run(SoundCtl.Initialize());
		TestRoot.StartSound();
		return root;
	}

	[Fact]
	public void SeGroupKeepsItsLimitByPriority()
	{
		Setup();
		var se = main.seCtl;
		ResourceLoadTests.Run(se.EntryBank("se/test"));
		var a = se.Play("se/test/a");
		var b = se.Play("se/test/b");
		var high = se.Play("se/test/high");
		// The group is full: the tail goes; a lower priority than all playing is refused.
		Assert.Equal(SoundHandle.State.Destroy, a.state);
		Assert.False(se.Play("se/test/low").ready);
		Assert.True(high.audioSource.isPlaying && b.audioSource.isPlaying);
		Assert.Same(main.audioMixerCtl.audioMixerGroupDict["SE"], high.audioSource.outputAudioMixerGroup);
		// The same priority replaces the older one.
		Assert.True(se.Play("se/test/b").ready);
		Assert.Equal(SoundHandle.State.Destroy, b.state);
		// Finished clips free their place.
		Frames.Step(70);
		Assert.True(se.Play("se/test/low").ready);
		// Played below the cap in any order, the list keeps the lowest at its tail for the next eviction.
		Frames.Step(70);
		high = se.Play("se/test/high");
		var low = se.Play("se/test/low");
		Assert.True(se.Play("se/test/a").ready);
		Assert.True(high.audioSource.isPlaying);
		Assert.Equal(SoundHandle.State.Destroy, low.state);
		// A stop frees the handle when it is already silent, and when a release of all sounds overtakes its fade.
		high.volume = 0;
		high.Stop();
		var fading = se.Play("se/test/b");
		fading.Stop();
		Frames.Step(5);
		se.ReleaseAllResources();
		Frames.Step(5);
		Assert.True(high.state == SoundHandle.State.Destroy && fading.state == SoundHandle.State.Destroy);
	}

	[Fact]
	public void BgmFadedOutByItsTagStops()
	{
		Setup();
		var town = main.bgmCtl.Play("town", "t");
		var other = main.bgmCtl.Play("town", "u");
		Assert.True(Run(() => town.ready && other.ready));
		Assert.True(town.audioSource.isPlaying);
		Assert.Equal(0.5f, town.audioSource.volume);
		Assert.Same(town, main.bgmCtl.Play("town", "t"));

		// A new track under the tag cross-fades the old one, and waiting for the tag waits for the new one only.
		var field = main.bgmCtl.Play("field", "t");
		bool started = false, faded = false;
		main.bgmCtl.WaitStartObservable("t").Subscribe(_ => { }, () => started = true);
		Assert.True(Run(() => started));
		Assert.True(field.ready);

		main.bgmCtl.FadeOutObservable(0.6f, "t").Subscribe(_ => { }, () => faded = true);
		Assert.True(Run(() => faded));
		Assert.True(town.state == SoundHandle.State.Destroy && field.state == SoundHandle.State.Destroy);
		Assert.Equal(new[] { other }, main.bgmCtl.GetPlayingHandles());
	}

	static bool Run(Func<bool> done)
	{
		return Frames.RunUntil(() => { ResourceCtl.instance.Update(); System.Threading.Thread.Sleep(1); return done(); }, 300);
	}

	[Fact]
	public void SystemVolumesReachTheMixer()
	{
		var root = Setup();
		root.mainSettings = ScriptableObject.CreateInstance<SoSystemSettings>();
		root.systemSaveData = new SystemSaveData() { messageSpeed = 4 };
		root.systemSaveData.volume.bgm = 0.5f;
		root.systemSaveData.volume.se = 0f;
		root.ApplySystemSettings();
		float bgm, se;
		var mixer = main.audioMixerCtl.audioMixerDict["GameAudioMixer"];
		Assert.True(mixer.GetFloat("BgmVolume", out bgm));
		Assert.True(mixer.GetFloat("SeVolume", out se));
		Assert.Equal(-20f, bgm);
		Assert.Equal(-80f, se);
		Assert.Equal(0f, Message.globalSpeedRate);
	}
}
