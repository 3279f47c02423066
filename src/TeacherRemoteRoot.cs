/*
 * Root of the teacher remote interface, reached through a lazily found singleton. Start calls
 * ChangeRoom, which hides the container, resets the playback panel and opens the room window with
 * RoomChanged as its callback. RoomChanged then shows the container and passes it the chosen room.
 * Shared-screen messages, resets and server config are forwarded to the panel and container when
 * they are set, and Update reopens room selection after the server connection is lost.
 */
using UnityEngine;
using Newtonsoft.Json;

/** @addtogroup C_UI_HUD
  * @{
  */
public class TeacherRemoteRoot : Base
{
	private static TeacherRemoteRoot m_instance = null; //!< instance
    
    #region Properties

	public TeacherRemoteChangeRoomWindow m_changeRoomWindow; //!< The change room window
    public TeacherRemotePlaybackPanel m_playbackPanel; //!< The playback panel
    public TeacherRemoteContainer m_container; //!< The container
    
    #endregion

    #region Property methods

    public static TeacherRemoteRoot Instance
    {
        get
        {
            if (m_instance == null)
            {
                // Searches the scene only while no instance is cached, and returns null if none
                // exists.
                m_instance = FindObjectOfType(typeof(TeacherRemoteRoot)) as TeacherRemoteRoot;
            }
            
            return m_instance;
        }
    }

    #endregion

    #region MonoBehaviour methods

    private void OnApplicationQuit()
    {
        // Clearing the cached reference on quit and on destroy makes the next Instance call search
        // again.
        m_instance = null;
    }

    #endregion

	#region Overridden Methods

    public override void Awake() 
    {
        base.Awake();

        // The container stays hidden until a room has been chosen.
        NGUITools.SetActive(m_container.gameObject, false);
    }

    public override void OnDestroy() 
    {
        base.OnDestroy();

        m_changeRoomWindow = null;
        m_playbackPanel = null;
        m_container = null;

        m_instance = null;
    }

    public override void Start()
    {
        base.Start();
        
        ChangeRoom();
    }
    
    public void Update()
    {
        // Checking that the window is inactive first keeps ChangeRoom from being called again
        // every frame once the window is showing.
        if(m_changeRoomWindow.gameObject.activeSelf == false && NetworkManager.Instance.IsConnectedToServer == false)
        {
            ChangeRoom();
        }
    }

	#endregion

    #region Functionality
    
    public void HandleSharedScreenMessage(SharedScreenManager.MessageData messageData)
    {    
        // These null checks matter because OnDestroy clears both fields.
        if(m_playbackPanel != null)
        {
            m_playbackPanel.HandleSharedScreenMessage(messageData);
        }

        if(m_container != null)
        {
            m_container.HandleSharedScreenMessage (messageData);
        }
    }

	public void ChangeRoom()
	{
        NGUITools.SetActive(m_container.gameObject, false);

		m_playbackPanel.ChangeRoom ();
		// RoomChanged is handed to the window, which calls it with the selected room type.
		m_changeRoomWindow.ShowWindow(true, RoomChanged);
	}

    public void RoomChanged(Global.RoomType roomType)
    {
        NGUITools.SetActive(m_container.gameObject, true);

        m_container.RoomChanged (roomType);
	}

    public void ResetInterface()
    {
        if(m_container != null)
        {
            m_container.ResetInterface();
        }
    }

    public void ReceiveConfigFromServer(string config)
    {
        if(m_container != null)
        {
            m_container.ReceiveConfigFromServer(config);
        }    
    }

    #endregion
}
/** @} */ // end of C_UI_HUD
