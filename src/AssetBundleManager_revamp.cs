using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Can be yielded from a coroutine: MoveNext stays true until IsDone, and Current is always null.
/// Update returns true while AssetBundleManager must keep calling it.
/// </summary>
public abstract class AssetBundleLoadOperation : IEnumerator
{
	public abstract bool Update ();
	public abstract bool IsDone ();

	#region IEnumerator implementation

	public bool MoveNext ()
	{
		return !IsDone ();
	}

	public void Reset ()
	{
	}

	public object Current {
		get {
			return null;
		}
	}
	#endregion
}

/// <summary>
/// Finished from the start, so a coroutine yielding it continues on the next step.
/// </summary>
public class AssetBundleLoadLevelSimulationOperation : AssetBundleLoadOperation
{
	public AssetBundleLoadLevelSimulationOperation ()
	{
	}
	
	public override bool Update ()
	{
		return false;
	}

	public override bool IsDone ()
	{
		return true;
	}
}

public class AssetBundleLoadAssetBundleOperation : AssetBundleLoadOperation
{
	protected string m_assetBundleName;

	public AssetBundleLoadAssetBundleOperation (string assetbundleName)
	{
		m_assetBundleName = assetbundleName;
	}

	public override bool Update ()
	{
		return (!IsDone ());
	}

	/// <summary>
	/// A recorded download error also counts as done, so waiters are released. Otherwise it is done
	/// once the bundle and all its recorded dependencies are loaded.
	/// </summary>
	public override bool IsDone ()
	{
		string error;
		LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle (m_assetBundleName, out error);
		if (error != null) {
			Debug.LogError (error);
			return true;
		}
		else
			return (bundle != null);
	}
}

public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
{
	public abstract T GetAsset<T> () where T:UnityEngine.Object;
}

public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
{
	UnityEngine.Object m_SimulatedObject;
	
	public AssetBundleLoadAssetOperationSimulation (UnityEngine.Object simulatedObject)
	{
		m_SimulatedObject = simulatedObject;
	}

	public override T GetAsset<T> ()
	{
		return m_SimulatedObject as T;
	}
	
	public override bool Update ()
	{
		return false;
	}

	public override bool IsDone ()
	{
		return true;
	}
}

public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
{
	protected string           m_assetBundleName;
	protected string           m_assetName;
	protected string           m_downloadingError;
	protected System.Type      m_type;
	protected AssetBundleRequest m_request = null;

	public AssetBundleLoadAssetOperationFull (string bundleName, string assetName, System.Type type)
	{
		m_assetBundleName = bundleName;
		m_assetName = assetName;
		m_type = type;
	}

	/// <summary>
	/// Null until the asset request exists and has completed.
	/// </summary>
	public override T GetAsset<T> ()
	{
		if (m_request != null && m_request.isDone)
			return m_request.asset as T;
		else
			return null;
	}

	
	// Returns true if more Update calls are required.
	public override bool Update ()
	{
		// Once the request is issued the manager stops calling Update; completion is read through
		// IsDone.
		if (m_request != null)
			return false;
		
		// The out parameter is refreshed on every call, so an error recorded for this bundle
		// reaches IsDone.
		LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle (m_assetBundleName, out m_downloadingError);
		if (bundle != null && bundle.m_assetBundle != null) {
			m_request = bundle.m_assetBundle.LoadAssetAsync (m_assetName, m_type);
			return false;
		}
		else {
			return true;
		}
	}

	public override bool IsDone ()
	{
		// Return if meeting downloading error.
		// m_DownloadingError might come from the dependency downloading.
		if (m_request == null && m_downloadingError != null) {
			Debug.LogError (m_downloadingError);
			return true;
		}
		
		return m_request != null && m_request.isDone;
	}
}

public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
{
	public AssetBundleLoadManifestOperation (string bundleName, string assetName, System.Type type)
		: base (bundleName, assetName, type)
	{
	}

	public override bool Update ()
	{
		// Stays in progress until the manifest asset itself has loaded, then publishes it for
		// variant remapping, hashes and dependency lookup.
		base.Update ();
		
		if (m_request != null && m_request.isDone) {
			AssetBundleManager.AssetBundleManifestObject = GetAsset<AssetBundleManifest> ();
			return false;
		}
		else
			return true;
	}
}


