/*
 * Marker property attribute with no members.
 */
using UnityEngine;

public class SpriteSortingLayerAttribute : PropertyAttribute
{
}
