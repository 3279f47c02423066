/*
 * Screen for the external-video explanation; its Awake queues the "_grid" and
 * ExplainExternalVideosRoot nodes for destruction at shutdown.
 */
using UnityEngine;

public class ExplainExternalVideosScreen : BaseScreen
{
    public override void Awake() {
		base.Awake();
		
		m_nodesToDestroyOnShutdown.Add("_grid");
		m_nodesToDestroyOnShutdown.Add("ExplainExternalVideosRoot");
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
	}

	public override void Start() {
    }
}
