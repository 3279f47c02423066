/*
 * Drives the teacher remote's playback controls. Most buttons only forward a command through
 * SharedScreenManager.Instance. Incoming state-changed messages are deserialized into
 * m_lastStateData, and that state decides which controls are visible, where the slider sits and
 * where chapter markers are drawn. The seek buttons work locally from that cached state, picking
 * the nearest chapter before or after the current time. Awake and ChangeRoom hide the controls and
 * drop the cached state, so nothing shows again until the next state message arrives.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

/** @addtogroup C_UI_HUD
  * @{
  */
public class TeacherRemotePlaybackPanel : Base
{
    //////////////////////////////
    #region Properties

    public UIImageButton m_playPauseButton; //!< Play Pause Button
    public UIImageButton m_stopButton; //!< Stop Video Button
    public UIImageButton m_maximizeButton; //!< Maximize Button
    public UIImageButton m_minimizeButton; //!< Minimize Button
    public UIImageButton m_previousButton;
    public UIImageButton m_nextButton;   
    public UIImageButton m_seekPreviousButton;
    public UIImageButton m_seekNextButton;

    public UISprite m_playButtonSprite;
    public UISprite m_pauseButtonSprite;
    
    public UISlider m_playbackSlider;
    public UISprite m_chapterMarkerTemplate;

    #endregion
    //////////////////////////////
    
    //////////////////////////////
    #region Member Variables

    private bool m_disableSliderValueChangedServerMessage = false;

    /// <summary>
    /// The most recent state received from the server. It is null before the first state message
    /// and after ChangeRoom, and the seek buttons do nothing while it is null.
    /// </summary>
    private SharedScreenManager.StateData m_lastStateData = null;

    /// <summary>
    /// Every marker ever cloned from the template. Markers are never destroyed, so this list only
    /// grows.
    /// </summary>
    private List<UISprite> m_createdChapterMarkers = new List<UISprite>();
    /// <summary>
    /// Each created marker sits in exactly one of the active or inactive lists. Markers move
    /// between the two lists instead of being created or destroyed.
    /// </summary>
    private List<UISprite> m_activeChapterMarkers = new List<UISprite>();
    private List<UISprite> m_inactiveChapterMarkers = new List<UISprite>();
    #endregion

    //////////////////////////////
    #region Overridden Methods

    public override void Awake()
    {
        base.Awake();
        
        m_lastStateData = null;
        
        m_playPauseButton.gameObject.SetActive(false);
        
        m_stopButton.gameObject.SetActive(false);

        m_previousButton.gameObject.SetActive(false);
        m_nextButton.gameObject.SetActive(false);

        m_maximizeButton.gameObject.SetActive(false);
        m_minimizeButton.gameObject.SetActive(false);
        
        m_playbackSlider.gameObject.SetActive(false);
        // The template stays hidden so that only its clones appear as chapter markers.
        m_chapterMarkerTemplate.gameObject.SetActive(false);
        
        m_seekPreviousButton.gameObject.SetActive(false);
        m_seekNextButton.gameObject.SetActive(false);
    }
    
    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    #endregion

    //////////////////////////////
    #region Callbacks

	public void ChangeRoom()
	{
        // Hides the same controls as Awake, apart from the template, and clears the cached state
        // so the seek buttons stop until new state arrives.
        m_lastStateData = null;
        
        m_playPauseButton.gameObject.SetActive(false);
        
        m_stopButton.gameObject.SetActive(false);

        m_previousButton.gameObject.SetActive(false);
        m_nextButton.gameObject.SetActive(false);

        m_maximizeButton.gameObject.SetActive(false);
        m_minimizeButton.gameObject.SetActive(false);
        
        m_playbackSlider.gameObject.SetActive(false);
        
        m_seekPreviousButton.gameObject.SetActive(false);
        m_seekNextButton.gameObject.SetActive(false);
	}

    /// <summary>
    /// Like the other button handlers below, this only sends a request. The visible state changes
    /// when the server's next state message is handled.
    /// </summary>
    public void PauseResumeButtonPressed()
    {
        SharedScreenManager.Instance.PauseResumeVideoOnServer();
    }

    public void PreviousButtonPressed()
    {
        SharedScreenManager.Instance.PreviousSlideOnServer();
    }

    public void NextButtonPressed()
    {
        SharedScreenManager.Instance.NextSlideOnServer();
    }
    
    public void StopButtonPressed()
    {
        SharedScreenManager.Instance.StopVideoOnServer();
    }

    public void MinimizeButtonPressed()
    {
        SharedScreenManager.Instance.MinimizeVideoOnServer();
    }
    
    public void MaximizeButtonPressed()
    {
        SharedScreenManager.Instance.MaximizeVideoOnServer();
    }
    
    public void SwitchRoomButtonPressed()
    {
        // The root hides its container, calls back into this panel's ChangeRoom and shows the room
        // selection window.
        TeacherRemoteRoot.Instance.ChangeRoom();
    }

