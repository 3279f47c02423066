/*
 * Countdown clock that drains a progress bar from full to empty. Setup sets the total duration and
 * redraws the bar. Update adds elapsed time each frame while Active, clamping it at the total and
 * switching to Finished. A tick sound starts within the last TICK_TIME_REMAINING seconds and is
 * destroyed when time runs out, on Stop, or on destroy.
 */
using UnityEngine;

public class WhereInTheWorldClock : Base 
{
	private const float TICK_TIME_REMAINING = 10.0f;

	public enum State
	{
		None,
		Active,
		Stopped,
		Finished
	}
	
	public ProgressBar				m_timeProgressBar;
	
	
	
	private float					m_totalTimeInSeconds;
	private float					m_currentTimeInSeconds;

	private State					m_state;

	public AudioClip				m_tickAudioClip;
	
	private AudioSource				m_tickAudioSource;
	
	
	
	public override void Awake()
	{
		base.Awake();

		// Setup has to run before the first Update: while the total is still zero, the first
		// frame's elapsed time exceeds it and the clock goes straight to Finished.
		m_state = State.Active;
	}

	public override void OnDestroy()
	{
		base.OnDestroy();

		if (m_tickAudioSource != null)
		{
			Destroy(m_tickAudioSource.gameObject);
			m_tickAudioSource = null;
		}
	}

	public void Setup(float durationInMinutes, float durationInSeconds)
	{
		// Example: 1 minute plus 30 seconds gives 90; with 30 seconds already elapsed, the bar is
		// set to 60/90, about 0.67.
		m_totalTimeInSeconds = durationInMinutes * 60.0f + durationInSeconds;
		float time = m_totalTimeInSeconds - m_currentTimeInSeconds;
				
		if (time < 0.0f)
		{
			time = 0.0f;
		}
		
		m_timeProgressBar.SetValue(Mathf.Clamp01(time / m_totalTimeInSeconds), true);
	}

	public void Update()
	{
		switch (m_state)
		{
		case State.Active:
			m_currentTimeInSeconds += Time.deltaTime;
			if (m_currentTimeInSeconds > m_totalTimeInSeconds)
			{
				m_currentTimeInSeconds = m_totalTimeInSeconds;
				m_state = State.Finished;
			}
		
			float time = m_totalTimeInSeconds - m_currentTimeInSeconds;
				
			if (time < 0.0f)
			{
				time = 0.0f;
			}
		
			m_timeProgressBar.SetValue(Mathf.Clamp01(time / m_totalTimeInSeconds), false);

			if (time > 0.0f)
			{
				// The null check starts the tick sound only once per countdown.
				if (time <= TICK_TIME_REMAINING && m_tickAudioSource == null)
				{
					m_tickAudioSource = AudioManager.Instance.Play(m_tickAudioClip, transform, true);
				}
			}
			else
			{
				if (m_tickAudioSource != null)
				{
					Destroy(m_tickAudioSource.gameObject);
					m_tickAudioSource = null;
				}
			}
			
			break;
		
		case State.Finished:
			break;
		}
	}

	public void Stop()
	{
		m_state = State.Stopped;


		if (m_tickAudioSource != null)
		{
			Destroy(m_tickAudioSource.gameObject);
			m_tickAudioSource = null;
		}
	}

	public float TimeRemainingInSeconds
	{
		get 
		{ 
			float time = m_totalTimeInSeconds - m_currentTimeInSeconds;
			if (time < 0.0f)
			{
				time = 0.0f;
			}
			
			return time; 
		}
		
		set 
		{ 
			// Setting the remaining time rewinds elapsed time: with a total of 90 and a value of
			// 20, elapsed becomes 70. A negative value is clamped to zero remaining, while a value
			// above the total leaves elapsed time negative.
			m_currentTimeInSeconds = m_totalTimeInSeconds - value;
			if (m_currentTimeInSeconds > m_totalTimeInSeconds)
			{
				m_currentTimeInSeconds = m_totalTimeInSeconds;
			}
		}
	}
}
