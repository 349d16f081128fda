/*
 * Callbacks that ViewQueue runs when an entry stops being current or becomes current.
 */
using System;
using UniRx;

namespace SearchMapScenes
{
	public class ViewQueueBase
	{
		public Action onUnSelect;
		public Action onSelect;
	}
}
