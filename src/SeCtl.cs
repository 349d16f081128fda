/*
 * Plays sound effects out of loaded asset bundles, capping how many play at once in each group and
 * choosing which to keep by priority. EntryBank loads a bundle's clips into a Bank and gives each
 * Clip its group and priority from the shared settings. Play looks the clip up, asks
 * GetInsertSeHandlePosition for a slot, and inserts the new handle into the group's playingList,
 * which those slots keep in descending priority order. Groups are built in the constructor from
 * sSoundSettings, so SoundCtl.Initialize must have completed first. ReleaseBank and
 * ReleaseAllResources unload bundles and handles.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

public class SeCtl : SoundCtl
{
    /// <summary>
    /// Handles made without a tag are registered and matched by FadeOut under this value, and a
    /// null tag is turned into it too.
    /// </summary>
    public const string defaultTag = "";

    #region Handle

    /// <summary>
    /// Remembers the Clip it plays, whose group and priority decide whether later sounds may evict
    /// it. Its assetBundleName field hides SoundHandle.assetBundleName, so writes through an
    /// SeHandle reference do not reach the field that Release checks before unloading a bundle.
    /// </summary>
    class SeHandle : SoundHandle
    {
        public Clip clip;
        public string assetBundleName;

        public SeHandle(SoundCtl soundCtl, AudioSource audioSource) : base(soundCtl, audioSource) {}
    }

    #endregion

    #region Bank

    /// <summary>
    /// One loaded asset bundle and its clips keyed by AudioClip name; Dispose clears name, so a
    /// second Dispose returns early and the bundle is unloaded once.
    /// </summary>
    class Bank : System.IDisposable
    {
        public enum State
        {
            Initialize,
            Ready,
        }

        /// <summary>
        /// アセットバンドル名(小文字)
        /// </summary>
        public string name;
        public State state;
        public AssetBundle assetBundle;
        public Dictionary<string, Clip> clipDict = new Dictionary<string, Clip>();

        public void Dispose()
        {
            if (name == null)
            {
                return;
            }

            foreach (var item in clipDict)
            {
                item.Value.Dispose();
            }
            clipDict.Clear();

            ResourceCtl.instance.UnloadAssetBundle(name);
            assetBundle = null;
            name = null;
        }
    }

    #endregion

    #region Clip

    /// <summary>
    /// Pairs an AudioClip with the group and priority fixed when its bank was entered.
    /// </summary>
    class Clip : System.IDisposable
    {
        public AudioClip audioClip;
        public Group group;
        public int priority;

        public void Dispose()
        {
            audioClip = null;
            group = null;
        }
    }

    #endregion

    #region Group

    /// <summary>
    /// Playback cap and priority tables for one group; playingList holds the handles counted
    /// against maxPlaySeCount.
    /// </summary>
    class Group
    {
        public string name;
        public Dictionary<string, int> mNamePriorityDict = new Dictionary<string, int>();
        public Dictionary<string, int> mPathPriorityDict = new Dictionary<string, int>();
        public int maxPlaySeCount = 3;
        public List<SeHandle> playingList = new List<SeHandle>();
    }

    #endregion




    readonly string defaultSeGroup = "default";
    Dictionary<string, Bank> mBankDict = new Dictionary<string, Bank>();
    Dictionary<string, Group> mGroupDict = new Dictionary<string, Group>();
    /// <summary>
    /// Bundle name to group name, filled from each group's pathInfos and used when an asset name is
    /// listed in no group.
    /// </summary>
    Dictionary<string, string> mAssetBundleToGroupNameDict = new Dictionary<string, string>();

    //音を再生するときは、必ず別のリストにいれて移し替えるようにしている。
    //でないと再生終わったSeHandleがリストから外すときにforeachのイテレーター破壊する
    List<SeHandle> mRemoveSeHandleList = new List<SeHandle>();
    List<SeHandle> mPlayingSeHandleList = new List<SeHandle>();

    /// <summary>
    /// The default group exists before settings are applied, so clips with no group mapping still
    /// have a group; UpdateGroupInfo then reads sSoundSettings, which must already be loaded.
    /// </summary>
    public SeCtl(GameObject gameObject) : base(gameObject)
    {            
        SetMaxPlayCount(defaultSeGroup, 3);
        UpdateGroupInfo();
    }

    protected override SoundHandle CreateHandleInstance()
    {
        // Each handle gets its own AudioSource on the shared GameObject, routed to the mixer's
        // "SE" group when one is registered and left unrouted otherwise.
        var audioSource = gameObject.AddComponent<AudioSource>();
        AudioMixerGroup audioMixerGroup;
        if (main.audioMixerCtl.audioMixerGroupDict.TryGetValue("SE", out audioMixerGroup))
        {
            audioSource.outputAudioMixerGroup = audioMixerGroup;
        }
        return new SeHandle(this, audioSource);
    }

    /// <summary>
    /// 再生前にグループの再生数を設定する
    /// </summary>
    /// <returns>The max play count.</returns>
    /// <param name="groupName">Group name.</param>
    /// <param name="maxCount">Max count.</param>
    public void SetMaxPlayCount(string groupName, int maxCount)
    {
        Group group;
        // Creates the group on first mention, so a cap can be set before any settings or clips
        // refer to it.
        if (!mGroupDict.TryGetValue(groupName, out group))
        {
            group = new Group();
            group.name= groupName;
            mGroupDict[groupName] = group;
        }
        group.maxPlaySeCount = maxCount;
    }

    public void UpdateGroupInfo()
    {
        // Replaces each configured group's priority tables wholesale, while groups absent from the
        // settings keep their current tables; a later duplicate entry in pathInfos overwrites an
        // earlier one for both priority and group mapping.
        foreach (var voiceGroup in sSoundSettings.voiceGroups)
        {
            SetMaxPlayCount(voiceGroup.name, voiceGroup.playMax);

            var nameDict = new Dictionary<string, int>();
            foreach (var voice in voiceGroup.nameInfos)
            {
                nameDict[voice.name] = voice.priority;
            }

            var pathDict = new Dictionary<string, int>();
            foreach (var voice in voiceGroup.pathInfos)
            {
                pathDict[voice.name] = voice.priority;
                mAssetBundleToGroupNameDict[voice.name] = voiceGroup.name;
            }

            mGroupDict[voiceGroup.name].mNamePriorityDict = nameDict;
            mGroupDict[voiceGroup.name].mPathPriorityDict = pathDict;
        }
    }

    /// <summary>
    /// AssetBundleName名の再生リスト作成
    /// </summary>
    /// <returns>The bank.</returns>
    /// <param name="assetBundleName">Asset bundle name.</param>
    public IEnumerator EntryBank(string assetBundleName)
    {
        Bank bank;
        // The bank is registered before its clips finish loading, so a repeated call during the
        // load returns at once and Play finds no clip until the callback has run.
        if (mBankDict.TryGetValue(assetBundleName, out bank))
        {
            yield break;
        }
        bank = new Bank();
        bank.name = assetBundleName;
        mBankDict[assetBundleName] = bank;

        yield return ResourceCtl.instance.LoadAssetBundleAllAssetAsync<AudioClip>(assetBundleName, (audioClips) =>
        {
            audioClips.ForEach((audioClip) =>
            {
                // Runs once per clip the bundle yields; a later clip with the same name replaces
                // the earlier entry in clipDict.
                EntryAudioClip(bank, audioClip);
            });
        });
    }

    void EntryAudioClip(Bank bank, AudioClip audioClip)
    {
        string assetBundleName = bank.name;
        string assetName = audioClip.name;

        var clip = new Clip();
        clip.audioClip = audioClip;

        string groupName = GetGroupName(assetBundleName, assetName);
        // Names from GetGroupName are always present here: they are either settings group names,
        // created through SetMaxPlayCount, or the default group made in the constructor.
        clip.group = mGroupDict[groupName];

        int priority;
        // A priority listed by asset name wins over one listed by bundle name; the value is
        // defaultPriority when neither lists it.
        if (!clip.group.mNamePriorityDict.TryGetValue(assetName, out priority)
            && !clip.group.mPathPriorityDict.TryGetValue(assetBundleName, out priority))
        {
            priority = SoSoundSettings.VoiceGroup.Info.defaultPriority;
        }
        // Example: asset hit listed at 150 in nameInfos while its bundle is listed at 80 in
        // pathInfos gives 150; with neither listed it gives 100.
        clip.priority = priority;

        bank.clipDict[audioClip.name] = clip;
    }

    string GetGroupName(string assetBundleName, string assetName)
    {
        // A name listing in any group takes precedence over the bundle mapping; if an asset name
        // is listed in several groups, whichever the dictionary enumerates first wins.
        foreach (var item in mGroupDict)
        {
            var group = item.Value;
            if (group.mNamePriorityDict.ContainsKey(assetName))
            {
                return group.name;
            }
        }

        string groupName;
        if (!mAssetBundleToGroupNameDict.TryGetValue(assetBundleName, out groupName))
        {
            groupName = defaultSeGroup;
        }

        return groupName;
    }


    public void ReleaseBank(string assetBundleName)
    {
        Bank bank;
        if (!mBankDict.TryGetValue(assetBundleName, out bank)) { return; }

        // Removed before disposal, so a later EntryBank for the same name loads the bundle afresh.
        mBankDict.Remove(assetBundleName);
        bank.Dispose();
    }

    public void ReleaseBankAll()
    {
        foreach (var item in mBankDict)
        {
            item.Value.Dispose();
        }
        mBankDict.Clear();
    }

    public override void ReleaseAllResources()
    {
        base.ReleaseAllResources();
        // Handles are released first, then every bank's bundle is unloaded and the bank table
        // emptied.
        ReleaseBankAll();
    }

    /// <summary>
    /// 音楽をAssetBundleパスから再生する
    /// </summary>
    /// <returns>The play.</returns>
    /// <param name="assetBundlePath">Asset bundle path.</param>
    /// <param name="tag">Tag.</param>
    public SoundHandle Play(string assetBundlePath, string tag = defaultTag)
    {
        if (tag == null) { tag = string.Empty; }
        // The greedy pattern splits at the last slash: se/battle/hit gives path se/battle and name
        // hit. With no slash the match fails, both groups read as empty strings, and the lookup in
        // the other overload logs a warning.
        var match = sPathRegex.Match(assetBundlePath);
        string assetBundleName, assetName;
        Bank bank;
        // If the whole string is itself a registered bank name, it is used as the bundle and only
        // the part after the last slash serves as the asset name.
        if (mBankDict.TryGetValue(assetBundlePath, out bank))
        {
            assetBundleName = assetBundlePath;
            assetName = match.Groups["name"].Value;
        }
        else
        {
            assetBundleName = match.Groups["path"].Value;
            assetName = match.Groups["name"].Value;
        }
        return Play(assetBundleName, assetName, tag);
    }

    /// <summary>
    /// 音楽を再生する
    /// </summary>
    /// <returns>The play.</returns>
    /// <param name="assetBundleName">Asset bundle name.</param>
    /// <param name="assetName">Asset name.</param>
    /// <param name="tag">Tag.</param>
    public SoundHandle Play(string assetBundleName, string assetName, string tag = defaultTag)
    {
        if (tag == null) { tag = string.Empty; }

        // The handle is registered under its tag before the clip is known, so each return path
        // either plays it or disposes it; callers always get a handle, and a rejected or missing
        // sound comes back in the Destroy state.
        var se = CreateHandleInstance(tag) as SeHandle;

        Bank bank;
        Clip clip;
        if (mBankDict.TryGetValue(assetBundleName, out bank) 
            && bank.clipDict.TryGetValue(assetName, out clip))
        {
            // This call may dispose finished or evicted handles of the same group before the new
            // one starts.
            int position = GetInsertSeHandlePosition(clip);
            if (position < 0)
            {
                se.Dispose();
                return se;
            }

            se.clip = clip;
            // Lowercased to match the keys of sBankInfoDict that GetVolume looks up.
            se.assetBundleName = assetBundleName.ToLower();
            se.audioSource.clip = clip.audioClip;
            se.state = SoundHandle.State.Ready;
            se.baseVolume = GetVolume(se.assetBundleName, assetName);
            se.Play();

            // The slot was computed against the pruned list, so inserting here keeps the group
            // list in descending priority order.
            clip.group.playingList.Insert(position, se);
            return se;
        }
        Debug.LogWarning("not found " + assetBundleName + "/" + assetName);
        se.Dispose();
        return se;
    }

    /// <summary>
    /// 新規Seが再生したとき
    /// priorityを元に登録できるか判別
    /// </summary>
    /// <returns>インサートポジション.入らなかったら-1</returns>
    /// <param name="clip">Clip.</param>
    int GetInsertSeHandlePosition(Clip clip)
    {
        // Below the cap the new handle goes after every playing handle of a higher priority, so
        // the list stays in descending order and the tail is the lowest.
        int position = 0;
        var playingList = clip.group.playingList;

        mPlayingSeHandleList.Clear();
        mRemoveSeHandleList.Clear();
        foreach (var se in playingList)
        {
            // A handle whose source was destroyed or has finished is pruned and later disposed by
            // UpdatePlayingSeHandleList, on every return path.
            if (se.audioSource != null && se.audioSource.isPlaying)
            {
                mPlayingSeHandleList.Add(se);
                if (clip.priority < se.clip.priority) { position++; }
            }else
            {
                mRemoveSeHandleList.Add(se);
            }
        }

        //登録可能数以上の再生中
        if (clip.group.maxPlaySeCount <= mPlayingSeHandleList.Count)
        {
            bool isSet = false;
            int index = -1;

            // The tail is the default slot, freed by the eviction below. Example with cap 3 and
            // playing priorities 200, 100, 50: a new 100 stops at 50, takes slot 2 and evicts the
            // 50, giving 200, 100, 100; a new 50 finds nothing lower, takes the equal index 2 and
            // replaces the old 50; a new 30 returns -1.
            position = (mPlayingSeHandleList.Count - 1);

            for (int i = 0; i < mPlayingSeHandleList.Count; i++)
            {
                var item = mPlayingSeHandleList[i];

                //再生中のSeより優先度が高い&&空きがない
                //テイル挿入した番号の一つ下の番号に代入。(代入可能の高さのうち,一番低い場所)
                if (item.clip.priority < clip.priority)
                {
                    position = i;
                    isSet = true;
                    break;
                }

                //同じ音が再生された際に優先度は一番後の音が再生される
                if (item.clip.priority == clip.priority)
                {
                    index = i;
                }
            }

            //挿入場所無いからスワップ
            if (!isSet && 0 < index)
            {
                position = index;
                isSet = true;
            }

            //最後も無い！もうムリぽ
            if (!isSet && (clip.priority < mPlayingSeHandleList.Last().clip.priority))
            {
                // Finished handles are still pruned even when the new sound is rejected.
                UpdatePlayingSeHandleList(playingList);
                return -1;
            }            

            // Only the lowest-priority tail is evicted, and disposing it stops its source at once
            // with no fade.
            mRemoveSeHandleList.Add(mPlayingSeHandleList.Last());
            mPlayingSeHandleList.RemoveAt(mPlayingSeHandleList.Count - 1);
        }

        UpdatePlayingSeHandleList(playingList);

        return position;
    }

    /// <summary>
    /// Writes the surviving handles back into the group's own list in place, then disposes each
    /// handle marked for removal; a handle already disposed returns early from Dispose.
    /// </summary>
    void UpdatePlayingSeHandleList(List<SeHandle> playingList)
    {
        playingList.Clear();
        playingList.AddRange(mPlayingSeHandleList);
        mPlayingSeHandleList.Clear();

        mRemoveSeHandleList.ForEach((handle) => handle.Dispose());
        mRemoveSeHandleList.Clear();
    }


    /// <summary>
    /// 再生停止
    /// </summary>
    /// <param name="time">Time.</param>
    /// <param name="tag">Tag.</param>
    public void FadeOut(float time, string tag)
    {
        // Only handles still in a group's playingList are reached. Stop does not remove a handle
        // from playingList, so this loop is not disturbed, and the faded handles are pruned on the
        // next Play in their group.
        foreach (var item in mGroupDict)
        {
            foreach (var voice in item.Value.playingList)
            {
                if (voice.tag == tag)
                {
                    voice.Stop(time);
                }
            }
        }
    }
    
    static System.Text.RegularExpressions.Regex sPathRegex = new System.Text.RegularExpressions.Regex(@"(?<path>.*)/(?<name>.*)");
}
