/*
 * A scene root that other classes reach through the static Instance to get the interface and the
 * questionnaire. Awake marks the land-use screen as current. Start shows the stored user's display
 * name. The cached instance is cleared on destroy and on quit.
 */
using UnityEngine;

public class LandUseRoot : Base
{
    private static LandUseRoot m_instance = null;
    public LandUseInterface m_interface;
    public LandUseQuestionnaire m_questionnaire;
    public UILabel m_userName;
    
    public static LandUseRoot Instance
    {
        get 
        {
            // Unity's object truth test also treats a destroyed root as missing, so the scene is
            // searched again lazily.
            if (!m_instance)
                m_instance = FindObjectOfType(typeof(LandUseRoot)) as LandUseRoot;
            return m_instance;
        }
    }

    void OnApplicationQuit()
    {
        // Clearing the static at quit leaves no stale reference.
        m_instance = null;
    }
	
	public override void Awake()
	{
        base.Awake();
        ScreenManager.Instance.SetCurrentScreen(ScreenManager.ScreenType.LandUse);
	}
	
	public override void Start()
	{
        base.Start();
        StorageManager.UserData profile = StorageManager.Instance.GetUserData();
        m_userName.text = profile.DisplayName;
	}
	
	public override void OnDestroy()
	{
        base.OnDestroy();
        m_interface = null;
        m_questionnaire = null;
        m_userName = null;
        // A later Instance call will search the scene again.
        m_instance = null;
	}

	public void Update () 
    {
        
	}
}
