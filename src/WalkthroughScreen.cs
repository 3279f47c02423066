/*
 * Registers the "_grid" and WalkthroughRoot nodes for removal at shutdown; otherwise defers to its
 * base class.
 */
using UnityEngine;

public class WalkthroughScreen : BaseGameScreen {
	public override void Awake() {
		base.Awake();

		m_nodesToDestroyOnShutdown.Add("_grid");
		m_nodesToDestroyOnShutdown.Add("WalkthroughRoot");
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
	}

	public override void Start() {
		base.Start();
	}
}