    public void ResetButtonPressed()
    {
        // The local interface is reset first, and the server is then asked to reset the shared
        // screen.
        TeacherRemoteRoot.Instance.ResetInterface();

        NetworkManager.Instance.ClientToServer_ResetSharedScreen();
    }

    public void PlaybackSliderValueChanged()
    {
        // The flag is set while HandleSharedScreenMessage applies the server's slider position.
        // That keeps a position pushed by the server from being sent straight back to it as a
        // seek.
        if(m_disableSliderValueChangedServerMessage == true)
        {
            return;
        }

        // The slider value is a 0..1 fraction of the video, not a time in seconds.
        SharedScreenManager.Instance.SeekVideoOnServer(m_playbackSlider.value);
    }
    
    public void SeekPreviousButtonPressed()
    {
        if(m_lastStateData == null)
        {
            return;
        }
        
        float videoTime = m_lastStateData.m_videoTime;
        
        // If no chapter qualifies, the result stays at 0, the start of the video.
        float newVideoTime = 0.0f;
        float currentClosestChapterVideoTimeDifference = float.MaxValue;
        for (int i = 0; i < m_lastStateData.m_chapterTimes.Count; ++i)
        {
            float chapterVideoTime = m_lastStateData.m_chapterTimes[i];
            // Only chapters that start more than one second before the current time qualify. For
            // chapters {0, 30, 60} at time 61, chapter 60 fails (61 > 61 is false), 30 wins with a
            // difference of 31, so the seek goes to 30 instead of 60.
            if (videoTime > chapterVideoTime + 1.0f)
            {
                float timeDifference = Mathf.Abs (videoTime - chapterVideoTime);
                if (timeDifference < currentClosestChapterVideoTimeDifference)
                {
                    newVideoTime = chapterVideoTime;
                    currentClosestChapterVideoTimeDifference = timeDifference;
                }
            }
        }
        
        // Only the cached time and the slider are updated here. The seek reaches the server only
        // if assigning the slider value raises PlaybackSliderValueChanged, which forwards it
        // because the flag is clear.
        m_lastStateData.m_videoTime = newVideoTime;
        m_playbackSlider.value = Mathf.Clamp01(newVideoTime / m_lastStateData.m_videoDuration);
    }
    
    public void SeekNextButtonPressed()
    {
        if(m_lastStateData == null)
        {
            return;
        }
        
        float videoTime = m_lastStateData.m_videoTime;
        
        // If no chapter qualifies, the result stays at the video's end, so the slider ends at 1.
        float newVideoTime = m_lastStateData.m_videoDuration;
        float currentClosestChapterVideoTimeDifference = float.MaxValue;
        for (int i = 0; i < m_lastStateData.m_chapterTimes.Count; ++i)
        {
            float chapterVideoTime = m_lastStateData.m_chapterTimes[i];
            // Only chapters that start more than one second after the current time qualify. With
            // chapters {0, 30, 60} at time 29.5, chapter 30 fails (29.5 < 29 is false), so 60 is
            // chosen.
            if (videoTime < chapterVideoTime - 1.0f)
            {
                float timeDifference = Mathf.Abs (videoTime - chapterVideoTime);
                if (timeDifference < currentClosestChapterVideoTimeDifference)
                {
                    newVideoTime = chapterVideoTime;
                    currentClosestChapterVideoTimeDifference = timeDifference;
                }
            }
        }
        
        m_lastStateData.m_videoTime = newVideoTime;
        m_playbackSlider.value = Mathf.Clamp01(newVideoTime / m_lastStateData.m_videoDuration);
    }

    #endregion

    //////////////////////////////
    #region Functionality

