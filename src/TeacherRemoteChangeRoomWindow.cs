/*
 * Lets the teacher remote pick a room and connect to it. ShowWindow resets the window to the room
 * choice and disconnects any current connection. Pressing a room button hides the choice, shows a
 * syncing label and spinner, and connects as that room's remote client. Update polls the
 * connection each frame. On success it passes the chosen room to the callback and hides the
 * window; after the timeout it restores the choice and disconnects again.
 */
using UnityEngine;

public class TeacherRemoteChangeRoomWindow : Window 
{
	public delegate void RoomChangedCallback(Global.RoomType roomType);
	
	public UIImageButton m_rotundaButton;
	public UIImageButton m_classroomButton;
	public UILabel m_chooseRoomLabel;
	public UILabel m_syncingLabel;
	public GameObject m_rotundaInterfaceRoot;
	public GameObject m_classroomInterfaceRoot;
	public UISprite m_connectingSpinnerSprite;
	
	/// <summary>
	/// Cached in Awake so that ShowWindow and the timeout path can put both interface roots back
	/// where they started.
	/// </summary>
	private Vector3 m_rotundaInterfacePosition;
	private Vector3 m_classroomInterfacePosition;
	
	/// <summary>
	/// Seconds to wait for a connection. The spinner speed below is in degrees per second.
	/// </summary>
	private float CONNECTION_TIMEOUT_TIME = 10;
	private float CONNECTION_SPINNER_SPEED = 80;
	
	public enum State
	{
		WaitingForSelection,
		Connecting,
		Connected
	}
	
	private State m_state;
	private float m_connectingTimer;
	private float m_spinnerAngle;
	private RoomChangedCallback m_roomChangedCallback;
	private Global.RoomType m_roomType;
	
	// MonoBehaviour functions
	public override void Awake()
	{
		base.Awake();
		
		m_rotundaInterfacePosition = m_rotundaInterfaceRoot.transform.localPosition;
		m_classroomInterfacePosition = m_classroomInterfaceRoot.transform.localPosition;
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	/// <summary>
	/// Use this overload rather than the base one, since it stores the callback. The room defaults
	/// to Rotunda until a button sets it.
	/// </summary>
	public void ShowWindow(bool modal, RoomChangedCallback roomChangedCallback)
	{
		base.ShowWindow(modal);
		
		NGUITools.SetActive(m_rotundaButton.gameObject, true);
		NGUITools.SetActive(m_classroomButton.gameObject, true);
		NGUITools.SetActive(m_chooseRoomLabel.gameObject, true);
		NGUITools.SetActive(m_syncingLabel.gameObject, false);
		NGUITools.SetActive(m_connectingSpinnerSprite.gameObject, false);
		
		m_rotundaInterfaceRoot.transform.localPosition = m_rotundaInterfacePosition;
		m_classroomInterfaceRoot.transform.localPosition = m_classroomInterfacePosition;
		
		m_roomChangedCallback = roomChangedCallback;
		m_roomType = Global.RoomType.Rotunda;
		m_state = State.WaitingForSelection;
		
		NetworkManager.Instance.Disconnect();
	}
	
	public override void HideWindow()
	{
		base.HideWindow();
	}
	
	public void Update()
	{
		if (m_state == State.Connecting)
		{
			// The timer runs only while Connecting, and each room button press resets it to 0.
			m_connectingTimer += Time.deltaTime;
			// The connection is checked before the timeout, so a connection reached on the timeout
			// frame still counts as success.
			if (NetworkManager.Instance.IsConnectedToServer)
			{
				m_state = State.Connected;
				if (m_roomChangedCallback != null)
				{
					m_roomChangedCallback(m_roomType);
				}
				HideWindow();
				return;
			}
			else if (m_connectingTimer >= CONNECTION_TIMEOUT_TIME)
			{
				NGUITools.SetActive(m_rotundaButton.gameObject, true);
				NGUITools.SetActive(m_classroomButton.gameObject, true);
				NGUITools.SetActive(m_chooseRoomLabel.gameObject, true);
				NGUITools.SetActive(m_syncingLabel.gameObject, false);
				NGUITools.SetActive(m_connectingSpinnerSprite.gameObject, false);
				
				m_rotundaInterfaceRoot.transform.localPosition = m_rotundaInterfacePosition;
				m_classroomInterfaceRoot.transform.localPosition = m_classroomInterfacePosition;
				
				m_state = State.WaitingForSelection;
				NetworkManager.Instance.Disconnect();
				return;
			}
		}
		
		// The spinner turns whenever it is visible, whatever the state. At 80 degrees per second,
		// after 5 s the angle of 400 wraps to 40; the negated value turns it the opposite way to
		// increasing Euler z.
		if (m_connectingSpinnerSprite.gameObject.activeSelf == true)
		{
			m_spinnerAngle += CONNECTION_SPINNER_SPEED * Time.deltaTime;
			while (m_spinnerAngle > 360)
				m_spinnerAngle -= 360;
			m_connectingSpinnerSprite.transform.localRotation = Quaternion.Euler(0, 0, -m_spinnerAngle);
		}
	}
	
	/// <summary>
	/// The two button handlers differ only in the connection type and room type they set.
	/// </summary>
	private void RotundaButtonPressed()
	{
		NGUITools.SetActive(m_rotundaButton.gameObject, false);
		NGUITools.SetActive(m_classroomButton.gameObject, false);
		NGUITools.SetActive(m_chooseRoomLabel.gameObject, false);
		NGUITools.SetActive(m_syncingLabel.gameObject, true);
		NGUITools.SetActive(m_connectingSpinnerSprite.gameObject, true);
		NetworkManager.Instance.ConnectAs(NetworkManager.ConnectionType.RotundaTeacherRemoteClient);
		m_roomType = Global.RoomType.Rotunda;
		m_connectingTimer = 0;
		m_state = State.Connecting;
	}
	
	private void ClassroomButtonPressed()
	{
		NGUITools.SetActive(m_rotundaButton.gameObject, false);
		NGUITools.SetActive(m_classroomButton.gameObject, false);
		NGUITools.SetActive(m_chooseRoomLabel.gameObject, false);
		NGUITools.SetActive(m_syncingLabel.gameObject, true);
		NGUITools.SetActive(m_connectingSpinnerSprite.gameObject, true);
		NetworkManager.Instance.ConnectAs(NetworkManager.ConnectionType.ClassroomTeacherRemoteClient);
		m_roomType = Global.RoomType.Classroom;
		m_connectingTimer = 0;
		m_state = State.Connecting;
	}
}
