/*
 * Draggable item that snaps between drop locations. On press it turns its collider off while held,
 * raises its depth and sort order, scales up and plays a pickup sound. On release, Drop picks the
 * location under the pointer from UICamera.lastHit and animates there. DropFinished then restores
 * the default sort order. CurrentLocation keeps the item and its location linked in both
 * directions.
 */
using UnityEngine;

public class WhereInTheWorldDragDropItem : Base 
{
	public WhereInTheWorldDropLocation	m_startLocation;
	
	public UISprite						m_sprite;

	private WhereInTheWorldDropLocation	m_currentLocation;
	
	private const int DRAG_SORT_ORDER = 20;
	private const int DEFAULT_SORT_ORDER = 12;

	private UIPanel						m_panel;
	
	public override void Awake()
	{
		base.Awake();

		m_panel = gameObject.GetComponent<UIPanel>();
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	public override void Start()
	{
		base.Start();
	}

	private void OnPress(bool isPressed)
	{
		Collider collider = GetComponent<Collider>();
		if (collider != null)
		{
			collider.enabled = !isPressed;
		}
		
		// Killing any running tween first stops a new press or release from fighting an unfinished
		// scale or move.
		Holoville.HOTween.HOTween.Kill(transform);
		
		if (isPressed == false)
		{
			Drop();
		}
		else
		{
			Vector3 temp = transform.localPosition;
			temp.z = -DRAG_SORT_ORDER;
			transform.localPosition = temp;
			
			if (m_panel != null)
			{
				m_panel.sortingOrder = DRAG_SORT_ORDER;
			}
			
			Holoville.HOTween.HOTween.To(transform, 0.2f, new Holoville.HOTween.TweenParms().Prop("localScale", new Vector3(1.5f, 1.5f, 1.0f)));
			AudioManager.Instance.Play(WhereInTheWorldRoot.Instance.m_questionnaire.m_pickupItemAudioClip);
		}
	}

	public void Drop()
	{
		Holoville.HOTween.HOTween.To(transform, 0.5f, new Holoville.HOTween.TweenParms().Prop("localScale", new Vector3(1.0f, 1.0f, 1.0f)));

		Collider collider = UICamera.lastHit.collider;
		WhereInTheWorldDropLocation newLocation = (collider != null) ? collider.gameObject.GetComponent<WhereInTheWorldDropLocation>() : null;
		
		if (newLocation != null)
		{
			// A From location always sends the item back to its own start location, and a To
			// location is taken only if it is empty. Otherwise, or when the item is dropped on its
			// current location, it stays put and animates back into place.
			if (newLocation != m_currentLocation)
			{
				if (newLocation.m_locationType == WhereInTheWorldDropLocation.LocationType.From)
				{
					CurrentLocation = m_startLocation;
				}
				else if (newLocation.CurrentItem == null)
				{
					CurrentLocation = newLocation;
				}
			}
		}
		else
		{
			CurrentLocation = m_startLocation;
		}
		
		if (m_currentLocation != null)
		{
			Vector3 targetPosition = m_currentLocation.MoveToPosition;

			Holoville.HOTween.HOTween.To(transform, 0.5f, new Holoville.HOTween.TweenParms().Prop("localPosition", targetPosition).Ease(Holoville.HOTween.EaseType.EaseInOutSine).OnComplete(DropFinished));
		}

		AudioManager.Instance.Play(WhereInTheWorldRoot.Instance.m_questionnaire.m_dropItemAudioClip);
	}
	
	public void DropFinished()
	{
		if (m_panel != null)
		{
			m_panel.sortingOrder = DEFAULT_SORT_ORDER;
		}
	}

	public WhereInTheWorldDropLocation CurrentLocation
	{
		get { return m_currentLocation; }
		set
		{
			if (m_currentLocation == value)
			{
				return;
			}

			if (m_currentLocation != null)
			{
				// Freeing the previous location lets it accept another item.
				m_currentLocation.CurrentItem = null;
			}
		
			m_currentLocation = value;

			if (m_currentLocation != null)
			{
				m_currentLocation.CurrentItem = this;
			}
		}
	}
	
	public UISprite Sprite
	{
		get { return m_sprite; }
	}
}
