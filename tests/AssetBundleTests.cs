/*
 * Tests for AssetBundleManager that build bundle folders and a JSON manifest under DataPath, point
 * the manager's download URL there, and poll its operations through the engine loop until they
 * finish. Initialize must run before any load, because it loads the manifest that lists each
 * bundle's dependencies. Stage writes the one asset, Canada, with m_maxWaterUnits 40, and the
 * assertions read that value back. The cases cover a good bundle and a missing one, loading again
 * after a bundle or its dependency failed, and load counts that keep a bundle and its dependency
 * until the last unload.
 */
using System.IO;
using System.Threading;
using Xunit;

public class AssetBundleTests : EngineTest
{
	// The manifest bundle of this test, with its bundles and their dependencies, loaded.
	void Initialize(string manifestBundle, string bundles)
	{
		Directory.CreateDirectory(Path.Combine(DataPath, manifestBundle));
		// The manifest maps each bundle name to a list of dependency names, e.g.
		// {"late":["lateparts"]}.
		File.WriteAllText(Path.Combine(DataPath, manifestBundle, "AssetBundleManifest.json"), "{\"bundles\":" + bundles + "}");
		// Points downloads at DataPath, where the test creates the bundle folders.
		AssetBundleManager.BaseDownloadingURL = DataPath + "/";
		AssetBundleLoadManifestOperation manifest = AssetBundleManager.Initialize(manifestBundle);
		// Each check sleeps 1 ms so the poll does not spin while the manifest loads; every wait
		// below polls the same way.
		RunUntil(() => { Thread.Sleep(1); return manifest.IsDone(); });
	}

	// A bundle folder holding the asset Canada.
	void Stage(string bundle)
	{
		Directory.CreateDirectory(Path.Combine(DataPath, bundle));
		File.WriteAllText(Path.Combine(DataPath, bundle, "Canada.json"), "{\"m_maxWaterUnits\":40}");
	}

	static AssetBundleLoadAssetOperation LoadCanada(string bundle)
	{
		AssetBundleLoadAssetOperation asset = AssetBundleManager.LoadAssetAsync(bundle, "Canada", typeof(StageAsset));
		RunUntil(() => { Thread.Sleep(1); return asset.IsDone(); });
		return asset;
	}

	[Fact]
	public void LoadsABundleAndAnAssetFromItsFolderAndReportsAMissingOne()
	{
		Stage("stages");
		Initialize("Bundles", "{\"stages\":[]}");
		AssetBundleLoadAssetOperation asset = AssetBundleManager.LoadAssetAsync("stages", "Canada", typeof(StageAsset));
		AssetBundleLoadOperation level = AssetBundleManager.LoadLevelAsync("stages", "Canada", true);
		// The bundle "nothing" has no folder and is not in the manifest, so this load is expected
		// to finish with no asset.
		AssetBundleLoadAssetOperation missing = AssetBundleManager.LoadAssetAsync("nothing", "Canada", typeof(StageAsset));
		RunUntil(() => { Thread.Sleep(1); return asset.IsDone() && level.IsDone() && missing.IsDone(); });

		Assert.Equal(40, asset.GetAsset<StageAsset>().m_maxWaterUnits);
		Assert.Null(missing.GetAsset<StageAsset>());
		string error;
		// The failed bundle gives null, and its error names the bundle.
		Assert.Null(AssetBundleManager.GetLoadedAssetBundle("nothing", out error));
		Assert.Contains("nothing", error);
	}

	[Fact]
	public void AFailedBundleOrDependencyIsDownloadedAgainWhenLoadedAgain()
	{
		Initialize("Failures", "{\"late\":[\"lateparts\"],\"farm\":[\"lost\"]}");
		Directory.CreateDirectory(Path.Combine(DataPath, "lateparts"));
		// Only the dependency folder exists, so late fails, and the second load fails too; once
		// late is staged the third load succeeds, so a failure does not stick from one load to the
		// next.
		Assert.Null(LoadCanada("late").GetAsset<StageAsset>());
		Assert.Null(LoadCanada("late").GetAsset<StageAsset>());
		Stage("late");
		Assert.Equal(40, LoadCanada("late").GetAsset<StageAsset>().m_maxWaterUnits);

		// A missing dependency fails the bundle; unloaded and loaded again once it is there, it loads.
		Stage("farm");
		Assert.Null(LoadCanada("farm").GetAsset<StageAsset>());
		AssetBundleManager.UnloadAssetBundle("farm");
		Directory.CreateDirectory(Path.Combine(DataPath, "lost"));
		Assert.Equal(40, LoadCanada("farm").GetAsset<StageAsset>().m_maxWaterUnits);
	}

	[Fact]
	public void ABundleAndItsDependencyStayLoadedUntilEveryLoadIsUnloaded()
	{
		Initialize("Counts", "{\"menus\":[\"icons\"]}");
		Directory.CreateDirectory(Path.Combine(DataPath, "menus"));
		Directory.CreateDirectory(Path.Combine(DataPath, "icons"));
		// Two loads while the download is in flight, one after it has finished.
		AssetBundleLoadOperation first = AssetBundleManager.LoadAssetBundleAsync("menus");
		AssetBundleManager.LoadAssetBundleAsync("menus");
		RunUntil(() => { Thread.Sleep(1); return first.IsDone(); });
		AssetBundleManager.LoadAssetBundleAsync("menus");
		string error;
		// Three loads give a count of three, so after each of the first two unloads both menus and
		// its dependency icons remain loaded.
		for (int i = 0; i < 2; ++i)
		{
			AssetBundleManager.UnloadAssetBundle("menus");
			Assert.NotNull(AssetBundleManager.GetLoadedAssetBundle("menus", out error));
			Assert.NotNull(AssetBundleManager.GetLoadedAssetBundle("icons", out error));
		}
		// The third unload drops the last count and releases icons together with menus.
		AssetBundleManager.UnloadAssetBundle("menus");
		Assert.Null(AssetBundleManager.GetLoadedAssetBundle("menus", out error));
		Assert.Null(AssetBundleManager.GetLoadedAssetBundle("icons", out error));
	}
}
