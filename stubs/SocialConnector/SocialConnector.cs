// Stand-in for the SocialConnector plug-in (the platform share sheet); the plug-in is not in the project.
// A share writes a line to the console saying what it would share.
using System;

namespace SocialConnector
{
	public class SocialConnector
	{
		public static void Share(string text, string url = null, string textureUrl = null)
		{
			Console.WriteLine("[Share] text: " + text + (url != null ? ", url: " + url : "") + (textureUrl != null ? ", image: " + textureUrl : ""));
		}
	}
}
