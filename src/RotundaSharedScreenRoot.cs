/*
 * Root of the shared screen. Awake loads "rotunda.xml" and connects as RotundaSharedScreenServer,
 * and ResetSharedScreen runs the base reset before clearing the world map's data.
 */
using UnityEngine;

public class RotundaSharedScreenRoot : SharedScreenRootBase 
{
	public RotundaSharedScreenWorldMap m_worldMap;

	public override void Awake()
	{
		base.Awake();

		LoadConfigFile("rotunda.xml");

		NetworkManager.Instance.ConnectAs(NetworkManager.ConnectionType.RotundaSharedScreenServer);
	}

	public override void OnDestroy() 
	{
		base.OnDestroy();

		m_worldMap = null;
	}

	public void Update()
	{

	}

	public override void ResetSharedScreen()
	{
		base.ResetSharedScreen();

		m_worldMap.ResetData();
	}
}
