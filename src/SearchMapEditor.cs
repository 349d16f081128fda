/*
 * Runs the SearchMap behaviour in edit mode too, adding nothing else.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SearchMapEditor : SearchMap
{
}
