/*
 * Game-screen wrapper whose Awake adds "_grid" and "WhereInTheWorldRoot" to the base class's list
 * of nodes to destroy on shutdown.
 */
using UnityEngine;

public class WhereInTheWorldScreen : BaseGameScreen
{
    public override void Awake()
    {
        base.Awake();
        
        m_nodesToDestroyOnShutdown.Add("_grid");
        m_nodesToDestroyOnShutdown.Add("WhereInTheWorldRoot");
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

	// Use this for initialization
    public override void Start()
    {
        base.Start();
    }
}
