/*
 * Marker property attribute with no members; main.startSceneName carries it.
 */
using UnityEngine;

public class SceneSelectAttribute : PropertyAttribute
{
}
