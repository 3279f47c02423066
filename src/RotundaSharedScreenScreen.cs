/*
 * Shared-screen host that adds "_grid" and "RotundaSharedScreenRoot" to the shutdown list. Its
 * empty Start override never calls base.Start.
 */
using UnityEngine;

public class RotundaSharedScreenScreen : BaseScreen 
{
	public override void Awake()
	{
		base.Awake();
		
		m_nodesToDestroyOnShutdown.Add("_grid");
		m_nodesToDestroyOnShutdown.Add("RotundaSharedScreenRoot");
	}

	public override void OnDestroy() 
	{
		base.OnDestroy();
	}

	public override void Start()
	{

	}
}
