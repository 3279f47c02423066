using System.IO;
using System.Threading;
using Xunit;

public class AssetBundleTests : EngineTest
{
	[Fact]
	public void LoadsABundleAndAnAssetFromItsFolderAndReportsAMissingOne()
	{
		Directory.CreateDirectory(Path.Combine(DataPath, "Bundles"));
		// The bundle is a folder named after it, and the asset is a JSON file in it named after
		// the asset.
		Directory.CreateDirectory(Path.Combine(DataPath, "stages"));
		File.WriteAllText(Path.Combine(DataPath, "Bundles", "AssetBundleManifest.json"), "{\"bundles\":{\"stages\":[]}}");
		File.WriteAllText(Path.Combine(DataPath, "stages", "Canada.json"), "{\"m_maxWaterUnits\":40}");
		AssetBundleManager.BaseDownloadingURL = DataPath + "/";

		AssetBundleLoadManifestOperation manifest = AssetBundleManager.Initialize("Bundles");
		// The manifest must finish loading before any bundle is asked for. The sleep lets the
		// download task run between frames.
		RunUntil(() => { Thread.Sleep(1); return manifest.IsDone(); });
		AssetBundleLoadAssetOperation asset = AssetBundleManager.LoadAssetAsync("stages", "Canada", typeof(StageAsset));
		AssetBundleLoadOperation level = AssetBundleManager.LoadLevelAsync("stages", "Canada", true);
		// A bundle the manifest does not name still completes, with no asset and an error that
		// names the bundle.
		AssetBundleLoadAssetOperation missing = AssetBundleManager.LoadAssetAsync("nothing", "Canada", typeof(StageAsset));
		RunUntil(() => { Thread.Sleep(1); return asset.IsDone() && level.IsDone() && missing.IsDone(); });

		Assert.Equal(40, asset.GetAsset<StageAsset>().m_maxWaterUnits);
		Assert.Null(missing.GetAsset<StageAsset>());
		string error;
		Assert.Null(AssetBundleManager.GetLoadedAssetBundle("nothing", out error));
		Assert.Contains("nothing", error);
	}
}
