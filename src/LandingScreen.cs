/// <summary>
/// Landing screen that registers the grid and LandingRoot nodes to be destroyed when the screen
/// shuts down.
/// </summary>
public class LandingScreen : BaseScreen
{
	public LandingScreen()
	{
	}

	public override void Awake()
	{
		base.Awake();
		base.m_nodesToDestroyOnShutdown.Add("_grid");
		base.m_nodesToDestroyOnShutdown.Add("LandingRoot");
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
	}

	public override void Start()
	{
	}
}
