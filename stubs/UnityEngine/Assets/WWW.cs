// Stand-in for Unity's WWW and Caching (engine not in the project): http(s) through
// HttpClient on a background task, file:// read from disk at once (a query string is ignored). The
// bundle cache of LoadFromCacheOrDownload lives under persistentDataPath/UnityCache.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient sClient = new HttpClient();

		volatile bool mDone;
		volatile float mProgress;
		byte[] mBytes = new byte[0];
		string mError;
		AssetBundle mBundle;
		bool mBundleMade;
		readonly bool mFromCache;
		readonly Dictionary<string, string> mResponseHeaders = new Dictionary<string, string>();

		public WWW(string url) : this(url, null, null) {}
		public WWW(string url, byte[] postData) : this(url, postData, null) {}
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Start(postData, headers, null);
		}

		WWW(string url, Hash128 hash)
		{
			this.url = url;
			mFromCache = true;
			Start(null, null, Caching.PathOf(url, hash));
		}

		/// <summary>A file, or a bundle in the cache, is read at once (so runs repeat); http waits on a background task.</summary>
		void Start(byte[] postData, Dictionary<string, string> headers, string cachePath)
		{
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) || (cachePath != null && File.Exists(cachePath)))
				Fetch(url, postData, headers, cachePath).Wait();
			else
				Task.Run(() => Fetch(url, postData, headers, cachePath));
		}

		/// <summary>The bundle from the cache when this hash of it is there; otherwise downloaded and cached.</summary>
		public static WWW LoadFromCacheOrDownload(string url, Hash128 hash) { return new WWW(url, hash); }
		/// <summary>
		/// The crc is ignored here, so cached or downloaded bytes are never checked against it.
		/// Unity compares a non-zero crc with the content and gives an error when they don't match.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, Hash128 hash, uint crc) { return new WWW(url, hash); }
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url, new Hash128(0, 0, 0, (uint)version)); }
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return LoadFromCacheOrDownload(url, version); }

		public string url { get; private set; }
		public bool isDone { get { return mDone; } }
		public float progress { get { return mDone ? 1f : mProgress; } }
		/// <summary>
		/// This stays 0 until the request is done in this stub, whereas Unity reports the upload's
		/// progress while the post data is being sent.
		/// </summary>
		public float uploadProgress { get { return mDone ? 1f : 0f; } }
		/// <summary>
		/// Nothing is counted until the request is done here, whereas Unity's count grows as the
		/// data arrives.
		/// </summary>
		public int bytesDownloaded { get { return mDone ? mBytes.Length : 0; } }
		public override bool keepWaiting { get { return !mDone; } }
		public string error { get { return mDone ? mError : null; } }
		public byte[] bytes { get { return mDone ? mBytes : new byte[0]; } }
		public int size { get { return bytes.Length; } }
		public string text { get { return mDone ? new UTF8Encoding(false).GetString(mBytes).TrimStart('\uFEFF') : string.Empty; } }
		public Dictionary<string, string> responseHeaders { get { return mDone ? mResponseHeaders : new Dictionary<string, string>(); } }
		/// <summary>
		/// Each call gives a fresh blank 2x2 texture, whatever was downloaded, whereas Unity
		/// decodes its texture from the downloaded image bytes.
		/// </summary>
		public Texture2D texture { get { return new Texture2D(2, 2); } }

		/// <summary>Made from the bytes on first use (on the main thread); null after an error.</summary>
		public AssetBundle assetBundle {
			get {
				if (!mDone || mError != null) return null;
				if (!mBundleMade)
				{
					mBundleMade = true;
					mBundle = AssetBundle.Open(mBytes, url);
				}
				return mBundle;
			}
		}

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s); }

		public void Dispose() {}

		async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers, string cachePath)
		{
			try
			{
				if (cachePath != null && File.Exists(cachePath))
				{
					mBytes = File.ReadAllBytes(cachePath);
					return;
				}
				if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					var path = FilePath(url);
					if (!File.Exists(path))
					{
						mError = "Couldn't open file " + path;
						return;
					}
					mBytes = File.ReadAllBytes(path);
				}
				else
				{
					var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
					if (postData != null) request.Content = new ByteArrayContent(postData);
					if (headers != null)
					{
						foreach (var h in headers)
						{
							if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
								request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
					using (var response = await sClient.SendAsync(request))
					{
						mResponseHeaders["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
						foreach (var h in response.Headers.Concat(response.Content.Headers)) mResponseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						mBytes = await response.Content.ReadAsByteArrayAsync();
						if (!response.IsSuccessStatusCode) mError = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
				if (cachePath != null && mError == null) Caching.Store(cachePath, mBytes);
			}
			catch (Exception e)
			{
				mError = e is HttpRequestException && e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			finally
			{
				mDone = true;
			}
		}

		/// <summary>The local path of a file:// url, without its query string.</summary>
		internal static string FilePath(string url)
		{
			var rest = url.Substring("file://".Length);
			int q = rest.IndexOfAny(new[] { '?', '#' });
			if (q >= 0) rest = rest.Substring(0, q);
			return Uri.UnescapeDataString(rest);
		}
	}

	/// <summary>The bundle cache: persistentDataPath/UnityCache/&lt;bundle file name&gt;/&lt;hash&gt;/__data; one version a bundle is kept.</summary>
	public static class Caching
	{
		static readonly object sLock = new object();
		public static bool ready { get { return true; } }
		public static bool enabled { get { return true; } }
		public static bool compressionEnabled { get; set; }
		public static long maximumAvailableDiskSpace { get; set; } = long.MaxValue;
		public static long spaceOccupied { get { var d = Root(); return Directory.Exists(d) ? new DirectoryInfo(d).GetFiles("*", SearchOption.AllDirectories).Sum(f => f.Length) : 0; } }
		public static long spaceFree { get { return maximumAvailableDiskSpace - spaceOccupied; } }

		static string Root() { return Path.Combine(Application.persistentDataPath, "UnityCache"); }

		static string BundleDir(string url)
		{
			var path = url;
			int q = path.IndexOfAny(new[] { '?', '#' });
			if (q >= 0) path = path.Substring(0, q);
			return Path.Combine(Root(), path.Substring(path.LastIndexOf('/') + 1));
		}
		internal static string PathOf(string url, Hash128 hash) { return Path.Combine(BundleDir(url), hash.ToString(), "__data"); }

		internal static void Store(string cachePath, byte[] data)
		{
			lock (sLock)
			{
				var bundleDir = Path.GetDirectoryName(Path.GetDirectoryName(cachePath));
				if (Directory.Exists(bundleDir)) Directory.Delete(bundleDir, true);
				Directory.CreateDirectory(Path.GetDirectoryName(cachePath));
				File.WriteAllBytes(cachePath, data);
			}
		}

		public static bool IsVersionCached(string url, Hash128 hash) { return File.Exists(PathOf(url, hash)); }
		public static bool IsVersionCached(string url, int version) { return IsVersionCached(url, new Hash128(0, 0, 0, (uint)version)); }
		/// <summary>
		/// This only reports whether that version is cached, whereas Unity also updates the cached
		/// version's last-used time.
		/// </summary>
		public static bool MarkAsUsed(string url, Hash128 hash) { return IsVersionCached(url, hash); }

		/// <summary>Deletes every cached bundle; true when done.</summary>
		public static bool ClearCache()
		{
			lock (sLock)
			{
				try
				{
					if (Directory.Exists(Root())) Directory.Delete(Root(), true);
					return true;
				}
				catch (IOException) { return false; }
			}
		}
		public static bool CleanCache() { return ClearCache(); }
	}
}