/// <summary>
/// The count starts at 1 for the load that created it. Each repeat load adds one, and the bundle is
/// unloaded when it drops back to zero.
/// </summary>
public class LoadedAssetBundle
{
	public AssetBundle m_assetBundle;
	public int         m_referencedCount;

	public LoadedAssetBundle (AssetBundle assetBundle)
	{
		m_assetBundle = assetBundle;
		m_referencedCount = 1;
	}
}

public class AssetBundleManager : MonoBehaviour
{
	/// <summary>
	/// The bundle name is appended directly, so this must end with the path separator.
	/// </summary>
	static string                                     m_baseDownloadingURL = string.Empty;
	static string[]                                   m_variants = new string[]{};
	static AssetBundleManifest                        m_assetBundleManifest = null;

	static Dictionary<string, LoadedAssetBundle>    m_loadedAssetBundles    = new Dictionary<string, LoadedAssetBundle> ();
	static Dictionary<string, WWW>                  m_downloadingWWWs       = new Dictionary<string, WWW> ();
	static Dictionary<string, string>               m_downloadingErrors     = new Dictionary<string, string> ();
	static List<AssetBundleLoadOperation>           m_inProgressOperations  = new List<AssetBundleLoadOperation> ();
	static Dictionary<string, string[]>             m_dependencies          = new Dictionary<string, string[]> ();
	static Dictionary<string, int>                  m_downloadingReferences = new Dictionary<string, int> ();


	
	
	static public string BaseDownloadingURL {
		get { return m_baseDownloadingURL; }
		set { m_baseDownloadingURL = value; }
	}
	/// <summary>
	/// Order is priority: an earlier entry wins when several variants of a bundle exist.
	/// </summary>
	static public string[] Variants {
		get { return m_variants; }
		set { m_variants = value; }
	}
	static public AssetBundleManifest AssetBundleManifestObject {
		set { m_assetBundleManifest = value; }
	}

	// Get loaded AssetBundle, only return vaild object when all the dependencies are downloaded successfully.
	static public LoadedAssetBundle GetLoadedAssetBundle (string assetBundleName, out string error)
	{
		// A download error for the bundle itself takes precedence over any loaded copy.
		if (m_downloadingErrors.TryGetValue (assetBundleName, out error))
			return null;
		
		LoadedAssetBundle bundle = null;
		m_loadedAssetBundles.TryGetValue (assetBundleName, out bundle);
		if (bundle == null)
			return null;
		
		// No dependencies are recorded, only the bundle itself is required.
		string[] dependencies = null;
		if (!m_dependencies.TryGetValue (assetBundleName, out dependencies))
			return bundle;
        

		// Make sure all dependencies are loaded
		foreach (var dependency in dependencies) {
			if (m_downloadingErrors.TryGetValue (dependency, out error))
				return null;
            
			// Wait all the dependent assetBundles being loaded.
			LoadedAssetBundle dependentBundle;
			m_loadedAssetBundles.TryGetValue (dependency, out dependentBundle);
			if (dependentBundle == null)
				return null;
		}
		
		return bundle;
	}


	/// <summary>
	/// Creates the persistent object whose Update drives all downloads. Other loads need the
	/// manifest for hashes and dependencies, so wait on the returned operation first.
	/// </summary>
	static public AssetBundleLoadManifestOperation Initialize (string manifestAssetBundleName)
	{
		var go = new GameObject ("AssetBundleManager", typeof(AssetBundleManager));
		DontDestroyOnLoad (go);

		LoadAssetBundle (manifestAssetBundleName, true);
		var operation = new AssetBundleLoadManifestOperation (manifestAssetBundleName, "AssetBundleManifest", typeof(AssetBundleManifest));
		m_inProgressOperations.Add (operation);
		
		return operation;
	}

	// Load AssetBundle and its dependencies.
	static protected void LoadAssetBundle (string assetBundleName, bool isLoadingAssetBundleManifest = false)
	{
		// The manifest bundle is never remapped and never has dependencies loaded.
		if (!isLoadingAssetBundleManifest)
			assetBundleName = RemapVariantName (assetBundleName);
		
		// Dependencies are requested only when this call started a new download. An already loaded
		// or downloading bundle had them requested earlier.
		bool loadingFlagged = LoadAssetBundleInternal (assetBundleName, isLoadingAssetBundleManifest);
		if (!loadingFlagged && !isLoadingAssetBundleManifest)
			LoadDependencies (assetBundleName);
	}


