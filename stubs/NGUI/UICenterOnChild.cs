// Stand-in for NGUI's UICenterOnChild: moves the scroll view so the child nearest its centre sits at the centre.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public float springStrength = 8f;

	// The move is immediate: nothing is animated on screen.
	public void Recenter()
	{
		UIScrollView scrollView = GetComponentInParent<UIScrollView>();
		if (scrollView == null || transform.childCount == 0)
		{
			return;
		}
		Transform view = scrollView.transform;
		Transform closest = null;
		float closestDist = float.MaxValue;
		Vector3 closestPos = Vector3.zero;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeInHierarchy)
			{
				continue;
			}
			// The child's offset from the shown centre, in the view's parent space.
			Vector3 pos = view.parent != null ? view.parent.InverseTransformPoint(child.position) : child.position;
			pos -= scrollView.m_startPosition;
			float dist = pos.sqrMagnitude;
			if (dist < closestDist)
			{
				closestDist = dist;
				closest = child;
				closestPos = pos;
			}
		}
		if (closest != null)
		{
			view.localPosition -= new Vector3(closestPos.x, closestPos.y, 0f);
		}
	}
}
