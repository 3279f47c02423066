/*
 * Each frame rebuilds a list of touch records from the left mouse button and from device touches,
 * which other code reads through Touches. Mouse records get finger id -1 and a phase of Began,
 * Moved or Ended, worked out from a stored per-button down state. Device touches are copied field
 * by field. A large box collider on the Interface2D layer is enabled exactly when input is
 * disabled, and IsEnabled keeps the two in step.
 */
using UnityEngine;
using System.Collections.Generic;

public class InputManager : Base
{
	///////////////////////////////////
	// Constructor
	///////////////////////////////////
	public InputManager()
	{
		
	}
	
	///////////////////////////////////
	// Singleton
	///////////////////////////////////
	private static InputManager m_instance = null;
	public static InputManager Instance
	{
		get
		{
			if(m_instance == null)
			{
				m_instance = FindObjectOfType(typeof(InputManager)) as InputManager;
				if(m_instance == null)
				{
					GameObject gameObject = new GameObject("InputManager");
					m_instance = gameObject.AddComponent<InputManager>();
				}
			}
			return m_instance;
		}
	}
	private void OnApplicationQuit()
	{
		m_instance = null;
	}
	
	//////////////////////////////////
	// Unity Awake
	//////////////////////////////////
	public override void Awake()
	{
		base.Awake();
						
		// Marks every tracked button as up, so a button already held on the first frame reports
		// Began.
		for(int mouseButtonIndex = 0; mouseButtonIndex < (int)MouseButton.Num; mouseButtonIndex++)
		{
			m_mouseDown[mouseButtonIndex] = false;
		}
		
		gameObject.layer = LayerMask.NameToLayer("Interface2D");
		
		m_collider = gameObject.GetComponent<BoxCollider>();
		if(m_collider == null)
		{
			m_collider = gameObject.AddComponent<BoxCollider>();
			// Only a newly added collider gets this size; an existing one keeps its own.
			m_collider.size = new Vector3(4000.0f, 4000.0f, 100.0f);
		}
		
		// The collider mirrors the inverse of the enabled flag. With the default of false, it
		// starts enabled and input starts off.
		m_collider.enabled = !m_isEnabled;
		
		// DontDestroyOnLoad works only on root objects, so an instance placed under a parent stays
		// tied to its scene.
		if(transform.parent == null)
		{
			DontDestroyOnLoad(gameObject);
		}
	}        
	
	public override void OnDestroy()
	{
		base.OnDestroy();
		m_touches = null;
		m_mouseDown = null;		
		m_collider = null;
		m_instance = null;
	}
	
	////////////////////////
	// Input
	////////////////////////
	private enum MouseButton
	{
		Left = 0,
		
		Num
	}
	
	public class Touch
	{
		public Vector3 m_position;
		public TouchPhase m_touchPhase;
		public int m_fingerId;
	}
	
	public void Update()
	{   
		// Clearing first means Touches holds only this frame's records, and stays empty while
		// input is disabled.
		m_touches.Clear();
		if(!m_isEnabled)
		{
			return;
		}
						
		ProcessMouse();	
		
		ProcessTouches();        
	}
	
	private void ProcessMouse()
	{
		for(int mouseButtonIndex = 0; mouseButtonIndex < (int)MouseButton.Num; mouseButtonIndex++)
		{
			bool mouseDown = Input.GetMouseButton(mouseButtonIndex);

			// A held button yields exactly one record per frame: Began on the press frame, Moved
			// on each later held frame even without motion, and Ended on the release frame.
			if(!m_mouseDown[mouseButtonIndex] && mouseDown)
			{
				m_mouseDown[mouseButtonIndex] = true;
				
				Touch touch = new Touch();
				touch.m_fingerId = -1;
				touch.m_position = Input.mousePosition;
				touch.m_touchPhase = TouchPhase.Began;
				
				m_touches.Add(touch);
			}
			else if(m_mouseDown[mouseButtonIndex] && !mouseDown)
			{
				m_mouseDown[mouseButtonIndex] = false;
				
				Touch touch = new Touch();
				touch.m_fingerId = -1;
				touch.m_position = Input.mousePosition;
				touch.m_touchPhase = TouchPhase.Ended;
				
				m_touches.Add(touch);
			}
			else if(mouseDown)
			{
				Touch touch = new Touch();
				touch.m_fingerId = -1;
				touch.m_position = Input.mousePosition;
				touch.m_touchPhase = TouchPhase.Moved;
				
				m_touches.Add(touch);
			}
		}
	}
	
	private void ProcessTouches()
	{        
		// Device touches are appended after any mouse record, so mouse input comes first in the
		// list.
		for(int touchIndex = 0; touchIndex < Input.touchCount; touchIndex++)
		{
			UnityEngine.Touch unityTouch = Input.GetTouch(touchIndex);
			
			Touch touch = new Touch();
			touch.m_fingerId = unityTouch.fingerId;
			touch.m_position = unityTouch.position;
			touch.m_touchPhase = unityTouch.phase;
						
			m_touches.Add(touch);
		}        
	}

	public List<Touch> Touches
	{
		get
		{
			return m_touches;
		}
	}
	
	public bool IsEnabled
	{
		get
		{
			return m_isEnabled;	
		}
		
		// Touches m_collider, so Awake must have run before this setter is used.
		set
		{
			m_isEnabled = value;
			m_collider.enabled = !m_isEnabled;
		}
	}
	
	private bool m_isEnabled = false;
	private List<Touch> m_touches = new List<Touch>();
	private bool[] m_mouseDown = new bool[(int)MouseButton.Num];	
	private BoxCollider m_collider;
}
