// Stand-in for Firebase Auth (Firebase.Auth); the SDK is not in the project. Any credential signs in,
// as a user whose id is derived from the credential's provider and token, so the same account gets the same id.
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Firebase.Auth
{
	public class Credential
	{
		public string Provider { get; private set; }
		internal string token;

		internal Credential(string provider, string token)
		{
			Provider = provider;
			this.token = token;
		}

		public bool IsValid() { return !string.IsNullOrEmpty(token); }
	}

	public static class TwitterAuthProvider
	{
		public static Credential GetCredential(string token, string secret)
		{
			return new Credential("twitter.com", token);
		}
	}

	public static class FacebookAuthProvider
	{
		public static Credential GetCredential(string accessToken)
		{
			return new Credential("facebook.com", accessToken);
		}
	}

	public class FirebaseUser
	{
		public string UserId { get; private set; }

		internal FirebaseUser(string userId)
		{
			UserId = userId;
		}
	}

	public class FirebaseAuth
	{
		static FirebaseAuth mDefaultInstance;
		public static FirebaseAuth DefaultInstance
		{
			get { return mDefaultInstance ?? (mDefaultInstance = new FirebaseAuth()); }
		}

		public FirebaseUser CurrentUser { get; private set; }

		public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
		{
			return Task.Run(() => {
				if (credential == null || !credential.IsValid())
				{
					throw new FirebaseException(1, "The supplied auth credential is malformed or has expired.");
				}
				// A 28-character id, as Firebase's are, from the provider and the provider's token.
				var hash = SHA256.HashData(Encoding.UTF8.GetBytes(credential.Provider + ":" + credential.token));
				var id = Convert.ToHexString(hash).Substring(0, 28).ToLowerInvariant();
				var user = new FirebaseUser(id);
				CurrentUser = user;
				return user;
			});
		}

		public void SignOut()
		{
			CurrentUser = null;
		}
	}
}