    public void HandleSharedScreenMessage(SharedScreenManager.MessageData messageData)
    {
        SharedScreenManager.SharedScreenMessageType messageType = messageData.m_messageType;
        switch (messageType) 
        {
            case SharedScreenManager.SharedScreenMessageType.ToClient_SharedScreenStateChanged:
            {
                try
                {
                    // The cached state is replaced before any control is updated. If deserializing
                    // throws, the old state is kept. If a later step throws, the new state is kept
                    // but the controls are only partly updated.
                    m_lastStateData = JsonConvert.DeserializeObject<SharedScreenManager.StateData>(messageData.m_data);
                    
                    SharedScreenManager.StateData stateData = m_lastStateData;
                    
                    // The maximize/minimize buttons and the stop button below use the same
                    // condition.
                    bool showMaximizeMinimizeButtons = (stateData.m_videoScreenState == 2 || 
                                                        stateData.m_videoScreenState == 3 ||
                                                        stateData.m_codeScreenState == 1 ||
                                                        stateData.m_slideScreenState == 1);                                                
                    m_maximizeButton.gameObject.SetActive(showMaximizeMinimizeButtons);
                    m_minimizeButton.gameObject.SetActive(showMaximizeMinimizeButtons);
                    
                    bool showStopButton = (stateData.m_videoScreenState == 2 || 
                                           stateData.m_videoScreenState == 3 ||
                                           stateData.m_codeScreenState == 1 ||
                                           stateData.m_slideScreenState == 1);
                    m_stopButton.gameObject.SetActive(showStopButton);
                    
                    bool showPlayPauseButton = (stateData.m_videoScreenState == 2 ||
                                                stateData.m_videoScreenState == 3);
                    m_playPauseButton.gameObject.SetActive(showPlayPauseButton);
                    
                    // Chooses which of the two sprites is shown; exactly one of them is active.
                    bool isPlaying = stateData.m_videoScreenState == 3;
                    m_playButtonSprite.gameObject.SetActive(isPlaying);
                    m_pauseButtonSprite.gameObject.SetActive(!isPlaying);
                    
                    // The slider and both seek buttons need video state 2, while the play/pause
                    // button also shows for state 3.
                    bool showPlaybackSlider = (stateData.m_videoScreenState == 2);
                    m_playbackSlider.gameObject.SetActive(showPlaybackSlider);
                    
                    m_seekPreviousButton.gameObject.SetActive(showPlaybackSlider);
                    m_seekNextButton.gameObject.SetActive(showPlaybackSlider);

                    // The flag is raised just around this assignment so that
                    // PlaybackSliderValueChanged ignores it.
                    m_disableSliderValueChangedServerMessage = true;
                    m_playbackSlider.value = Mathf.Clamp01(stateData.m_sliderProgress);
                    m_disableSliderValueChangedServerMessage = false;

                    // Previous is hidden on the first slide. Next is hidden on the last one: with
                    // 5 slides at index 4, the check 4 < 4 is false.
                    m_previousButton.gameObject.SetActive(stateData.m_slideScreenState == 1 && stateData.m_currentSlideIndex > 0);
                    m_nextButton.gameObject.SetActive(stateData.m_slideScreenState == 1 && stateData.m_currentSlideIndex < stateData.m_numSlides - 1);
                    
                    // Grows the pool until there are at least as many clones as chapters. New
                    // clones are placed beside the template, reset to the origin at unit scale,
                    // hidden and parked in the inactive list.
                    while(m_createdChapterMarkers.Count < stateData.m_chapterTimes.Count)
                    {
                        GameObject chapterMarkerGo = GameObject.Instantiate( m_chapterMarkerTemplate.gameObject ) as GameObject;
                        UISprite chapterMarker = chapterMarkerGo.GetComponent<UISprite>();
                        if (chapterMarker != null)
                        {
                            chapterMarker.transform.parent = m_chapterMarkerTemplate.transform.parent;
                            chapterMarker.transform.localPosition = Vector3.zero;
                            chapterMarker.transform.localScale = Vector3.one;
                            chapterMarker.gameObject.SetActive (false);
                            
                            m_createdChapterMarkers.Add (chapterMarker);
                            m_inactiveChapterMarkers.Add (chapterMarker);
                        }
                    }
                    
                    // Surplus active markers are hidden from the end of the list and returned to
                    // the inactive list.
                    while (m_activeChapterMarkers.Count > stateData.m_chapterTimes.Count)
                    {
                        UISprite chapterMarker = m_activeChapterMarkers[m_activeChapterMarkers.Count - 1];
                        chapterMarker.gameObject.SetActive(false);
                        
                        m_activeChapterMarkers.Remove(chapterMarker);
                        m_inactiveChapterMarkers.Add(chapterMarker);
                    }
                    
                    // Missing active markers are taken from the front of the inactive list. For
                    // example, with 3 active markers and 5 chapters, two are moved across, which
                    // the growth loop above guarantees exist.
                    while (m_activeChapterMarkers.Count < stateData.m_chapterTimes.Count)
                    {
                        UISprite chapterMarker = m_inactiveChapterMarkers[0];
                        chapterMarker.gameObject.SetActive(true);
                        
                        m_inactiveChapterMarkers.Remove(chapterMarker);
                        m_activeChapterMarkers.Add(chapterMarker);
                    }
                    
                    // After the loops above, the active count equals the chapter count, so each
                    // active marker gets a chapter in order.
                    int count = 0;
                    foreach(UISprite chapterMarker in m_activeChapterMarkers)
                    {
                        if(count < stateData.m_chapterTimes.Count)
                        {
                            float chapterProgress = Mathf.Clamp01(stateData.m_chapterTimes[count] / stateData.m_videoDuration);
                            // A marker's x position is its chapter's fraction of the duration
                            // times the slider background width. For example, chapter 30 of a
                            // 120-second video on a 400-wide background gives 0.25 × 400 = 100.
                            chapterMarker.transform.localPosition = new Vector3(m_playbackSlider.backgroundWidget.width * chapterProgress, 0, 0);
                        }
                        
                        count++;
                    }
                }
                catch(System.Exception exp)
                {
                    // Any failure is only logged, and the message is otherwise dropped.
                    Debug.Log ("Exception:" + exp.ToString ());
                }
                
                break;
            }
            default:
            {
                // All other message types are ignored by this panel.
                break;
            }
        }
    }
    #endregion
}
/** @} */ // end of C_UI_HUD
