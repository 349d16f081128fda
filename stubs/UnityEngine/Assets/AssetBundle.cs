// Stand-in for Unity's asset bundles (AssetBundle, requests, AssetBundleManifest, Hash128) (engine
// not in the project). A bundle is a zip: one entry an asset, the entry's file name less its
// extension being the asset's name (kept as written, looked up without regard to case); the zip's
// comment holds the bundle's name. What an entry gives:
//   .txt .lua .bytes .csv .xml .html or no extension: TextAsset;
//   .json: a ScriptableObject of the type asked for, through JsonUtility (a TextAsset otherwise; an
//     asset it refers to, written as the asset's name, is a blank placeholder so named);
//   the entry "AssetBundleManifest": the manifest, from the builder's JSON;
//   an AudioMixer: from JSON {"groups":["Master","Master/BGM"],"floats":{"BgmVolume":0}} in a .json or
//     .mixer entry; an empty .mixer entry (or other extension) is the placeholder mixer (groups Master,
//     Master/BGM, Master/SE; floats BgmVolume and SeVolume at 0 dB);
//   any other entry: a blank placeholder of the type asked for, named after the entry. An extension
//     that names a type (.png .wav .prefab .mat .controller .mixer .spriteatlas) gives only
//     that type (a texture also gives a Sprite; a texture whose text is names, one a line, is a sliced sheet whose
//     sub-assets are a Sprite of each name); any other extension (e.g. .asset) gives whatever is asked.
//   a .prefab entry's text names the components of its root and, by child path, of its children, one
//     a line: "RootObjectBase+Animator" for the root, "all/rock:PrefabRootObject+SpriteRenderer" for a
//     child (the path's objects made as needed); a type is named as in its namespace, UnityEngine's
//     without it. An empty entry is a bare GameObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json;
using UnityEngine.Audio;
using UnityEngine.U2D;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		static readonly List<AssetBundle> sLoaded = new List<AssetBundle>();
		static readonly string[] sTextExtensions = { "", ".txt", ".lua", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml" };
		static readonly Dictionary<string, Type> sTypedExtensions = new Dictionary<string, Type> {
			{ ".png", typeof(Texture2D) }, { ".jpg", typeof(Texture2D) }, { ".jpeg", typeof(Texture2D) }, { ".tga", typeof(Texture2D) }, { ".psd", typeof(Texture2D) },
			{ ".wav", typeof(AudioClip) }, { ".mp3", typeof(AudioClip) }, { ".ogg", typeof(AudioClip) }, { ".aif", typeof(AudioClip) },
			{ ".prefab", typeof(GameObject) }, { ".mat", typeof(Material) }, { ".controller", typeof(RuntimeAnimatorController) },
			{ ".mixer", typeof(AudioMixer) },
			{ ".spriteatlas", typeof(SpriteAtlas) },
		};

		sealed class Entry
		{
			public string path, assetName, extension, displayName;
			public byte[] data;
			public readonly List<Object> loaded = new List<Object>();
			public string text { get { return new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF'); } }
		}

		readonly List<Entry> mEntries = new List<Entry>();
		bool mUnloaded;

		AssetBundle() {}

		public bool isStreamedSceneAssetBundle { get { return false; } }

		/// <summary>Opens a bundle from its bytes; a broken one, or one already loaded, logs Unity's error and gives null.</summary>
		internal static AssetBundle Open(byte[] data, string source)
		{
			var bundle = new AssetBundle();
			try
			{
				using (var zip = new ZipArchive(new MemoryStream(data ?? new byte[0]), ZipArchiveMode.Read))
				{
					bundle.name = zip.Comment ?? string.Empty;
					foreach (var e in zip.Entries)
					{
						if (e.FullName.EndsWith("/")) continue;
						var bytes = new MemoryStream();
						using (var s = e.Open()) s.CopyTo(bytes);
						var file = e.FullName.Replace('\\', '/');
						var fileName = file.Substring(file.LastIndexOf('/') + 1);
						bundle.mEntries.Add(new Entry {
							path = file.ToLowerInvariant(), data = bytes.ToArray(),
							assetName = Path.GetFileNameWithoutExtension(fileName).ToLowerInvariant(),
							displayName = Path.GetFileNameWithoutExtension(fileName),
							extension = Path.GetExtension(fileName).ToLowerInvariant(),
						});
					}
				}
			}
			catch (InvalidDataException)
			{
				Debug.LogError("Failed to decompress data for the AssetBundle '" + source + "'.");
				return null;
			}
			if (bundle.name.Length > 0 && sLoaded.Any(b => b.name == bundle.name))
			{
				Debug.LogError("The AssetBundle '" + source + "' can't be loaded because another AssetBundle with the same files is already loaded.");
				return null;
			}
			sLoaded.Add(bundle);
			return bundle;
		}

		public static AssetBundle LoadFromFile(string path) { return LoadFromFile(path, 0, 0); }
		public static AssetBundle LoadFromFile(string path, uint crc) { return LoadFromFile(path, crc, 0); }
		public static AssetBundle LoadFromFile(string path, uint crc, ulong offset)
		{
			if (!File.Exists(path))
			{
				Debug.LogError("Unable to open archive file: " + path);
				return null;
			}
			return Open(File.ReadAllBytes(path), path);
		}
		public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return new AssetBundleCreateRequest(LoadFromFile(path)); }
		public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc) { return LoadFromFileAsync(path); }
		public static AssetBundle LoadFromMemory(byte[] binary) { return Open(binary, "<memory>"); }
		public static AssetBundle LoadFromMemory(byte[] binary, uint crc) { return LoadFromMemory(binary); }
		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) { return new AssetBundleCreateRequest(LoadFromMemory(binary)); }
		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary, uint crc) { return LoadFromMemoryAsync(binary); }

		public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles() { return sLoaded.ToArray(); }
		public static void UnloadAllAssetBundles(bool unloadAllObjects) { foreach (var b in sLoaded.ToArray()) b.Unload(unloadAllObjects); }

		/// <summary>The entries' paths, lower-cased.</summary>
		public string[] GetAllAssetNames() { return mEntries.Select(e => e.path).ToArray(); }
		public string[] GetAllScenePaths() { return new string[0]; }
		public bool Contains(string name) { return Find(name) != null; }

		Entry Find(string name)
		{
			if (mUnloaded || name == null) return null;
			var key = name.Replace('\\', '/').ToLowerInvariant();
			return mEntries.FirstOrDefault(e => e.path == key || e.assetName == key)
				?? mEntries.FirstOrDefault(e => e.path.EndsWith("/" + key) || Path.GetFileName(e.path) == key);
		}

		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
		public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
		public Object LoadAsset(string name, Type type)
		{
			if (name == null) throw new NullReferenceException("The input asset name cannot be null.");
			if (type == null) throw new NullReferenceException("The input type cannot be null.");
			var entry = Find(name);
			return entry == null ? null : Load(entry, type);
		}
		public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
		public AssetBundleRequest LoadAssetAsync<T>(string name) { return LoadAssetAsync(name, typeof(T)); }
		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			var asset = LoadAsset(name, type);
			return new AssetBundleRequest(asset, asset == null ? new Object[0] : new[] { asset });
		}

		/// <summary>
		/// The asset itself, when it is of the type; but Sprites of a texture whose text is names, one a line
		/// (a sliced sheet), are a Sprite of each name.
		/// </summary>
		public Object[] LoadAssetWithSubAssets(string name) { return LoadAssetWithSubAssets(name, typeof(Object)); }
		public T[] LoadAssetWithSubAssets<T>(string name) where T : Object { return LoadAssetWithSubAssets(name, typeof(T)).Cast<T>().ToArray(); }
		public Object[] LoadAssetWithSubAssets(string name, Type type)
		{
			var entry = Find(name);
			Type natural;
			if (entry != null && type == typeof(Sprite) && sTypedExtensions.TryGetValue(entry.extension, out natural) && natural == typeof(Texture2D))
			{
				var names = entry.text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
				if (names.Length > 0 && names.All(l => l.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '-')))
					return names.Select(n => Placeholder(type, n)).ToArray();
			}
			var asset = LoadAsset(name, type);
			return asset == null ? new Object[0] : new[] { asset };
		}
		public AssetBundleRequest LoadAssetWithSubAssetsAsync(string name) { return LoadAssetWithSubAssetsAsync(name, typeof(Object)); }
		public AssetBundleRequest LoadAssetWithSubAssetsAsync<T>(string name) { return LoadAssetWithSubAssetsAsync(name, typeof(T)); }
		public AssetBundleRequest LoadAssetWithSubAssetsAsync(string name, Type type)
		{
			var all = LoadAssetWithSubAssets(name, type);
			return new AssetBundleRequest(all.FirstOrDefault(), all);
		}

		public Object[] LoadAllAssets() { return LoadAllAssets(typeof(Object)); }
		public T[] LoadAllAssets<T>() where T : Object { return LoadAllAssets(typeof(T)).Cast<T>().ToArray(); }
		/// <summary>Every entry that gives the type; for a ScriptableObject type, the .json entries.</summary>
		public Object[] LoadAllAssets(Type type)
		{
			if (mUnloaded) return new Object[0];
			return mEntries.Select(e => Load(e, type)).Where(o => o != null).ToArray();
		}
		public AssetBundleRequest LoadAllAssetsAsync() { return LoadAllAssetsAsync(typeof(Object)); }
		public AssetBundleRequest LoadAllAssetsAsync<T>() { return LoadAllAssetsAsync(typeof(T)); }
		public AssetBundleRequest LoadAllAssetsAsync(Type type)
		{
			var all = LoadAllAssets(type);
			return new AssetBundleRequest(all.FirstOrDefault(), all);
		}

		/// <summary>The bundle can't be read after this; with true, the assets loaded from it are destroyed too.</summary>
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (mUnloaded) return;
			mUnloaded = true;
			sLoaded.Remove(this);
			if (unloadAllLoadedObjects)
			{
				foreach (var o in mEntries.SelectMany(e => e.loaded)) DestroyImmediate(o, true);
			}
			mEntries.Clear();
		}

		/// <summary>An asset is made once and handed out again on the next load, as Unity does.</summary>
		Object Load(Entry entry, Type type)
		{
			entry.loaded.RemoveAll(o => o == null);
			var done = entry.loaded.FirstOrDefault(o => type.IsInstanceOfType(o));
			if (done != null) return done;
			var asset = Make(entry, type);
			if (asset != null)
			{
				if (string.IsNullOrEmpty(asset.name)) asset.name = entry.displayName;
				entry.loaded.Add(asset);
			}
			return asset;
		}

		static Object Make(Entry entry, Type type)
		{
			bool isText = sTextExtensions.Contains(entry.extension);
			bool isJson = entry.extension == ".json";
			string name = entry.displayName;
			if (entry.assetName == "assetbundlemanifest" && type.IsAssignableFrom(typeof(AssetBundleManifest)))
				return AssetBundleManifest.FromJson(entry.text);
			if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
				return isJson ? ScriptableObject.CreateFromJson(type, entry.text, name) : null;
			if (type == typeof(AudioMixer) && isJson)
				return entry.text.Contains("\"groups\"") || entry.text.Contains("\"floats\"") ? MixerFromJson(name, entry.text) : null;
			if (isText || isJson)
				return type.IsAssignableFrom(typeof(TextAsset)) ? MakeText(entry, name) : null;

			Type natural;
			if (sTypedExtensions.TryGetValue(entry.extension, out natural))
			{
				if (type.IsAssignableFrom(natural)) type = natural;
				else if (!(natural == typeof(Texture2D) && type == typeof(Sprite))) return null;
			}
			else if (type == typeof(Object)) return null;
			if (type == typeof(AudioMixer) && entry.text.TrimStart().StartsWith("{")) return MixerFromJson(name, entry.text);
			if (type == typeof(GameObject)) return Prefab(name, entry.text);
			return Placeholder(type, name);
		}

		/// <summary>A prefab carrying the components its text names (see the header).</summary>
		static GameObject Prefab(string name, string text)
		{
			var root = (GameObject)Placeholder(typeof(GameObject), name);
			foreach (var line in text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0))
			{
				int colon = line.IndexOf(':');
				var go = root;
				foreach (var part in colon < 0 ? new string[0] : line.Substring(0, colon).Split('/'))
				{
					var child = go.transform.Find(part);
					if (child == null)
					{
						child = GameObject.CreateAsset(part).transform;
						child.SetParent(go.transform, false);
					}
					go = child.gameObject;
				}
				foreach (var typeName in line.Substring(colon + 1).Split('+').Select(t => t.Trim()))
				{
					var component = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName) ?? a.GetType("UnityEngine." + typeName))
						.FirstOrDefault(t => t != null && typeof(Component).IsAssignableFrom(t));
					if (component == null) throw new InvalidDataException("The prefab '" + name + "' names an unknown component '" + typeName + "'.");
					go.AddComponent(component);
				}
			}
			return root;
		}

		static Object MakeText(Entry entry, string name)
		{
			return new TextAsset(entry.data, name);
		}

		/// <summary>A blank object of the type; null for a type that can't stand alone (a component).</summary>
		internal static Object Placeholder(Type type, string name)
		{
			Object o;
			if (type == typeof(GameObject))
			{
				// A prefab: an object in no scene, that Instantiate copies.
				var go = new GameObject(name);
				go.SetSceneTree(0);
				o = go;
			}
			else if (type == typeof(Texture2D) || type == typeof(Texture)) o = new Texture2D(4, 4);
			else if (type == typeof(Sprite)) o = Sprite.Create(new Texture2D(4, 4) { name = name }, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
			else if (type == typeof(Material)) o = new Material(Shader.Find("Standard"));
			else if (type == typeof(AudioMixer)) o = AudioMixer.CreateDefault(name);
			else if (typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
			else o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}

		static AudioMixer MixerFromJson(string name, string json)
		{
			var defaults = AudioMixer.CreateDefault(name);
			using (var doc = JsonDocument.Parse(json))
			{
				JsonElement groups, floats;
				var root = doc.RootElement;
				var groupPaths = root.TryGetProperty("groups", out groups) ? groups.EnumerateArray().Select(g => g.GetString()).ToList() : defaults.mGroups.Select(g => g.Key).ToList();
				var values = root.TryGetProperty("floats", out floats) ? floats.EnumerateObject().ToDictionary(p => p.Name, p => (float)p.Value.GetDouble()) : defaults.mFloats;
				return AudioMixer.Create(name, groupPaths, values);
			}
		}
	}

	public class AssetBundleRequest : AsyncOperation
	{
		/// <summary>Loads at once: the request is done when handed out.</summary>
		internal AssetBundleRequest(Object asset, Object[] allAssets)
		{
			this.asset = asset;
			this.allAssets = allAssets;
			Complete();
		}
		public Object asset { get; private set; }
		public Object[] allAssets { get; private set; }
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundleCreateRequest(AssetBundle bundle)
		{
			assetBundle = bundle;
			Complete();
		}
		public AssetBundle assetBundle { get; private set; }
	}

	/// <summary>
	/// Each bundle's hash and direct dependencies, from the JSON the builder writes:
	/// {"bundles":[{"name":"main","hash":"<32 hex>","dependencies":["other"]}]}.
	/// </summary>
	public class AssetBundleManifest : Object
	{
		readonly List<string> mNames = new List<string>();
		readonly Dictionary<string, Hash128> mHashes = new Dictionary<string, Hash128>();
		readonly Dictionary<string, string[]> mDependencies = new Dictionary<string, string[]>();

		internal static AssetBundleManifest FromJson(string json)
		{
			var manifest = new AssetBundleManifest { name = "AssetBundleManifest" };
			using (var doc = JsonDocument.Parse(json))
			{
				foreach (var b in doc.RootElement.GetProperty("bundles").EnumerateArray())
				{
					var bundleName = b.GetProperty("name").GetString();
					JsonElement hash, deps;
					manifest.mNames.Add(bundleName);
					manifest.mHashes[bundleName] = b.TryGetProperty("hash", out hash) ? Hash128.Parse(hash.GetString()) : new Hash128();
					manifest.mDependencies[bundleName] = b.TryGetProperty("dependencies", out deps) ? deps.EnumerateArray().Select(d => d.GetString()).ToArray() : new string[0];
				}
			}
			return manifest;
		}

		internal static string ToJson(IEnumerable<KeyValuePair<string, Hash128>> hashes, IDictionary<string, string[]> dependencies)
		{
			var bundles = hashes.Select(h => new Dictionary<string, object> {
				{ "name", h.Key }, { "hash", h.Value.ToString() },
				{ "dependencies", dependencies.ContainsKey(h.Key) ? dependencies[h.Key] : new string[0] } });
			return JsonSerializer.Serialize(new Dictionary<string, object> { { "bundles", bundles.ToArray() } }, new JsonSerializerOptions { WriteIndented = true });
		}

		public string[] GetAllAssetBundles() { return mNames.OrderBy(n => n, StringComparer.Ordinal).ToArray(); }
		public string[] GetAllAssetBundlesWithVariant() { return new string[0]; }
		/// <summary>An unknown bundle has the zero hash (not valid).</summary>
		public Hash128 GetAssetBundleHash(string assetBundleName)
		{
			Hash128 h;
			return assetBundleName != null && mHashes.TryGetValue(assetBundleName, out h) ? h : new Hash128();
		}
		public string[] GetDirectDependencies(string assetBundleName)
		{
			string[] d;
			return assetBundleName != null && mDependencies.TryGetValue(assetBundleName, out d) ? (string[])d.Clone() : new string[0];
		}
		/// <summary>Dependencies of dependencies too, each once.</summary>
		public string[] GetAllDependencies(string assetBundleName)
		{
			var all = new List<string>();
			var todo = new Queue<string>(GetDirectDependencies(assetBundleName));
			while (todo.Count > 0)
			{
				var d = todo.Dequeue();
				if (d == assetBundleName || all.Contains(d)) continue;
				all.Add(d);
				foreach (var dd in GetDirectDependencies(d)) todo.Enqueue(dd);
			}
			return all.ToArray();
		}
	}

	[Serializable]
	public struct Hash128 : IEquatable<Hash128>
	{
		uint m_u32_0, m_u32_1, m_u32_2, m_u32_3;

		public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3) { m_u32_0 = u32_0; m_u32_1 = u32_1; m_u32_2 = u32_2; m_u32_3 = u32_3; }

		public bool isValid { get { return (m_u32_0 | m_u32_1 | m_u32_2 | m_u32_3) != 0; } }

		/// <summary>32 hex digits; anything else gives the zero hash.</summary>
		public static Hash128 Parse(string hashString)
		{
			var u = new uint[4];
			if (hashString != null && hashString.Length == 32)
			{
				for (int i = 0; i < 4; i++)
				{
					if (!uint.TryParse(hashString.Substring(i * 8, 8), System.Globalization.NumberStyles.HexNumber, null, out u[i])) return new Hash128();
				}
			}
			return new Hash128(u[0], u[1], u[2], u[3]);
		}

		/// <summary>The MD5 of the bytes.</summary>
		internal static Hash128 Compute(byte[] data)
		{
			var d = System.Security.Cryptography.MD5.HashData(data);
			return new Hash128(BitConverter.ToUInt32(d, 0), BitConverter.ToUInt32(d, 4), BitConverter.ToUInt32(d, 8), BitConverter.ToUInt32(d, 12));
		}

		public override string ToString() { return m_u32_0.ToString("x8") + m_u32_1.ToString("x8") + m_u32_2.ToString("x8") + m_u32_3.ToString("x8"); }
		public bool Equals(Hash128 other) { return m_u32_0 == other.m_u32_0 && m_u32_1 == other.m_u32_1 && m_u32_2 == other.m_u32_2 && m_u32_3 == other.m_u32_3; }
		public override bool Equals(object obj) { return obj is Hash128 && Equals((Hash128)obj); }
		public override int GetHashCode() { return (int)(m_u32_0 ^ m_u32_1 ^ m_u32_2 ^ m_u32_3); }
		public static bool operator ==(Hash128 a, Hash128 b) { return a.Equals(b); }
		public static bool operator !=(Hash128 a, Hash128 b) { return !a.Equals(b); }
	}
}
