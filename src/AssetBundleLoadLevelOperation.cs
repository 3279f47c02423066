using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the level once its bundle and the bundle's dependencies are loaded. Done when the level
/// load is done, or at once on a recorded download error.
/// </summary>
public class AssetBundleLoadLevelOperation : AssetBundleLoadOperation
{
	protected string           m_assetBundleName;
	protected string           m_levelName;
	protected bool             m_isAdditive;
	protected string           m_downloadingError;
	protected AsyncOperation   m_request = null;

	public AssetBundleLoadLevelOperation (string assetbundleName, string levelName, bool isAdditive)
	{
		m_assetBundleName = assetbundleName;
		m_levelName = levelName;
		m_isAdditive = isAdditive;
	}

	// Returns true if more Update calls are required.
	public override bool Update ()
	{
		if (m_request != null)
			return false;

		LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle (m_assetBundleName, out m_downloadingError);
		if (bundle != null) {
			m_request = SceneManager.LoadSceneAsync (m_levelName, m_isAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);
			return false;
		}
		else {
			return true;
		}
	}

	public override bool IsDone ()
	{
		if (m_request == null && m_downloadingError != null) {
			Debug.LogError (m_downloadingError);
			return true;
		}

		return m_request != null && m_request.isDone;
	}
}
