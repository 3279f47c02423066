using UnityEngine;

/// <summary>
/// Land use screen.
/// </summary>
public class LandUseScreen : BaseGameScreen
{
	/// <summary>
	/// inits the needed components as soon as we are available.
	/// </summary>
	public override void Awake()
	{
        base.Awake();

        // These named scene nodes are added to the list removed at screen shutdown, including the
        // root this lesson depends on.
        m_nodesToDestroyOnShutdown.Add("_grid");
        m_nodesToDestroyOnShutdown.Add("LandUseRoot");
    }

	
	/// <summary>
	/// cleans up any dangling local data.
	/// </summary>
	public override void OnDestroy()
	{
        base.OnDestroy();
    }

	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Start()
	{
        base.Start();
	}
}
