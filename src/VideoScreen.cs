/*
 * Drives a VideoPlayer on a shared screen. Show copies the chapter times and starts playback, and
 * the screen is shown only if the player accepts the url. While a video plays, the state is sent
 * through SharedScreenManager once per second and on each player state change. When the player
 * reports that it has finished, the url is recorded as finished and the player is stopped and
 * hidden.
 */
using UnityEngine;
using System.Collections.Generic;

public class VideoScreen : SharedScreenBaseScreen {

	public VideoPlayer m_videoPlayer = null;
	private float	m_syncTimer = 0.0f;
    private List<string> m_finishedVideos = new List<string>();
    private List<float> m_chapterTimes = new List<float>();
    private string m_lastUrl = string.Empty;

	public override void Awake() {
		base.Awake();
    }

	public override void OnDestroy( ) {
	}

    public void Show(string url, List<float> chapterTimes)
	{
		// The delegate is registered before PlayVideoFromURL, so any state change that call causes
		// reaches VideoStateChanged.
		m_videoPlayer.SetStateChangedDelegate( VideoStateChanged );

        // The chapter times are copied rather than keeping the caller's list.
        m_chapterTimes.Clear();
        foreach (float chapter in chapterTimes)
        {
            m_chapterTimes.Add(chapter);
        }
        

        bool canPlay = m_videoPlayer.PlayVideoFromURL(url);

        if (canPlay)
        {

            Show();
            m_lastUrl = url;
            Debug.Log("Load from url:" + url);
        }
	}

	public override void Hide() {
		base.Hide();
		if(m_videoPlayer != null) {
			m_videoPlayer.StopPlayback();
		}
	}
	
	public void ResetVideoScreen() {
		m_finishedVideos.Clear();
		VideoStateChanged();
	}
	
	public void Update() {
		
		if(m_videoPlayer != null && m_videoPlayer.IsPlaying ) {
			m_syncTimer -= Time.deltaTime;
			if( m_syncTimer <= 0.0f ) {
				// The timer starts at zero, so the first frame of playback syncs at once and later
				// syncs come every second.
				m_syncTimer = 1.0f; // Sync once per second
				VideoStateChanged();
				}
		}
		
		if(m_videoPlayer != null && m_videoPlayer.IsFinished) {
			// Clearing m_lastUrl after recording it stops later finished frames from adding it
			// again, and the Contains check keeps the list free of duplicates.
			if(m_lastUrl != string.Empty) {
				
				if(!m_finishedVideos.Contains(m_lastUrl)) {
					m_finishedVideos.Add( m_lastUrl );
				}
				m_lastUrl = string.Empty;
			}
			m_videoPlayer.StopPlayback();
			Hide();
		}
	}
	
	public void PauseResumeVideo() {
		if(m_videoPlayer != null && !m_videoPlayer.IsFinished) {
			m_videoPlayer.PauseOrResume();
		}
	}
	
	public void Seek( float value ) {
		if(m_videoPlayer != null && ! m_videoPlayer.IsFinished && m_videoPlayer.IsPlaying) {
			m_videoPlayer.Seek( value );
		}
	}
	
	private void VideoStateChanged() {
		SharedScreenManager.Instance.StateChangedOnServer( SharedScreenManager.Instance.LastConnectedClient );
	}
	
	public List<string> FinishedVideos { get { return m_finishedVideos; } }
    public List<float> ChapterTimes { get { return m_chapterTimes; } }
}
