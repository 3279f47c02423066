/*
 * Base for menus that pop up over a world object. Show records the object, focuses the camera on
 * it and plays a scale-in with a small overshoot. Hide shrinks the menu with a tween and
 * deactivates it once that tween completes. HOTween drives both animations on the menu's own
 * transform.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public class InGameBaseMenu : Base
{
	protected WorldObject m_currentWorldObject;

	public Vector3 m_worldSpaceOffset = Vector3.zero;

	public InGameBaseMenu()
	{
	}

	public override void Awake()
	{
		base.Awake();
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		this.m_currentWorldObject = null;
	}

	private void HideFinished()
	{
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// A menu that is already inactive is left alone, so repeated Hide calls don't start another
	/// shrink.
	/// </summary>
	public virtual void Hide()
	{
		if (!base.gameObject.activeSelf)
		{
			return;
		}
		HOTween.To(base.gameObject.transform, 0.25f, (new TweenParms()).Prop("localScale", new Vector3(0.001f, 0.001f, 0.001f)).OnComplete(new TweenDelegate.TweenCallback(this.HideFinished)));
	}

	/// <summary>
	/// Running tweens on the transform are killed first so an unfinished hide or show doesn't
	/// compete with this one. With a default scale of (1,1), the menu grows from 0.01 to
	/// (1.2,1.2,1) over 0.2s. A second tween, delayed by 0.2s, settles it at (1,1,1) by 0.3s.
	/// Always returns true.
	/// </summary>
	public virtual bool Show(WorldObject worldObject)
	{
		this.m_currentWorldObject = worldObject;
		InGameWorld.Instance.FocusCameraOnObject(this.m_currentWorldObject.gameObject);
		HOTween.Kill(base.gameObject.transform);
		base.gameObject.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
		base.gameObject.SetActive(true);
		Vector3 defaultLocalScale = this.DefaultLocalScale;
		HOTween.To(base.gameObject.transform, 0.2f, (new TweenParms()).Prop("localScale", new Vector3(defaultLocalScale.x + 0.2f, defaultLocalScale.y + 0.2f, 1f)).Ease(EaseType.EaseOutSine));
		HOTween.To(base.gameObject.transform, 0.1f, (new TweenParms()).Prop("localScale", new Vector3(defaultLocalScale.x, defaultLocalScale.y, 1f)).Ease(EaseType.EaseInOutSine).Delay(0.2f));
		// The enclosing NGUI panel, if there is one, is refreshed so the newly activated widgets
		// are redrawn.
		UIPanel uIPanel = Global.FindInParents<UIPanel>(base.gameObject);
		if (uIPanel != null)
		{
			uIPanel.Refresh();
		}
		return true;
	}
}
