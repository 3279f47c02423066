// Stand-in for NGUI's UICamera: the event camera and the shared touch, hit and selection state.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
	}

	// Set by whoever delivers the touch (the tests) before sending the drag and press messages.
	public static MouseOrTouch currentTouch = new MouseOrTouch();
	public static RaycastHit lastHit;

	private static List<UICamera> s_list = new List<UICamera>();
	private static GameObject s_selected;

	public static Camera mainCamera
	{
		get
		{
			foreach (UICamera uiCamera in s_list)
			{
				if (uiCamera != null)
				{
					return uiCamera.GetComponent<Camera>();
				}
			}
			return null;
		}
	}

	// Changing the selection sends OnSelect(false) to the old object and OnSelect(true) to the new one.
	public static GameObject selectedObject
	{
		get { return s_selected; }
		set
		{
			if (s_selected == value)
			{
				return;
			}
			if (s_selected != null)
			{
				s_selected.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
			}
			s_selected = value;
			if (s_selected != null)
			{
				s_selected.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	private void OnEnable()
	{
		s_list.Add(this);
	}

	private void OnDisable()
	{
		s_list.Remove(this);
	}
}
