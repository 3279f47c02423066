using UnityEngine;
using System.Collections.Generic;

// A screen: ScreenManager adds it when the screen is shown and destroys it when the screen
// changes; the root nodes named here go with it.
public class BaseScreen : Base
{
	protected List<string> m_nodesToDestroyOnShutdown = new List<string>() { "CommonMenuRoot" };

	public override void OnDestroy()
	{
		base.OnDestroy();
		foreach (string nodeName in m_nodesToDestroyOnShutdown)
		{
			GameObject node = GameObject.Find(nodeName);
			if (node != null)
			{
				Destroy(node);
			}
		}
	}
}
