/*
 * Top bar of the shared screen whose Awake and OnDestroy only forward to the base class.
 */
using UnityEngine;

public class RotundaSharedScreenTopInterfaceBar : Base 
{
	public override void Awake()
	{
		base.Awake();
	}

	public override void OnDestroy() 
	{
		base.OnDestroy();
	}
}