	// Remaps the asset bundle name to the best fitting asset bundle variant.
	static protected string RemapVariantName (string assetBundleName)
	{
		if (m_assetBundleManifest == null)
			return assetBundleName;
		
		string[] bundlesWithVariant = m_assetBundleManifest.GetAllAssetBundlesWithVariant ();
		
		// If the asset bundle doesn't have variant, simply return.
		if (System.Array.IndexOf (bundlesWithVariant, assetBundleName) < 0)
			return assetBundleName;
		
		// Names are split as base.variant. With Variants {"hd","sd"} and candidates "ui.sd" and
		// "ui.hd", "ui.hd" wins because "hd" has index 0.
		string[] split = assetBundleName.Split ('.');
		int bestFit = System.Int32.MaxValue;
		int bestFitIndex = -1;
		// Loop all the assetBundles with variant to find the best fit variant asseetBundle.
		for (int i = 0; i < bundlesWithVariant.Length; i++) {
			string[] curSplit = bundlesWithVariant [i].Split ('.');
			if (curSplit [0] != split [0])
				continue;
			
			int found = System.Array.IndexOf (m_variants, curSplit [1]);
			if (found != -1 && found < bestFit) {
				bestFit = found;
				bestFitIndex = i;
			}
		}
		// If no candidate's variant is listed in Variants, the name is returned unchanged.
		if (bestFitIndex != -1)
			return bundlesWithVariant [bestFitIndex];
        
		return assetBundleName;
	}

	// Where we actuals call WWW to download the assetBundle.
	static protected bool LoadAssetBundleInternal (string assetBundleName, bool isLoadingAssetBundleManifest)
	{
		LoadedAssetBundle bundle = null;
		m_loadedAssetBundles.TryGetValue (assetBundleName, out bundle);
		// Already loaded: only the count goes up, and true tells the caller no new download began.
		if (bundle != null) {
			bundle.m_referencedCount++;
			return true;
		}
		
		// A download already in flight is shared; its reference is added once the bundle loads.
		if (m_downloadingWWWs.ContainsKey (assetBundleName)) {
			int references;
			m_downloadingReferences.TryGetValue (assetBundleName, out references);
			m_downloadingReferences [assetBundleName] = references + 1;
			return true;
		}
		
		WWW download = null;
		// A CRC of 0 skips the CRC check. The hash lets a cached copy with the same hash be
		// reused.
		string url = m_baseDownloadingURL + assetBundleName;
		// A new download replaces the error of the last one.
		m_downloadingErrors.Remove (assetBundleName);

        // For manifest assetbundle, always download it as we don't have hash for it.
        if(isLoadingAssetBundleManifest)
			download = new WWW(url);
		else
			download = WWW.LoadFromCacheOrDownload (url, m_assetBundleManifest.GetAssetBundleHash (assetBundleName), 0);

		m_downloadingWWWs.Add (assetBundleName, download);
	
		return false;
	}



	// Where we get all the dependencies and load them all.
	static protected void LoadDependencies (string assetBundleName)
	{
		if (m_assetBundleManifest == null) {
			Debug.LogError ("Please initialize AssetBundleManifest by calling AssetBundleManager.Initialize()");
			return;
		}
		
		// Get dependecies from the AssetBundleManifest object..
		string[] dependencies = m_assetBundleManifest.GetAllDependencies (assetBundleName);
		// With no dependencies nothing is recorded, and GetLoadedAssetBundle treats the bundle as
		// standalone.
		if (dependencies.Length == 0)
			return;

		// Remapped before recording, so readiness checks and unloads use the same names that were
		// downloaded. A bundle whose download failed and that was not unloaded is recorded again.
		for (int i = 0; i < dependencies.Length; i++)
			dependencies [i] = RemapVariantName (dependencies [i]);
		
		// Record and load all dependencies.
		m_dependencies [assetBundleName] = dependencies;

		for (int i = 0; i < dependencies.Length; i++)
		{
			LoadAssetBundleInternal (dependencies [i], false);
		}


	}

