// Stand-in for Unity's AssetBundle, AssetBundleRequest, AssetBundleManifest, Hash128 and the WWW
// bundle members: a bundle is a folder on this machine, an asset is <folder>/<asset name>.json read
// into a new object of the asked type, and the manifest is the asset "AssetBundleManifest" of the
// manifest bundle, listing each bundle with its dependencies: {"bundles":{"ui":["common"]}}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		readonly string m_folder;
		internal AssetBundle(string folder) { m_folder = folder; name = Path.GetFileName(folder); }

		public AssetBundleRequest LoadAssetAsync(string assetName, Type type)
		{
			string file = Path.Combine(m_folder, assetName + ".json");
			if (!File.Exists(file))
				return new AssetBundleRequest();
			Object asset = (Object)Activator.CreateInstance(type, true);
			JsonConvert.PopulateObject(File.ReadAllText(file), asset);
			asset.name = assetName;
			return new AssetBundleRequest { asset = asset };
		}

		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public class AssetBundleManifest : Object
	{
		[JsonProperty("bundles")] Dictionary<string, string[]> m_bundles = new Dictionary<string, string[]>();

		public string[] GetAllAssetBundlesWithVariant() { return m_bundles.Keys.Where(n => n.Contains('.')).ToArray(); }
		public string[] GetAllDependencies(string assetBundleName) { string[] d; return m_bundles.TryGetValue(assetBundleName, out d) ? (string[])d.Clone() : new string[0]; }
		// Bundles are read from their folder each time and never cached, so the hash is not used.
		public Hash128 GetAssetBundleHash(string assetBundleName) { return new Hash128(); }
	}

	public struct Hash128 { }

	public partial class WWW
	{
		public static WWW LoadFromCacheOrDownload(string url, Hash128 hash, uint crc) { return new WWW(url); }

		// The bundle at a folder address; null for anything else.
		public AssetBundle assetBundle
		{
			get
			{
				string folder = url.StartsWith("file://") ? url.Substring(7) : url;
				return isDone && error == null && Directory.Exists(folder) ? new AssetBundle(folder) : null;
			}
		}
	}
}
