/*
 * Declares an empty scene type that adds nothing to what SceneBase provides.
 */
using UnityEngine;

public class SearchMapGearExe : SceneBase
{
}
