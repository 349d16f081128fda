// Stand-in for the Firebase Unity SDK's app core (Firebase.FirebaseApp, DependencyStatus, FirebaseException); the SDK is not in the project.
using System;
using System.Threading.Tasks;

namespace Firebase
{
	public enum DependencyStatus
	{
		Available,
		UnavailableInvalid,
	}

	public class FirebaseException : Exception
	{
		public int ErrorCode { get; private set; }

		public FirebaseException(int errorCode, string message) : base(message) { ErrorCode = errorCode; }
	}

	public static class FirebaseApp
	{
		/// The stand-in's services are all in the process, so nothing is missing.
		public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
		{
			return Task.FromResult(DependencyStatus.Available);
		}
	}
}
