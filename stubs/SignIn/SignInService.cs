// Stand-in for the Twitter and Facebook sign-in SDKs (not in the project): a plain sign-in service that
// signs the local player in at once and hands out a token for the provider, so the game's sign-in runs.
using System;
using System.Collections.Generic;

namespace SignIn
{
	public class Session
	{
		public string provider;
		public string userName;
		public string token;
		public string secret;
	}

	public static class SignInService
	{
		static Dictionary<string, Session> sSessions = new Dictionary<string, Session>();

		public static void LogIn(string provider, Action<Session> done)
		{
			var session = new Session() { provider = provider, userName = Environment.UserName, token = provider + "-token-" + Environment.UserName, secret = provider + "-secret" };
			sSessions[provider] = session;
			UnityEngine.Debug.Log("[SignIn] " + provider + " signed in as " + session.userName);
			done(session);
		}

		public static void LogOut(string provider)
		{
			sSessions.Remove(provider);
		}

		public static Session GetSession(string provider)
		{
			Session session;
			return sSessions.TryGetValue(provider, out session) ? session : null;
		}
	}
}
