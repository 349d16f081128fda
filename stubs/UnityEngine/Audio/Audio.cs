// Stand-in for Unity's audio (AudioSource, AudioClip, UnityEngine.Audio mixers)
// (engine not in the project): it keeps what is set and lets play time run; no sound is made.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		float mLength = 1f;
		/// <summary>Seconds; a placeholder clip from a bundle lasts one second.</summary>
		public float length { get { return mLength; } }
		public int frequency { get; private set; }
		public int channels { get; private set; }
		public int samples { get { return (int)(mLength * frequency); } }
		public bool loadInBackground;
		public bool preloadAudioData = true;
		internal AudioClip() { frequency = 44100; channels = 2; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, mLength = frequency > 0 ? (float)lengthSamples / frequency : 0, channels = channels, frequency = frequency };
		}
		public bool LoadAudioData() { return true; }
		public bool UnloadAudioData() { return true; }
	}

	/// <summary>
	/// Keeps clip, volume, loop and the rest. Play starts the clip's time (unscaled, times pitch); a
	/// clip that doesn't loop stops playing once its length has passed.
	/// </summary>
	public class AudioSource : Behaviour
	{
		float mTime, mStamp, mVolume = 1f;
		bool mPlaying, mPaused;

		public AudioClip clip;
		public bool loop;
		public bool mute;
		public float pitch = 1f;
		public int priority = 128;
		public float panStereo;
		public float spatialBlend;
		public bool playOnAwake = true;
		public bool ignoreListenerPause, ignoreListenerVolume, bypassEffects;
		public AudioMixerGroup outputAudioMixerGroup;
		public float volume { get { return mVolume; } set { mVolume = Mathf.Clamp01(value); } }

		/// <summary>Seconds into the clip.</summary>
		public float time {
			get { Sync(); return mTime; }
			set { Sync(); mTime = Mathf.Max(0, value); }
		}
		public int timeSamples { get { return clip != null ? (int)(time * clip.frequency) : 0; } set { if (clip != null) time = (float)value / clip.frequency; } }
		public bool isPlaying { get { Sync(); return mPlaying && !mPaused; } }

		void Sync()
		{
			float now = Time.unscaledTime;
			if (mPlaying && !mPaused)
			{
				mTime += (now - mStamp) * Mathf.Abs(pitch);
				float length = clip != null ? clip.length : 0;
				if (mTime >= length)
				{
					if (loop && length > 0) mTime %= length;
					else { mPlaying = false; mTime = 0; }
				}
			}
			mStamp = now;
		}

		public void Play()
		{
			Sync();
			mTime = 0;
			mPaused = false;
			mPlaying = clip != null;
		}
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { Play(); }
		public void Stop() { Sync(); mPlaying = false; mPaused = false; mTime = 0; }
		public void Pause() { Sync(); if (mPlaying) mPaused = true; }
		public void UnPause() { Sync(); mPaused = false; }
		/// <summary>A one-shot mixes over the source's clip and is not tracked.</summary>
		public void PlayOneShot(AudioClip clip) {}
		public void PlayOneShot(AudioClip clip, float volumeScale) {}
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) {}
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) {}
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer { get; internal set; }
	}

	/// <summary>
	/// Keeps its exposed floats and groups. Groups are named by path under Master ("Master",
	/// "Master/BGM"); FindMatchingGroups matches a path or any of its parts.
	/// </summary>
	public class AudioMixer : Object
	{
		internal readonly List<KeyValuePair<string, AudioMixerGroup>> mGroups = new List<KeyValuePair<string, AudioMixerGroup>>();
		internal readonly Dictionary<string, float> mFloats = new Dictionary<string, float>();

		public AudioMixerGroup outputAudioMixerGroup;

		internal AudioMixer() {}

		/// <summary>Builds a mixer: group paths (Master first), exposed floats and their values.</summary>
		internal static AudioMixer Create(string name, IEnumerable<string> groupPaths, IDictionary<string, float> floats)
		{
			var mixer = new AudioMixer { name = name };
			foreach (var path in groupPaths)
			{
				var group = new AudioMixerGroup { name = path.Split('/').Last(), audioMixer = mixer };
				mixer.mGroups.Add(new KeyValuePair<string, AudioMixerGroup>(path, group));
			}
			foreach (var f in floats) mixer.mFloats[f.Key] = f.Value;
			return mixer;
		}

		/// <summary>The placeholder GameAudioMixer: groups Master, BGM and SE; floats BgmVolume and SeVolume at 0 dB.</summary>
		internal static AudioMixer CreateDefault(string name)
		{
			return Create(name, new[] { "Master", "Master/BGM", "Master/SE" }, new Dictionary<string, float> { { "BgmVolume", 0f }, { "SeVolume", 0f } });
		}

		/// <summary>Only exposed floats can be set; others return false, as in Unity.</summary>
		public bool SetFloat(string name, float value)
		{
			if (!mFloats.ContainsKey(name)) return false;
			mFloats[name] = value;
			return true;
		}
		public bool GetFloat(string name, out float value) { return mFloats.TryGetValue(name, out value); }
		public bool ClearFloat(string name) { return mFloats.ContainsKey(name); }

		/// <summary>Groups whose path or one of its parts matches subPath ("Master" matches every group under it).</summary>
		public AudioMixerGroup[] FindMatchingGroups(string subPath)
		{
			if (string.IsNullOrEmpty(subPath)) return mGroups.Select(g => g.Value).ToArray();
			return mGroups.Where(g => g.Key == subPath || g.Key.EndsWith("/" + subPath) || g.Key.StartsWith(subPath + "/") || g.Key.Contains("/" + subPath + "/"))
				.Select(g => g.Value).ToArray();
		}
	}
}
