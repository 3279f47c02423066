/*
 * Results screen whose Awake adds "_grid" and "ResultsRoot" to the base class's list of nodes
 * destroyed on shutdown.
 */
using UnityEngine;

public class ResultsScreen : BaseGameScreen 
{
	public override void Awake()
	{
		base.Awake();

		m_nodesToDestroyOnShutdown.Add("_grid");
		m_nodesToDestroyOnShutdown.Add("ResultsRoot");
	}

	public override void OnDestroy() 
	{
		base.OnDestroy();
	}

	public override void Start()
	{
		base.Start();

	}
}
