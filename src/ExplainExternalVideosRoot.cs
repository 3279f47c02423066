using UnityEngine;

public class ExplainExternalVideosRoot : Base {

	private static ExplainExternalVideosRoot m_instance = null;
	public static ExplainExternalVideosRoot Instance {
		get {
			if (m_instance == null) {
				m_instance = FindObjectOfType(typeof(ExplainExternalVideosRoot)) as ExplainExternalVideosRoot;
			}
			
			return m_instance;
		}
	}
	
	void OnApplicationQuit() {
		//statics are not deleted when switching levels so we have to do this. make sure it always gets reset
		m_instance = null;
	}

	public override void Awake()
	{
		base.Awake();
	}

	public override void Start() {
		base.Start();
	}

	public override void OnDestroy() {
		base.OnDestroy();
	}

	public void ContinueButtonPressed(GameObject go)
	{
		// Asks the walkthrough screen to open the introduction video once and then go to Landing,
		// instead of WorldMap.
		WalkthroughRoot.m_nextWalkthroughType = WalkthroughRoot.WalkthroughType.Introduction;
		WalkthroughRoot.m_screenTypeAfterWalkthrough = ScreenManager.ScreenType.Landing;

		ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.Walkthrough);
	}
}
