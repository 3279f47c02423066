/// <summary>
/// Screen that, on Awake, adds the "_grid" and "TeacherRemoteRoot" nodes to
/// m_nodesToDestroyOnShutdown inherited from BaseScreen.
/// </summary>
public class TeacherRemoteScreen : BaseScreen
{
	#region Overridden Methods

	public override void Awake() 
    {
        base.Awake(); 
  
        m_nodesToDestroyOnShutdown.Add("_grid");          
        m_nodesToDestroyOnShutdown.Add("TeacherRemoteRoot");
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
