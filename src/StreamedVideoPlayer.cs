/*
 * Streams a movie through WWW, shows it on a Renderer's material and plays its sound through the
 * required AudioSource. PlayVideoFromURL throttles calls, turns relative paths into file URLs,
 * tears down the previous stream with CleanUp, and starts a coroutine that waits until the
 * MovieTexture is ready or the download fails. CurrentState goes from Loading to Playing, toggles
 * between Playing and Paused through PauseOrResume, and becomes Stopped on StopPlayback, CleanUp
 * or an error. Seeking does nothing, and duration and time always read 0.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;

[RequireComponent(typeof(AudioSource))]       
public class StreamedVideoPlayer : VideoPlayer
{
	public Renderer m_rendererTarget;
	
	private MovieTexture m_movieTexture;
	private bool m_error;
	private WWW m_www;

	private float m_lastPlayTimeStamp;

	public override void Awake()
	{
		base.Awake();
	}
	
	public override void Start()
	{		
		base.Start();
	}
	
	public override void OnDestroy()
	{ 
		base.OnDestroy();		
	}
	
	// ***** MEMBERS *****
	
	public override bool PlayVideoFromURL(string url)
	 {
		Debug.Log("StreamedVideoPlayer.PlayVideoFromURL() url:" + url);

		// Enforce a min 2 second play time stamp, otherwise we get overlaps.
		float timeSincePlayed = Mathf.Abs(m_lastPlayTimeStamp - Time.realtimeSinceStartup);			
		// Example: with the last accepted play at 10.0 s and a call at 11.5 s, the gap is 1.5 s,
		// so the call returns false and the running video continues.
		if (timeSincePlayed < 2.0f)
		{
			return false;
		}
		
		string pathtovideo = url;
		
		// Adding file:// prefix for PC access
		if (!pathtovideo.StartsWith("http") && !pathtovideo.StartsWith("file:") && !pathtovideo.StartsWith("/"))
		{
			pathtovideo = "file://" + System.IO.Directory.GetCurrentDirectory() + "/" + pathtovideo;
		}

		// CleanUp also stops all coroutines, so it has to run before the new coroutine starts or
		// it would cancel it.
		m_lastPlayTimeStamp = Time.realtimeSinceStartup;

		// Bye Bye
		CleanUp();
		
		// start stream
		StartCoroutine(PlayVideoFromURLCoroutine(pathtovideo));

		return true;
	}

	private IEnumerator PlayVideoFromURLCoroutine(string url)
	{			
		Debug.Log("StreamedVideoPlayer.PlayVideoFromURLCoroutine() url:" + url);

		m_error = false;

		CurrentState = State.Loading;
		
		m_movieTexture = null;
		m_www = new WWW(url);				
		m_movieTexture = m_www.movie;
		
		if (m_movieTexture != null)
		{
			// Polls once per frame until the texture is ready or WWW reports an error.
			while (!m_movieTexture.isReadyToPlay && m_www.error == null)
				yield return 0;		
							
			if (m_movieTexture.isReadyToPlay)
			{
				// assign to rendererTarget
				Shader shader = Shader.Find("Unlit/Transparent Colored");
				// Without that shader the renderer keeps its old material, though the audio still
				// plays.
				if (shader != null) 
				{
					m_rendererTarget.material = new Material(shader);
					m_rendererTarget.material.mainTexture = m_movieTexture;				
				}
				
				// And audio
				GetComponent<AudioSource>().clip = m_movieTexture.audioClip;
							
				m_movieTexture.Play();
				GetComponent<AudioSource>().Play();
				
				CurrentState = State.Playing;
			}
		}
		
		// On an error, CleanUp releases everything, sets Stopped and, through StopAllCoroutines,
		// ends this coroutine too.
		if (m_www == null || m_www.error != null)
		{
			// Got an error, playback will immediately finish.
			CleanUp();
		}
	}

	public override void PauseOrResume()
	{	
		if (m_movieTexture != null)
		{
			// This only toggles between Playing and Paused, pausing the texture and the
			// AudioSource together.
			if (CurrentState == State.Playing)
			{
				CurrentState = State.Paused;

				m_movieTexture.Pause();
				GetComponent<AudioSource>().Pause();
			}
			else if (CurrentState == State.Paused)
			{
				CurrentState = State.Playing;
				
				m_movieTexture.Play();		
				GetComponent<AudioSource>().UnPause();
			}
		}
	}

	public void CleanUp()
	{
        // Releases the texture, the downloaded audio clip and the WWW; after this, PauseOrResume
        // has nothing to act on until a new play starts.
        CurrentState = State.Stopped;

		if (m_movieTexture != null)
		{
			m_movieTexture.Stop();
			Destroy(m_movieTexture);
			m_movieTexture = null;
		}
		
		if (m_www != null)
		{
			if (m_www.audioClip != null)
				Destroy(m_www.audioClip);
			
			m_www.Dispose();
			m_www = null;
		}
		
		m_error = false;
		
		StopAllCoroutines();
	}

	/// <summary>
	/// Unlike CleanUp, this keeps the texture and the download alive and stops the audio.
	/// </summary>
	public override void StopPlayback()
	{
        // Stopped is neither Playing nor Paused, so PauseOrResume cannot restart playback; a new
        // PlayVideoFromURL call is needed.
        CurrentState = State.Stopped;
				
		if (m_movieTexture != null)
		{
			m_movieTexture.Stop();
		}
		
		GetComponent<AudioSource>().Stop();
	}

	// seek not currently supported
	public override void Seek(float value)
	{
	}
	
	public override float VideoDuration { get { return 0f; } }
	
	public override float VideoTime { get { return 0f; } }
	
	public override bool IsFinished { get { return true; } }
}
