// Stand-in for NGUI's NGUIMath: the bounds of the active widgets under a transform.
using UnityEngine;

public static class NGUIMath
{
	public static Bounds CalculateRelativeWidgetBounds(Transform trans)
	{
		return CalculateRelativeWidgetBounds(trans, trans);
	}

	// Each widget is a width x height rectangle centred on its transform; the result is in relativeTo's space.
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		bool found = false;
		Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);
		foreach (UIWidget widget in content.GetComponentsInChildren<UIWidget>())
		{
			if (!widget.enabled)
			{
				continue;
			}
			float w = widget.width * 0.5f;
			float h = widget.height * 0.5f;
			Vector3[] corners = { new Vector3(-w, -h, 0f), new Vector3(-w, h, 0f), new Vector3(w, h, 0f), new Vector3(w, -h, 0f) };
			foreach (Vector3 corner in corners)
			{
				Vector3 p = relativeTo.InverseTransformPoint(widget.transform.TransformPoint(corner));
				if (!found)
				{
					bounds = new Bounds(p, Vector3.zero);
					found = true;
				}
				else
				{
					bounds.Encapsulate(p);
				}
			}
		}
		return bounds;
	}
}
