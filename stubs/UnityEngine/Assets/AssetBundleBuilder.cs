// Stand-in for the bundle build of Unity's editor (BuildPipeline.BuildAssetBundles), which the
// engine stand-in holds since there is no editor: it writes bundles in the stand-in's format.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public static class AssetBundleBuilder
	{
		/// <summary>Name of the file in a bundle folder that lists the bundles it depends on, one a line.</summary>
		public const string DependenciesFile = "dependencies";

		static readonly DateTimeOffset sStamp = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);

		/// <summary>
		/// Zips each folder under sourceRoot that directly holds files into
		/// outRoot/platformName/&lt;folder path relative to sourceRoot, lower-cased&gt;, one entry a file
		/// (its dependencies file and hidden or .meta files left out), and writes the manifest bundle
		/// outRoot/platformName/platformName, whose entry "AssetBundleManifest" gives each bundle's hash
		/// (MD5 of its entries) and dependencies. The platform folder is made anew. Returns the bundle names.
		/// </summary>
		public static string[] Build(string sourceRoot, string outRoot, string platformName)
		{
			var outDir = Path.Combine(outRoot, platformName);
			if (Directory.Exists(outDir)) Directory.Delete(outDir, true);
			Directory.CreateDirectory(outDir);

			var hashes = new List<KeyValuePair<string, Hash128>>();
			var dependencies = new Dictionary<string, string[]>();
			var folders = new[] { sourceRoot }.Concat(Directory.GetDirectories(sourceRoot, "*", SearchOption.AllDirectories));
			foreach (var folder in folders.OrderBy(f => f, StringComparer.Ordinal))
			{
				var files = Directory.GetFiles(folder).Select(Path.GetFileName)
					.Where(f => !f.StartsWith(".") && !f.EndsWith(".meta") && f != DependenciesFile)
					.OrderBy(f => f, StringComparer.Ordinal).ToArray();
				if (files.Length == 0) continue;
				var bundleName = Path.GetRelativePath(sourceRoot, folder).Replace('\\', '/').ToLowerInvariant();
				if (bundleName == ".") throw new IOException("Asset bundle sources must sit in folders below " + sourceRoot);

				var content = new MemoryStream();
				foreach (var f in files)
				{
					var nameBytes = Encoding.UTF8.GetBytes(f.ToLowerInvariant() + "\0");
					content.Write(nameBytes, 0, nameBytes.Length);
					var data = File.ReadAllBytes(Path.Combine(folder, f));
					content.Write(data, 0, data.Length);
				}
				var entries = files.Select(f => new KeyValuePair<string, byte[]>(f, File.ReadAllBytes(Path.Combine(folder, f))));
				WriteBundle(Path.Combine(outDir, bundleName), bundleName, entries);
				hashes.Add(new KeyValuePair<string, Hash128>(bundleName, Hash128.Compute(content.ToArray())));

				var depFile = Path.Combine(folder, DependenciesFile);
				dependencies[bundleName] = File.Exists(depFile)
					? File.ReadAllLines(depFile).Select(l => l.Trim().ToLowerInvariant()).Where(l => l.Length > 0).ToArray()
					: new string[0];
			}

			var manifest = Encoding.UTF8.GetBytes(AssetBundleManifest.ToJson(hashes, dependencies));
			WriteBundle(Path.Combine(outDir, platformName), platformName, new[] { new KeyValuePair<string, byte[]>("AssetBundleManifest", manifest) });
			return hashes.Select(h => h.Key).ToArray();
		}

		/// <summary>A bundle file: a zip of the entries, its comment the bundle's name.</summary>
		static void WriteBundle(string path, string bundleName, IEnumerable<KeyValuePair<string, byte[]>> entries)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			using (var file = File.Create(path))
			using (var zip = new ZipArchive(file, ZipArchiveMode.Create))
			{
				zip.Comment = bundleName;
				foreach (var e in entries)
				{
					var entry = zip.CreateEntry(e.Key, CompressionLevel.Optimal);
					entry.LastWriteTime = sStamp;
					using (var s = entry.Open()) s.Write(e.Value, 0, e.Value.Length);
				}
			}
		}
	}
}
