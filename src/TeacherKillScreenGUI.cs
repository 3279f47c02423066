/*
 * Holds inspector-set data for a touch-and-hold screen: circular touch areas, a GUI skin, a
 * five-second hold time and a render flag cleared on wake.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TeacherKillScreenGUI : MonoBehaviour {
	public const float REQUIRED_TOUCH_HOLD_TIME		= 5.0f;
	[System.Serializable]
	public class RequiredTouch {
		public Vector2 m_position;
		public float m_radius;
	}

	public GUISkin	m_skin	= null;

	// required touch information
	public RequiredTouch[] m_requiredTouches;

	// state variables
	public bool m_renderGui = false;

	public void Awake() {
		m_renderGui = false;
	}

}
