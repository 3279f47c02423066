/*
 * Runs the end of a stage. Showing it stops Unity time, records the stage as completed, refunds
 * money spent on every crop group, saves the world and plays a sound. After 3 seconds of real
 * time, it hides itself and loads the results screen.
 */
using UnityEngine;

public class InGameTimesUpBanner : Window 
{
	public enum State
	{
		WaitingToFinish = 0,
		Finished = 1,
	}
	
	public const float WAIT_DURATION_IN_SECONDS = 3.0f;
	
	private float m_timeStamp;
	private State m_state;
	public AudioClip m_timesUpAudioClip;
	
	public override void Awake()
	{
		base.Awake();		
	}
	
	public override void OnDestroy ()
	{
		base.OnDestroy ();
	}
	
	public override void ShowWindow(bool modal)
    {
        base.ShowWindow(modal);
		
		// Scaled time stops here, so Update measures the wait with realtimeSinceStartup, which
		// keeps counting.
		Time.timeScale = 0.0f;
		
		StorageManager.LocationData locationData = StorageManager.Instance.GetLocationData( Game.Instance.RotundaLocation);
		if (locationData != null)
		{
			// The last completed stage only moves forward; replaying an earlier stage keeps the
			// higher value.
			if (Game.Instance.RotundaStage > locationData.m_lastCompletedStage)
			{
				locationData.m_lastCompletedStage = Game.Instance.RotundaStage;
			}
			
			locationData.SetCompletedStage( Game.Instance.RotundaStage, true );
		}

		// All of the money for the crops planted but not harvested is refunded to the player
		RefundMoneyAndAwardResourcesOwed();
		
		InGameWorld.Instance.SaveState();
		
		m_state = State.WaitingToFinish;
		m_timeStamp = Time.realtimeSinceStartup;
		
		AudioManager.Instance.Play( m_timesUpAudioClip );
    }
	
	public void Update()
	{
		switch (m_state)
		{
		case State.WaitingToFinish:
			if (Mathf.Abs(Time.realtimeSinceStartup - m_timeStamp) > WAIT_DURATION_IN_SECONDS)
			{
				m_state = State.Finished;
				HideWindow();
				
				ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.Results);
				return;
			}
			break;
		case State.Finished:
			break;
		}
	}
	
	private void RefundMoneyAndAwardResourcesOwed()
	{
		WorldObjectGroup[] foundWorldObjects = (WorldObjectGroup[])GameObject.FindObjectsOfType( typeof( WorldObjectGroup ) );
		foreach( WorldObjectGroup nextWorldObjectGroup in foundWorldObjects )
		{
			nextWorldObjectGroup.RefundMoneySpent();
		}
	}
}
