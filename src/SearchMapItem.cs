/*
 * Prepares the item scene by initializing each SearchMapItemList component in turn, waiting for
 * each to finish before starting the next.
 */
using System.Collections;
using UnityEngine;
using Utage;

public class SearchMapItem : SceneBase {
    public override IEnumerator PrepareAsync() {
        foreach(var pair in GetComponentDict<SearchMapItemList>()) {
            yield return pair.Value.Initialize();
        }
    }
}
