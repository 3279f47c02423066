/*
 * On Awake, registers the "_grid" and "StandAloneLandingRoot" nodes for destruction at shutdown;
 * Start is left empty.
 */
using UnityEngine;

public class StandAloneLandingScreen : BaseScreen 
{
	// MonoBehaviour functions
	public override void Awake()
	{
		base.Awake();
		
		m_nodesToDestroyOnShutdown.Add("_grid");
		m_nodesToDestroyOnShutdown.Add("StandAloneLandingRoot");
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	public override void Start()
	{
	}
}
