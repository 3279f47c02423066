/*
 * Acts as the scene hub that other components reach through Instance to get the questionnaire,
 * banner, clock, results and help windows. Instance is found lazily and cleared on quit and on
 * destroy, so a later lookup searches the new scene. Awake registers the current screen type and
 * sets the clock to fifteen minutes. Start fills the user-name label from the stored user data.
 */
using UnityEngine;

public class WhereInTheWorldRoot : Base
{
    /// <summary>
    /// Passed to the clock in Awake as the game length.
    /// </summary>
    public const float DURATION_MINUTES = 15.0f;

    public WhereInTheWorldQuestionnaire m_questionnaire;
    public WhereInTheWorldBanner m_banner;
    public WhereInTheWorldClock m_clock;
    public WhereInTheWorldResultsWindow m_resultsWindow;
    public WhereInTheWorldHelpWindow m_helpWindow;
    public UILabel m_userName;

    private static WhereInTheWorldRoot m_instance = null;
    public static WhereInTheWorldRoot Instance
    {
        get
        {
            if(m_instance == null)
            {
                // The scene is searched only while the cache is null. If no root exists, the
                // getter returns null and the search runs again on the next access.
                m_instance = FindObjectOfType(typeof(WhereInTheWorldRoot)) as WhereInTheWorldRoot;
            }
            return m_instance;
        }
    }

    void OnApplicationQuit()
    {
        m_instance = null;
    }

    // Use this for initialization
    public override void Awake () 
	{
        base.Awake();

        ScreenManager.Instance.SetCurrentScreen(ScreenManager.ScreenType.WhereInTheWorld);

        m_clock.Setup(DURATION_MINUTES, 0.0f);
    }

    public override void Start()
    {
        base.Start();

        StorageManager.UserData userData = StorageManager.Instance.GetUserData();
        m_userName.text = userData.DisplayName;
    }
	
	public override void OnDestroy()
    {
        base.OnDestroy();

        m_questionnaire = null;
        m_banner = null;
        m_clock = null;
        m_resultsWindow = null;
        m_userName = null;
        // Clearing the static reference makes the next Instance call find the root of whatever
        // scene is loaded next.
        m_instance = null;
    }

    public void Update()
    {

    }
}
