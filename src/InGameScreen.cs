/*
 * Registers the in-game scene's root node names with the base screen for destruction on shutdown;
 * the other overrides only call the base.
 */
#pragma warning disable 219, 168, 414

using UnityEngine;

public class InGameScreen : BaseGameScreen
{	
	public override void Awake()
	{
		base.Awake();
		
		m_nodesToDestroyOnShutdown.Add( "_grid" );
		m_nodesToDestroyOnShutdown.Add( "InGameRoot" );
		m_nodesToDestroyOnShutdown.Add( "InGameWorld" );		
		m_nodesToDestroyOnShutdown.Add( "InGameWorldLocation" );
	}
	
	public override void OnDestroy() {
		base.OnDestroy();		
	}
	
	public override void Start() {
		base.Start();	
	}
}
