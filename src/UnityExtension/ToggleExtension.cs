using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityExtension
{
	public static class ToggleExtension
	{
		/// <summary>
		/// WindowSetting.setToggleOnClick called on the toggle: replaces its listeners with act,
		/// playing se first.
		/// </summary>
		public static void setToggleOnClick(this Toggle toggle, WindowSetting.SePattern se, UnityAction<bool> act)
		{
			WindowSetting.setToggleOnClick(toggle, se, act);
		}
	}
}
