/*
 * Shows one prompt naming the favourite career from WhosWhoRoot. The window always opens
 * non-modal, sliding in from 768 units above. A continue press slides it 768 units below, and
 * HideWindowFinished runs when the slide completes.
 */
using UnityEngine;
using Holoville.HOTween;


public class WhosWhoRecommendationLikeWindow : Window
{
	public UILabel m_questionLabel;
	public UIInput m_input;
	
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
		base.ShowWindow(false);
		
		gameObject.transform.localPosition = new Vector3(m_defaultLocalPosition.x, m_defaultLocalPosition.y + 768, m_zDepth);
		HOTween.To(gameObject.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(m_defaultLocalPosition.x, m_defaultLocalPosition.y, m_zDepth)).UpdateType(UpdateType.LateUpdate).Ease(EaseType.EaseInOutFlash));
		
		WhosWhoRoot.CareerType careerType = WhosWhoRoot.Instance.FavouriteCareer;
		
		// The favourite career is read each time the window is shown, so the prompt reflects the
		// current choice.
		m_questionLabel.text = "What did you like about your favorite career choice? (" + WhosWhoRoot.CareerTypeToName(careerType) + ")";
	}
	
	public override void HideWindow()
	{
		base.HideWindow();
		
		HOTween.To(gameObject.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(m_defaultLocalPosition.x, m_defaultLocalPosition.y - 768, m_zDepth)).UpdateType(UpdateType.LateUpdate).OnComplete(HideWindowFinished).Ease(EaseType.EaseInOutFlash));
	}
	
	private void ContinueButtonPressed(GameObject go)
	{
		HideWindow();
	}
}
