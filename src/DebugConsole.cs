/*
 * Declares a static instance field for DebugConsole, and nothing in the class sets it.
 */
using UnityEngine;

public class DebugConsole : MonoBehaviour {

    public static DebugConsole instance;
}
