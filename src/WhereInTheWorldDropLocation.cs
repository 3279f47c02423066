using UnityEngine;

/// <summary>
/// Spot an item can rest on; From spots are starting trays, To spots are answers.
/// </summary>
public class WhereInTheWorldDropLocation : Base 
{
	public enum LocationType
	{
		From,
		To
	}

	public LocationType					m_locationType;
	public Vector3						m_snapToPosition;
	
	private WhereInTheWorldDragDropItem m_currentItem;


	public override void Awake()
	{
		base.Awake();
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	public override void Start()
	{
		base.Start();
	}

	/// <summary>
	/// Holds at most one item; exclusivity is enforced by the item's CurrentLocation.
	/// </summary>
	public WhereInTheWorldDragDropItem CurrentItem
	{
		get { return m_currentItem; }
		set
		{
			if (m_currentItem == value)
			{
				return;
			}

			m_currentItem = value;
		}
	}
	
	/// <summary>
	/// Target is given in the item's parent space, so the hierarchy depth differs between From and
	/// To spots.
	/// </summary>
	public Vector3 MoveToPosition
	{
		get
		{
			if (m_locationType == LocationType.From)
			{
				// the child that has this script attached to it is attached to its parent's parent
				return transform.parent.transform.localPosition + m_snapToPosition;
			}
			else
			{
				// the child that has this script attached to it is attached to its parent's parent's parent
				return transform.parent.transform.localPosition + transform.parent.parent.transform.localPosition + m_snapToPosition;
			}
		}
	}
}
