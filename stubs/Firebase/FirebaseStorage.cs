// Stand-in for Firebase Storage (Firebase.Storage); the SDK is not in the project.
// Each object is a file below Application.persistentDataPath/FirebaseStorage, at its storage path.
using System;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Storage
{
	public class FirebaseStorage
	{
		static FirebaseStorage mDefaultInstance;
		public static FirebaseStorage DefaultInstance
		{
			get { return mDefaultInstance ?? (mDefaultInstance = new FirebaseStorage()); }
		}

		internal string rootDirectory
		{
			get { return Path.Combine(Application.persistentDataPath, "FirebaseStorage"); }
		}

		public StorageReference GetReference(string path)
		{
			var segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			if (Array.IndexOf(segments, "..") >= 0 || Array.IndexOf(segments, ".") >= 0)
			{
				throw new ArgumentException("Invalid storage path: " + path);
			}
			return new StorageReference(this, string.Join("/", segments));
		}
	}

	public class StorageReference
	{
		FirebaseStorage mStorage;
		string mPath;

		internal StorageReference(FirebaseStorage storage, string path)
		{
			mStorage = storage;
			mPath = path;
		}

		string filePath
		{
			get { return Path.Combine(mStorage.rootDirectory, mPath.Replace('/', Path.DirectorySeparatorChar)); }
		}

		/// <summary>
		/// Returns a plain Task, unlike the Firebase SDK, whose PutBytesAsync yields the stored
		/// object's StorageMetadata; here the bytes overwrite a local file.
		/// </summary>
		public Task PutBytesAsync(byte[] bytes)
		{
			var file = filePath;
			return Task.Run(() => {
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				File.WriteAllBytes(file, bytes);
			});
		}

		/// Faults when the object is missing or larger than maxDownloadSizeBytes.
		public Task<byte[]> GetBytesAsync(long maxDownloadSizeBytes)
		{
			var file = filePath;
			return Task.Run(() => {
				if (!File.Exists(file))
				{
					throw new FirebaseException(-13010, "Object does not exist at location.");
				}
				if (new FileInfo(file).Length > maxDownloadSizeBytes)
				{
					throw new FirebaseException(-13000, "The maximum allowed buffer size was exceeded.");
				}
				return File.ReadAllBytes(file);
			});
		}

		public Task DeleteAsync()
		{
			var file = filePath;
			return Task.Run(() => {
				if (!File.Exists(file))
				{
					throw new FirebaseException(-13010, "Object does not exist at location.");
				}
				File.Delete(file);
			});
		}
	}
}
