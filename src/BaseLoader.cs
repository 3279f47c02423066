using UnityEngine;
using System.Collections;

// Game's base: prepares the content before the game reads its data.
public class BaseLoader : MonoBehaviour
{
	// Nothing in the game loads asset bundles, so there is nothing to prepare.
	protected IEnumerator Initialize()
	{
		yield break;
	}

	// Where the content is served from; Global picks the staging server when it names "staging".
	public static string GetBasePath()
	{
		return Application.dataPath;
	}
}
