/*
 * Scene root for the notes screen, found lazily through a static instance. On Awake it marks the
 * notes screen as current, on Start it shows the user's display name, and on destroy it drops its
 * references.
 */
using UnityEngine;

public class NotesRoot : Base 
{
	private static NotesRoot m_instance = null;

	public NotesInterface			m_interface;

	public UILabel					m_userName;

	public NotesOpenEndedQuestionPage m_openEndedQuestionPage;
	
	
	public static NotesRoot Instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = FindObjectOfType(typeof (NotesRoot)) as NotesRoot;
			}
			return m_instance;
		}
	}
	
	private void OnApplicationQuit()
	{
		// Clearing the static on quit stops Instance from returning a destroyed object.
		m_instance = null;
	}
	
	public override void Awake()
	{
		base.Awake();
		
		ScreenManager.Instance.SetCurrentScreen(ScreenManager.ScreenType.Notes);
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
	
		m_interface = null;
		m_userName = null;
		m_openEndedQuestionPage = null;
		m_instance = null;
	}

	public void Update()
	{

	}
}
