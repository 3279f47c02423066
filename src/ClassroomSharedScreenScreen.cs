/*
 * Registers the grid and the shared-screen root nodes for destruction at shutdown; Start is left
 * empty and does not call the base.
 */
using UnityEngine;

public class ClassroomSharedScreenScreen : BaseScreen 
{
	public override void Awake() 
	{
		base.Awake();

		m_nodesToDestroyOnShutdown.Add("_grid");
		m_nodesToDestroyOnShutdown.Add("ClassroomSharedScreenRoot");
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	public override void Start()
	{
	}
}
