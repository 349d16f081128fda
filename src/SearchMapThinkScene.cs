/*
 * Declares an empty scene type deriving from SceneBase, adding no members.
 */
using System.Security.Permissions;
using MoonSharp.Interpreter;
using UniRx;
using UniRx.Diagnostics;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using AsyncOperation = UnityEngine.AsyncOperation;

public class SearchMapThinkScene : SceneBase {
}
