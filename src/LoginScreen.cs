/// <summary>
/// Login screen that registers the grid and LoginRoot nodes to be destroyed on shutdown.
/// </summary>
public class LoginScreen : BaseScreen
{
	public LoginScreen()
	{
	}

	public override void Awake()
	{
		base.Awake();
		base.m_nodesToDestroyOnShutdown.Add("_grid");
		base.m_nodesToDestroyOnShutdown.Add("LoginRoot");
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
	}

	public override void Start()
	{
	}
}
