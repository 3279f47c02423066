/*
 * Relays shared-screen commands between remote clients and the server that hosts the video, code
 * and slide screens. A client calls one of the OnServer methods, which puts a message type and a
 * string payload into MessageData, serializes it to JSON and hands it to NetworkManager. The
 * server passes the JSON it receives to ReceiveMessage, which looks up the screens in the scene
 * and acts according to the type. The server keeps one active screen in m_currentScreen and hides
 * it before showing a different one. StateChangedOnServer sends a snapshot of all screens back to
 * one client, where ReceiveMessage forwards it to TeacherRemoteRoot.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Holoville.HOTween;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class SharedScreenManager : Base
{
    /// <summary>
    /// Json.NET writes enums as their numbers by default, so both ends must agree on this order;
    /// inserting or reordering members changes what the other side reads.
    /// </summary>
    public enum SharedScreenMessageType
    {
        /// <summary>
        /// The default for a fresh MessageData; ReceiveMessage ignores it through its default
        /// branch.
        /// </summary>
        None,

		/// <summary>
		/// Commands a client sends for the server to carry out; each has a matching OnServer method
		/// below.
		/// </summary>
		ToServer_Play,
		ToServer_Maximize,
		ToServer_Minimize,
		ToServer_Stop,
		ToServer_PauseResume,
		ToServer_ShowCode,
        ToServer_ShowSlide,
		ToServer_PreviousSlide,
		ToServer_NextSlide,
		ToServer_Seek,

		/// <summary>
		/// The only type sent from server to client, and it carries a serialized StateData.
		/// </summary>
		ToClient_SharedScreenStateChanged
    };

    /// <summary>
    /// The payload of a Play message. It is serialized to JSON and stored as a string in
    /// MessageData.m_data, so the message is JSON nested inside JSON and is deserialized twice when
    /// it arrives.
    /// </summary>
    [System.Serializable]
    public class PlayVideoData
    {
        public string m_filename;
        public List<float> m_chapterTimes = new List<float>();
    }

    /// <summary>
    /// The snapshot filled by StateChangedOnServer. The three screen states are the screens' own
    /// enum values cast to int, and a screen that is not found leaves 0.
    /// </summary>
    [System.Serializable]
    public class StateData
    {
        public int m_videoScreenState = 0;
        public int m_codeScreenState = 0;
        public int m_slideScreenState = 0;

        public int m_currentSlideIndex = 0;
        public int m_numSlides = 0;

        /// <summary>
        /// Video position as a fraction from 0 to 1, filled only while the video is playing.
        /// </summary>
        public float m_sliderProgress = 0f;

        public float m_videoTime = 0f;
        public float m_videoDuration = 0f;

        public List<string> m_finishedVideos = new List<string>();
        public List<float> m_chapterTimes = new List<float>();
    }

    /// <summary>
    /// The envelope for every message. m_data holds nested JSON for Play and state messages, raw
    /// text for ShowCode, ShowSlide and Seek, and stays empty for the rest.
    /// </summary>
    [System.Serializable]
    public class MessageData
    {
        public SharedScreenMessageType m_messageType = SharedScreenMessageType.None;
        public string m_data = string.Empty;

        public MessageData()
        {
            m_messageType = SharedScreenMessageType.None;
            m_data = string.Empty;
        }
    }

    /// <summary>
    /// Cached by the Instance getter and cleared on quit and on destroy, so the next access
    /// searches the scene again.
    /// </summary>
    private static SharedScreenManager m_instance = null;
    /// <summary>
    /// The screen last shown on the server. Showing a different screen hides this one first, and
    /// Stop clears it.
    /// </summary>
    private SharedScreenBaseScreen m_currentScreen = null;
    /// <summary>
    /// Set by SharedScreenRootBase.ClientJustConnected for each newly connected client.
    /// </summary>
    private NetworkPlayer m_lastConnectedClient = new NetworkPlayer();

    public SharedScreenManager() {}

    public static SharedScreenManager Instance
    {
        get
        {
            // Lookup order is the cached reference, then any SharedScreenManager already in the
            // scene, and only then a new GameObject with one added.
            if (m_instance == null)
            {
                m_instance = FindObjectOfType(typeof(SharedScreenManager)) as SharedScreenManager;
                if (m_instance == null)
                {
                    GameObject go = new GameObject("SharedScreenManager");
                    m_instance = go.AddComponent<SharedScreenManager>();
                }
            }
            return m_instance;
        }
    }

	void OnApplicationQuit()
	{
		m_instance = null;
	}

    public override void Awake()
    {
        base.Awake();

        // DontDestroyOnLoad works only on root GameObjects, so a manager nested under a parent
        // follows that parent's lifetime instead.
        if (transform.parent == null)
        {
            DontDestroyOnLoad(this.gameObject);
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        m_currentScreen = null;
        m_instance = null;
    }

    /// <summary>
    /// Sends Play with the filename and chapter times as nested JSON. Like every method here, it
    /// logs and swallows any exception, so the caller gets no sign of failure.
    /// </summary>
    public void PlayVideoOnServer(string filename, List<float> chapterTimes)
    {
        try
        {
            MessageData msgData = new MessageData();
            msgData.m_messageType = SharedScreenMessageType.ToServer_Play;

            PlayVideoData playVideoData = new PlayVideoData();
            playVideoData.m_filename = filename;
            playVideoData.m_chapterTimes = chapterTimes;

            msgData.m_data = JsonConvert.SerializeObject(playVideoData);
            NetworkManager.Instance.ClientToServer_SendSharedScreenManagerMessage(JsonConvert.SerializeObject(msgData));
        }
        catch (System.Exception e)
        {
            Debug.Log("Exception:" + e.ToString());
        }
    }

    /// <summary>
    /// The code text goes into m_data unchanged, and the server passes it to CodeScreen.Show
    /// together with the sender.
    /// </summary>
    public void ShowCodeOnServer(string code)
    {
        try
        {
            MessageData msgData = new MessageData();
            msgData.m_messageType = SharedScreenMessageType.ToServer_ShowCode;
            msgData.m_data = code;

            NetworkManager.Instance.ClientToServer_SendSharedScreenManagerMessage(JsonConvert.SerializeObject(msgData));
        }
        catch (System.Exception e)
        {
            Debug.Log("Exception:" + e.ToString());
        }
    }

    /// <summary>
    /// The server treats this string as a folder relative to its working directory and loads every
    /// .png and .jpg in it as a slide.
    /// </summary>
    public void ShowSlideOnServer(string filename)
    {
        try
        {
            MessageData msgData = new MessageData();
            msgData.m_messageType = SharedScreenMessageType.ToServer_ShowSlide;
            msgData.m_data = filename;

            NetworkManager.Instance.ClientToServer_SendSharedScreenManagerMessage(JsonConvert.SerializeObject(msgData));
        }
        catch (System.Exception e)
        {
            Debug.Log("Exception:" + e.ToString());
        }
    }

	/// <summary>
	/// Carries no payload; the server acts on it only while the slide screen is current.
	/// </summary>
	public void PreviousSlideOnServer()
	{
		try
		{
			MessageData msgData = new MessageData();
			msgData.m_messageType = SharedScreenMessageType.ToServer_PreviousSlide;

			NetworkManager.Instance.ClientToServer_SendSharedScreenManagerMessage(JsonConvert.SerializeObject(msgData));
		}
		catch (System.Exception e)
		{
			Debug.Log("Exception:" + e.ToString());
		}
	}

	public void NextSlideOnServer()
	{
		try
		{
			MessageData msgData = new MessageData();
			msgData.m_messageType = SharedScreenMessageType.ToServer_NextSlide;

			NetworkManager.Instance.ClientToServer_SendSharedScreenManagerMessage(JsonConvert.SerializeObject(msgData));
		}
		catch (System.Exception e)
		{
			Debug.Log("Exception:" + e.ToString());
		}
	}

	/// <summary>
	/// Carries no payload; the server acts on it only while the video screen is current.
	/// </summary>
	public void PauseResumeVideoOnServer()
	{
		try
		{
			MessageData msgData = new MessageData();
			msgData.m_messageType = SharedScreenMessageType.ToServer_PauseResume;

			NetworkManager.Instance.ClientToServer_SendSharedScreenManagerMessage(JsonConvert.SerializeObject(msgData));
		}
		catch (System.Exception e)
		{
			Debug.Log("Exception:" + e.ToString());
		}
	}

    /// <summary>
    /// The value is sent as text and parsed with float.TryParse on the server, which drops it if
    /// parsing fails. Both ends format and parse with their current culture.
    /// </summary>
    public void SeekVideoOnServer(float value)
    {
        try
        {
            MessageData msgData = new MessageData();
            msgData.m_messageType = SharedScreenMessageType.ToServer_Seek;
            msgData.m_data = value.ToString();

            NetworkManager.Instance.ClientToServer_SendSharedScreenManagerMessage(JsonConvert.SerializeObject(msgData));
        }
        catch (System.Exception e)
        {
            Debug.Log("Exception:" + e.ToString());
        }
    }

    /// <summary>
    /// Hides whichever screen is current on the server, whatever kind it is.
    /// </summary>
    public void StopVideoOnServer()
	{
		try
		{
			MessageData msgData = new MessageData();
			msgData.m_messageType = SharedScreenMessageType.ToServer_Stop;

			NetworkManager.Instance.ClientToServer_SendSharedScreenManagerMessage(JsonConvert.SerializeObject(msgData));
		}
		catch (System.Exception e)
		{
			Debug.Log("Exception:" + e.ToString());
		}
	}

	/// <summary>
	/// Minimize and Maximize apply to the current screen of any kind and do nothing when no screen
	/// is shown.
	/// </summary>
	public void MinimizeVideoOnServer()
	{
		try
		{
			MessageData msgData = new MessageData();
			msgData.m_messageType = SharedScreenMessageType.ToServer_Minimize;

			NetworkManager.Instance.ClientToServer_SendSharedScreenManagerMessage(JsonConvert.SerializeObject(msgData));
		}
		catch (System.Exception e)
		{
			Debug.Log("Exception:" + e.ToString());
		}
	}

	public void MaximizeVideoOnServer()
	{
		try
		{
			MessageData msgData = new MessageData();
			msgData.m_messageType = SharedScreenMessageType.ToServer_Maximize;

			NetworkManager.Instance.ClientToServer_SendSharedScreenManagerMessage(JsonConvert.SerializeObject(msgData));
		}
		catch (System.Exception e)
		{
			Debug.Log("Exception:" + e.ToString());
		}
	}

    /// <summary>
    /// Builds a StateData snapshot from the screens found in the scene and sends it to
    /// networkPlayer only. SlideScreen calls this after each change, and ClientJustConnected calls
    /// it for a new client.
    /// </summary>
    public void StateChangedOnServer(NetworkPlayer networkPlayer)
    {
        try
        {
            MessageData msgData = new MessageData();
            msgData.m_messageType = SharedScreenMessageType.ToClient_SharedScreenStateChanged;

            StateData stateData = new StateData();
            stateData.m_videoScreenState = 0;
            stateData.m_codeScreenState = 0;
            stateData.m_chapterTimes.Clear();
            stateData.m_videoTime = 0f;
            stateData.m_videoDuration = 0f;

            // There should be only one video screen
            VideoScreen videoScreen = FindObjectOfType(typeof(VideoScreen)) as VideoScreen;
            // Video fields are filled only when both the screen and its player exist.
            if ((videoScreen != null) && (videoScreen.m_videoPlayer != null))
            {
                stateData.m_videoScreenState = (int)videoScreen.m_videoPlayer.CurrentState;
                stateData.m_finishedVideos = videoScreen.FinishedVideos;
                stateData.m_chapterTimes = videoScreen.ChapterTimes;
                stateData.m_videoTime = videoScreen.m_videoPlayer.VideoTime;
                stateData.m_videoDuration = videoScreen.m_videoPlayer.VideoDuration;
            }

            // There should be only one code screen
            CodeScreen codeScreen = FindObjectOfType(typeof(CodeScreen)) as CodeScreen;
            if (codeScreen != null)
            {
                stateData.m_codeScreenState = (int)codeScreen.CurrentCodeState;
            }

            // There should be only one slide screen
            SlideScreen slideScreen = FindObjectOfType(typeof(SlideScreen)) as SlideScreen;
            if (slideScreen != null)
            {
                stateData.m_slideScreenState = (int)slideScreen.CurrentSlideState;
                stateData.m_currentSlideIndex = slideScreen.CurrentSlideIndex;
                stateData.m_numSlides = slideScreen.NumSlides;
            }

            stateData.m_sliderProgress = 0f;
            // For example, a time of 30 and a duration of 120 give 0.25. Clamp01 caps a time past
            // the end at 1, and a zero duration leaves 0 instead of dividing by it.
            if ((videoScreen != null) && (videoScreen.m_videoPlayer != null) && (videoScreen.m_videoPlayer.IsPlaying))
            {
                float duration = videoScreen.m_videoPlayer.VideoDuration;
                float time = videoScreen.m_videoPlayer.VideoTime;

                if (duration != 0f)
                {
                    stateData.m_sliderProgress = Mathf.Clamp01(time / duration);
                }
            }

            // The state is serialized into m_data, and then the whole envelope is serialized
            // again.
            msgData.m_data = JsonConvert.SerializeObject(stateData);
            NetworkManager.Instance.ServerToClient_SendSharedScreenManagerMessage(networkPlayer, JsonConvert.SerializeObject(msgData));
        }
        catch (System.Exception e)
        {
            Debug.Log("Exception:" + e.ToString());
        }
    }

    /// <summary>
    /// The entry point for incoming messages on both ends. ToServer types drive the server's
    /// screens, and the ToClient type goes to TeacherRemoteRoot. Malformed JSON or a failure in a
    /// screen call is caught and logged.
    /// </summary>
    public void ReceiveMessage(NetworkPlayer sender, string json)
    {
        try
        {
            MessageData msgData = JsonConvert.DeserializeObject<MessageData>(json);

            // There should be only one video screen
            VideoScreen videoScreen = FindObjectOfType(typeof(VideoScreen)) as VideoScreen;

            // There should be only one code screen
            CodeScreen codeScreen = FindObjectOfType(typeof(CodeScreen)) as CodeScreen;

            // There should be only one slide screen
            SlideScreen slideScreen = FindObjectOfType(typeof(SlideScreen)) as SlideScreen;

            switch (msgData.m_messageType)
            {
                // Ignored when the scene has no VideoScreen. If another screen is current it is
                // hidden first, but replaying while the video screen is already current skips the
                // hide.
                case SharedScreenMessageType.ToServer_Play:
                    if (videoScreen != null)
                    {
                        if ((m_currentScreen != videoScreen) && (m_currentScreen != null))
                        {
                            m_currentScreen.Hide();
                            m_currentScreen = null;
                        }

                        m_currentScreen = videoScreen;

                        PlayVideoData playVideoData = JsonConvert.DeserializeObject<PlayVideoData>(msgData.m_data);
                        videoScreen.Show(playVideoData.m_filename, playVideoData.m_chapterTimes);
                    }
                    break;

                // Pause, seek and slide stepping act only on their own screen and only while it is
                // current, so they are dropped after Stop or after another screen takes over.
                case SharedScreenMessageType.ToServer_PauseResume:
                    if ((videoScreen != null) && (m_currentScreen == videoScreen))
                    {
                        videoScreen.PauseResumeVideo();
                    }
                    break;

                case SharedScreenMessageType.ToServer_Maximize:
                    if (m_currentScreen != null)
                    {
                        m_currentScreen.Maximize();
                    }
                    break;

                case SharedScreenMessageType.ToServer_Minimize:
                    if (m_currentScreen != null)
                    {
                        m_currentScreen.Minimize();
                    }
                    break;

                case SharedScreenMessageType.ToServer_Stop:
                    if (m_currentScreen != null)
                    {
                        m_currentScreen.Hide();
                        m_currentScreen = null;
                    }
                    break;

                // Like Play, this hides a different current screen before showing; the sender is
                // passed along with the code text.
                case SharedScreenMessageType.ToServer_ShowCode:
                    if (codeScreen != null)
                    {
                        if ((m_currentScreen != codeScreen) && (m_currentScreen != null))
                        {
                            m_currentScreen.Hide();
                            m_currentScreen = null;
                        }

                        m_currentScreen = codeScreen;

                        codeScreen.Show(sender, msgData.m_data);
                    }
                    break;

                // m_data is the folder path sent by ShowSlideOnServer, and SlideScreen then
                // reports its state changes to this sender.
                case SharedScreenMessageType.ToServer_ShowSlide:
                    if (slideScreen != null)
                    {
                        if ((m_currentScreen != slideScreen) && (m_currentScreen != null))
                        {
                            m_currentScreen.Hide();
                            m_currentScreen = null;
                        }

                        m_currentScreen = slideScreen;

                        slideScreen.Show(sender, msgData.m_data);
                    }
                    break;

				case SharedScreenMessageType.ToServer_PreviousSlide:
					if ((slideScreen != null) && (m_currentScreen == slideScreen))
					{
						slideScreen.ShowPreviousSlide();
					}
					break;

				case SharedScreenMessageType.ToServer_NextSlide:
					if ((slideScreen != null) && (m_currentScreen == slideScreen))
					{
						slideScreen.ShowNextSlide();
					}
					break;

				// Arrives on the client and is handled only if a TeacherRemoteRoot is in the
				// scene.
				case SharedScreenMessageType.ToClient_SharedScreenStateChanged:
					TeacherRemoteRoot teacherRemoteRoot = FindObjectOfType(typeof(TeacherRemoteRoot)) as TeacherRemoteRoot;
					if (teacherRemoteRoot != null)
					{
						teacherRemoteRoot.HandleSharedScreenMessage(msgData);
					}
					break;

                case SharedScreenMessageType.ToServer_Seek:
                    if ((videoScreen != null) && (m_currentScreen == videoScreen))
                    {
                        float value;
                        // A payload that fails to parse is dropped without a log entry.
                        if (float.TryParse(msgData.m_data, out value))
                        {
                            videoScreen.Seek(value);
                        }
                    }
                    break;

                default:
                    break;
            }
        }
        catch (System.Exception e)
        {
            Debug.Log("Exception:" + e.ToString());
        }
    }

    public NetworkPlayer LastConnectedClient
    {
        get { return m_lastConnectedClient; }
        set { m_lastConnectedClient = value; }
    }
} // SharedScreenManager
