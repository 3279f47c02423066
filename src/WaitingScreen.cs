/*
 * Waiting screen that marks the "_grid" and "WaitingRoot" nodes for destruction on shutdown.
 */
using UnityEngine;

public class WaitingScreen : BaseGameScreen {
    
	public override void Awake () {
	    base.Awake();

        m_nodesToDestroyOnShutdown.Add("_grid");
        m_nodesToDestroyOnShutdown.Add("WaitingRoot");
	}
	
	public override void OnDestroy () {
	    base.OnDestroy();	
	}

    public override void Start()
    {
        base.Start();
    }
}
