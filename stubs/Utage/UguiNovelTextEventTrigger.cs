// Stand-in for Utage's clickable text parts (Utage.UguiNovelTextEventTrigger, UguiNovelTextHitArea); Utage is not in the project.
// A hit area is a <tips=arg> part of a novel text; a click on one invokes OnClick with the area.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Utage
{
	public class UguiNovelTextHitArea
	{
		public string Arg { get; private set; }

		public UguiNovelTextHitArea(string arg) { Arg = arg; }
	}

	public class UguiNovelTextEventTrigger : MonoBehaviour
	{
		[Serializable]
		public class OnClickEvent : UnityEvent<UguiNovelTextHitArea> { }

		public OnClickEvent OnClick = new OnClickEvent();
	}
}
