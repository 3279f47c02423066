/*
 * Wraps an AVPro MediaPlayer component behind the VideoPlayer base class, turning play, pause,
 * stop, seek and timing queries into calls on it. Awake takes the MediaPlayer from the same
 * GameObject and subscribes to its events. PlayVideoFromURL opens the media without autoplay and
 * sets Loading, and the ReadyToPlay event then starts playback and sets Playing. The
 * FinishedPlaying event sets a flag that IsFinished reports only while the state is still Playing.
 */
using RenderHeads.Media.AVProVideo;
using UnityEngine;

public class AVProVideoPlayer : VideoPlayer
{
	private MediaPlayer m_mediaPlayer;
	/// <summary>
	/// Realtime of the last accepted play request, used to reject requests that come less than 2
	/// seconds apart.
	/// </summary>
	private float       m_lastPlayTimeStamp;
	private bool        m_videoEnded = false;
 
	public override void Awake()
	{
		base.Awake();
 
		m_mediaPlayer = gameObject.GetComponent<MediaPlayer>();
		m_mediaPlayer.Events.AddListener(OnMediaPlayerEvent);
	}
 
	public override void OnDestroy()
	{
		m_mediaPlayer = null;
	}
 
	public override bool PlayVideoFromURL( string url )
	{
		try
		{
			// Abs makes the gap unsigned. With a stamp of 10.0 and a current time of 11.5, the gap
			// is 1.5, so the request is rejected. The stamp starts at 0, so any call in the first
			// 2 seconds after startup is rejected too.
			float timePassedSinceLastPlay = Mathf.Abs( m_lastPlayTimeStamp - Time.realtimeSinceStartup );
			if( timePassedSinceLastPlay < 2f )
			{
				return false;
			}
 
			CleanUp();
 
			CurrentState = State.Loading;
			m_lastPlayTimeStamp = Time.realtimeSinceStartup;
 
			// Every ".ogv" in the URL is rewritten to ".mp4" before opening.
			url = url.Replace( ".ogv", ".mp4" );
			m_videoEnded = false;
			// Autoplay is off, so playback starts from the ReadyToPlay handler, not here.
			m_mediaPlayer.OpenVideoFromFile( MediaPlayer.FileLocation.AbsolutePathOrURL, url, false );
 
			return true;
		}
		catch( System.Exception e )
		{	
			Debug.Log( "Exception:" + e );
		}
		return false;
 
	}
 
	/// <summary>
	/// Only finished and ready events change state; every other event type is ignored.
	/// </summary>
	private void OnMediaPlayerEvent( MediaPlayer mp, MediaPlayerEvent.EventType eventType, ErrorCode errorCode )
	{
		switch( eventType )
		{
			case MediaPlayerEvent.EventType.FinishedPlaying:
				m_videoEnded = true;
				break;
			case MediaPlayerEvent.EventType.ReadyToPlay:
				m_mediaPlayer.Play();
				CurrentState = State.Playing;
				break;
		}
	}
 
	public void CleanUp()
	{	
		CurrentState = State.Stopped;
		m_videoEnded = false;
	}
 
	public override void PauseOrResume()
	{
		try
		{
			if( m_mediaPlayer != null )
			{	
				if( CurrentState == State.Playing )
				{
					CurrentState = State.Paused;
					m_mediaPlayer.Control.Pause();
				} 
				else if( CurrentState == State.Paused )
				{
					CurrentState = State.Playing;
					m_mediaPlayer.Control.Play();
				}
			}
		}
		catch( System.Exception e )
		{	
			Debug.Log( "Exception:" + e );
		}
	}
 
	public override void StopPlayback()
	{
		try
		{
			if( m_mediaPlayer != null )
			{
				// Stopping only pauses the media and does not close it, so the state becomes
				// Stopped while the position is kept.
				if( !m_mediaPlayer.Control.IsPaused() )
				{
					m_mediaPlayer.Pause();
				}
 
				CurrentState = State.Stopped;
			}
		}
		catch( System.Exception e )
		{	
			Debug.Log( "Exception:" + e );
		}
	}
 
	public override void Seek(float value)
	{	
		try
		{
			if( m_mediaPlayer != null && m_mediaPlayer.Info != null )
			{
				float wantedTime01 = Mathf.Clamp01( value );
				// The product is in milliseconds. For example, a value of 0.5 with a duration of
				// 120000 ms gives 60000, and values outside 0 to 1 are clamped first.
				float wantedTimeInSeconds = m_mediaPlayer.Info.GetDurationMs() * wantedTime01;
				m_mediaPlayer.Control.Seek( wantedTimeInSeconds );
			}
		}
		catch( System.Exception e )
		{	
			Debug.Log( "Exception:" + e );
		}
	}
 
	public override float VideoDuration
	{
		get
		{
			if( m_mediaPlayer != null && m_mediaPlayer.Info != null )
			{
				return m_mediaPlayer.Info.GetDurationMs() / 1000f;
			}
			return 0f;
		}
	}
 
	public override float VideoTime
	{
		get
		{
			if( m_mediaPlayer != null )
			{
				return m_mediaPlayer.Control.GetCurrentTimeMs() / 1000f;
			}
			return 0f;
		}
	}
 
	public override bool IsFinished
	{
		get
		{
			// Returns true only if the finished flag is set and the state is still Playing, so it
			// is false after CleanUp, StopPlayback or a pause.
			if( m_mediaPlayer != null && CurrentState == State.Playing )
			{
				if( m_videoEnded )
				{
					return true;
				}
			}
			return false;
		}
	}
}
