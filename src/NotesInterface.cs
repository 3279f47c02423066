/*
 * Empty component that only forwards its lifecycle calls to the base.
 */
using UnityEngine;

public class NotesInterface : Base {
	public override void Awake() 
	{
		base.Awake();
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
