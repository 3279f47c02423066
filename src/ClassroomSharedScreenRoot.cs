/*
 * Sets up the classroom shared screen. After the base setup it loads the classroom configuration
 * and connects to the network as the shared-screen server.
 */
using UnityEngine;

public class ClassroomSharedScreenRoot : SharedScreenRootBase
{
	public override void Awake()
	{
		base.Awake();

		LoadConfigFile("classroom.xml");
		//
		// connect to network
		//
		NetworkManager.Instance.ConnectAs(NetworkManager.ConnectionType.ClassroomSharedScreenServer);
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
	}

	public void Update()
	{

	}

	public override void ResetSharedScreen()
	{
		base.ResetSharedScreen();
	}
}