	static public void UnloadAssetBundle (string assetBundleName)
	{
		// The bundle is released first; once it is unloaded (or never loaded), every recorded
		// dependency is released once and the record is dropped.
		UnloadAssetBundleInternal (assetBundleName);
		if (!m_loadedAssetBundles.ContainsKey (assetBundleName))
			UnloadDependencies (assetBundleName);
	}

	static protected void UnloadDependencies (string assetBundleName)
	{
		string[] dependencies = null;
		if (!m_dependencies.TryGetValue (assetBundleName, out dependencies))
			return;

		// Loop dependencies.
		foreach (var dependency in dependencies) {
			UnloadAssetBundleInternal (dependency);
		}
		m_dependencies.Remove (assetBundleName);
	}

	static protected void UnloadAssetBundleInternal (string assetBundleName)
	{
		// Read directly, so a bundle whose dependency failed or is still loading is released too.
		LoadedAssetBundle bundle = null;
		m_loadedAssetBundles.TryGetValue (assetBundleName, out bundle);
		if (bundle == null)
			return;

		if (--bundle.m_referencedCount == 0) {
			// Passing false keeps objects already loaded from the bundle alive.
			bundle.m_assetBundle.Unload (false);
			m_loadedAssetBundles.Remove (assetBundleName);
		}
	}
	
	void Update ()
	{
		// Collect all the finished WWWs in local variable, remove then after foreach loop, beacause you can't remove entry when foreach on the dictionary.
		var keysToRemove = new List<string> ();
		// Errors are checked before isDone. A failed name stays in m_downloadingErrors until a new
		// download of it starts.
		foreach (var keyValue in m_downloadingWWWs) {
			var download = keyValue.Value;
			
			// If downloading fails.
			if (download.error != null) {
                Debug.Log("Download error:" + download.error);
				m_downloadingErrors.Add (keyValue.Key, download.error);
				keysToRemove.Add (keyValue.Key);
				continue;
			}
			
			// If downloading succeeds.
			if (download.isDone) {
				LoadedAssetBundle loaded = new LoadedAssetBundle (download.assetBundle);
				int references;
				if (m_downloadingReferences.TryGetValue (keyValue.Key, out references))
					loaded.m_referencedCount += references;
				m_loadedAssetBundles.Add (keyValue.Key, loaded);
				keysToRemove.Add (keyValue.Key);
			}
		}

		// Remove the finished WWWs.
		foreach (var key in keysToRemove) {
			var download = m_downloadingWWWs [key];
			m_downloadingWWWs.Remove (key);
			m_downloadingReferences.Remove (key);
			download.Dispose ();
		}



		// The index advances only when the item is kept, so a removal does not skip the next
		// operation.
		int i = 0;
		while (i < m_inProgressOperations.Count) {
			if (!m_inProgressOperations [i].Update ()) {
				m_inProgressOperations.RemoveAt (i);
			}
			else
				i++;
		}
	}



	// Load asset from the given assetBundle.
	static public AssetBundleLoadAssetOperation LoadAssetAsync (string assetBundleName, string assetName, System.Type type)
	{
		AssetBundleLoadAssetOperation operation = null;

        LoadAssetBundle(assetBundleName);
        operation = new AssetBundleLoadAssetOperationFull(assetBundleName, assetName, type);
        
		// Queued so the manager's Update drives it; the caller may yield the returned operation.
		m_inProgressOperations.Add (operation);
		
		return operation;
	}

	// Load level from the given assetBundle.
	static public AssetBundleLoadOperation LoadLevelAsync (string assetBundleName, string levelName, bool isAdditive)
	{
		AssetBundleLoadOperation operation = null;

        LoadAssetBundle(assetBundleName);
        operation = new AssetBundleLoadLevelOperation(assetBundleName, levelName, isAdditive);

		m_inProgressOperations.Add (operation);
		
		return operation;
	}

	// Load asset bundle from the given assetBundle.
	static public AssetBundleLoadOperation LoadAssetBundleAsync (string assetBundleName)
	{
		AssetBundleLoadOperation operation = null;

        LoadAssetBundle(assetBundleName);
        operation = new AssetBundleLoadAssetBundleOperation(assetBundleName);

		m_inProgressOperations.Add (operation);

		return operation;
	}



}
