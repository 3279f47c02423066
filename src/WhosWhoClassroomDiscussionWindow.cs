/*
 * Shows the classroom discussion window, sliding in from above and out below like the wizard
 * steps. When ReportGenerationFinished is called, it loads the Landing screen through
 * ScreenManager.
 */
using UnityEngine;

public class WhosWhoClassroomDiscussionWindow : Window
{
	public override void Awake()
	{
		base.Awake();
		m_useDefaultTransitions = false;
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	public override void Start()
	{
		base.Start();
	}

	public override void ShowWindow(bool modal)
	{
		// Always shown non-modal; the modal argument is ignored.
		base.ShowWindow(false);
		
		// Placed 768 units above rest, then tweened down over 0.5 s independent of time scale.
		gameObject.transform.localPosition = new Vector3(m_defaultLocalPosition.x, m_defaultLocalPosition.y + 768f, m_zDepth);
		
		Holoville.HOTween.HOTween.To(gameObject.transform, 0.5f, new Holoville.HOTween.TweenParms().Prop("localPosition", new Vector3(m_defaultLocalPosition.x, m_defaultLocalPosition.y, m_zDepth)).UpdateType(Holoville.HOTween.UpdateType.TimeScaleIndependentUpdate).Ease(Holoville.HOTween.EaseType.EaseInOutCubic));
	}
	
	public override void HideWindow()
	{
		base.HideWindow();
		
		Holoville.HOTween.HOTween.To(gameObject.transform, 0.5f, new Holoville.HOTween.TweenParms().Prop("localPosition", new Vector3(m_defaultLocalPosition.x, m_defaultLocalPosition.y - 768f, m_zDepth)).UpdateType(Holoville.HOTween.UpdateType.TimeScaleIndependentUpdate).OnComplete(HideWindowFinished).Ease(Holoville.HOTween.EaseType.EaseInOutCubic));
	}
	
	void ContinueButtonPressed(GameObject go)
	{
	}

	void ReportGenerationFinished()
	{
		ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.Landing);
	}
}
