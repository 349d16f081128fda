// Stand-in for Unity's UnityEngine.Resources and TextAsset (engine not in the project).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine {

	/// Text (or bytes) of an asset file.
	public class TextAsset : Object {
		byte[] mBytes;
		string mText;
		public TextAsset() : this("") { }
		public TextAsset(string text) { mText = text ?? ""; mBytes = Encoding.UTF8.GetBytes(mText); }
		/// An asset read from a file's bytes (Resources, asset bundles).
		internal TextAsset(byte[] bytes, string name) { mBytes = bytes ?? new byte[0]; this.name = name; }
		public string text {
			get {
				if (mText == null) {
					int bom = mBytes.Length >= 3 && mBytes[0] == 0xEF && mBytes[1] == 0xBB && mBytes[2] == 0xBF ? 3 : 0;
					mText = Encoding.UTF8.GetString(mBytes, bom, mBytes.Length - bom);
				}
				return mText;
			}
		}
		public byte[] bytes { get { return mBytes; } }
		public override string ToString() { return text; }
	}

	/// Loads assets from files under rootPath: a file's name less its extension is the asset's name.
	/// TextAsset from a file's bytes, a ScriptableObject type from JSON, nothing for other types.
	public static class Resources {
		static string sRootPath;
		static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>();

		/// The Resources folder; unless set, the first `src/Resources` found upward from the program's folder or the current one.
		public static string rootPath {
			get { return sRootPath ??= FindRoot(AppContext.BaseDirectory) ?? FindRoot(Directory.GetCurrentDirectory()); }
			set { sRootPath = value; sCache.Clear(); }
		}
		static string FindRoot(string from) {
			for (var d = new DirectoryInfo(from); d != null; d = d.Parent) {
				var p = Path.Combine(d.FullName, "src", "Resources");
				if (Directory.Exists(p)) return p;
			}
			return null;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance) {
			var root = rootPath;
			if (root == null || string.IsNullOrEmpty(path)) return null;
			string dir = Path.Combine(root, Path.GetDirectoryName(path) ?? ""), name = Path.GetFileName(path);
			if (!Directory.Exists(dir)) return null;
			foreach (var f in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)) {
				if (f.EndsWith(".meta") || Path.GetFileNameWithoutExtension(f) != name) continue;
				var asset = LoadFile(f, systemTypeInstance);
				if (asset != null) return asset;
			}
			return null;
		}
		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		/// Every asset of the type in the folder and the folders below it.
		public static Object[] LoadAll(string path, Type systemTypeInstance) {
			var root = rootPath;
			string dir = root == null ? null : Path.Combine(root, path ?? "");
			if (dir == null || !Directory.Exists(dir)) return new Object[0];
			return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal)
				.Select(f => LoadFile(f, systemTypeInstance)).Where(a => a != null).ToArray();
		}

		static Object LoadFile(string file, Type type) {
			bool text = type.IsAssignableFrom(typeof(TextAsset));
			string key = (text ? "" : type.FullName) + "|" + file;
			if (sCache.TryGetValue(key, out var cached) && cached) return cached;
			string name = Path.GetFileNameWithoutExtension(file);
			Object asset = null;
			if (text) asset = new TextAsset(File.ReadAllBytes(file), name);
			else if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(ScriptableObject))
				asset = ScriptableObject.CreateFromJson(type, new TextAsset(File.ReadAllBytes(file), name).text, name);
			if (asset != null) sCache[key] = asset;
			return asset;
		}

		/// Unloads nothing that is still used; the operation is done at once.
		public static AsyncOperation UnloadUnusedAssets() {
			foreach (var k in sCache.Where(p => !p.Value).Select(p => p.Key).ToArray()) sCache.Remove(k);
			var op = new AsyncOperation();
			op.Complete();
			return op;
		}
		public static void UnloadAsset(Object assetToUnload) {
			foreach (var k in sCache.Where(p => p.Value == assetToUnload).Select(p => p.Key).ToArray()) sCache.Remove(k);
		}
		internal static void Reset() { sCache.Clear(); }
	}
}
