/// <summary>
/// Landing screen that, in Awake, adds the _grid and AppStoreLandingRoot nodes to the base screen's
/// list of nodes destroyed on shutdown.
/// </summary>
public class AppStoreLandingScreen : BaseScreen
{
    #region Public Methods
    public override void Awake()
    {
        base.Awake();

        m_nodesToDestroyOnShutdown.Add("_grid");
        m_nodesToDestroyOnShutdown.Add("AppStoreLandingRoot");
    }
    public override void OnDestroy()
    {
        base.OnDestroy();
    }
    public override void Start()
    {
    }
    #endregion
}
