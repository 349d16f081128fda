/*
 * Serialized sound configuration: per-group play caps with priorities listed by asset name or
 * bundle name, and per-bank asset volumes read through SoundCtl.
 */
using System;
using UnityEngine;

public class SoSoundSettings : ScriptableObject
{
    [Serializable]
    public class VoiceGroup
    {
        [Serializable]
        public struct Info
        {
            /// <summary>
            /// SeCtl gives this priority to clips listed nowhere, and there a larger value outranks
            /// a smaller one.
            /// </summary>
            public const int defaultPriority = 100;
            public string name;
            public int priority;

            public static Info CreateInstance(string name, int priority = defaultPriority)
            {
                return new Info
                {
                    name = name,
                    priority = priority
                };
            }
        }

        public string name;
        public int playMax;
        public Info[] nameInfos;
        public Info[] pathInfos;
    }

    [Serializable]
    public class AssetInfo
    {
        public string name;

        /// <summary>
        /// Becomes a handle's base volume; SoundCtl.GetVolume uses 1 for assets with no entry.
        /// </summary>
        [Range(0f, 1f)]
        public float volume = 1f;
    }

    [Serializable]
    public class BankInfo
    {
        public string name;
        public AssetInfo[] assets;
    }


    public VoiceGroup[] voiceGroups;
    public BankInfo[] bankInfos;
}
