using UnityEngine;
using System;

// A screen with a 3D world to touch.
public class BaseGameScreen : BaseScreen
{
	// Everything under the screen point, nearest first.
	public static RaycastHit[] Pick(Camera camera, Vector3 screenPosition, int layerMask)
	{
		return Physics.RaycastAll(camera.ScreenPointToRay(screenPosition), camera.farClipPlane, layerMask);
	}

	// The first hit with a component of the given type.
	public static bool GetFirstHitOfType<T>(RaycastHit[] hits, Type type, out T found, out RaycastHit hit) where T : Component
	{
		foreach (RaycastHit h in hits)
		{
			Component c = h.collider.GetComponent(type);
			if (c != null)
			{
				found = (T)c;
				hit = h;
				return true;
			}
		}
		found = null;
		hit = new RaycastHit();
		return false;
	}
}
