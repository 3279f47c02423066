/*
 * Registers the grid and NotesRoot nodes for destruction when the notes screen shuts down.
 */
using UnityEngine;

public class NotesScreen : BaseGameScreen {
	public override void Awake() 
	{
		base.Awake();
		
		m_nodesToDestroyOnShutdown.Add("_grid");
		m_nodesToDestroyOnShutdown.Add("NotesRoot");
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
