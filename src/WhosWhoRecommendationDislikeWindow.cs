/*
 * Asks, one page per rejected career, why the player did not choose it. ShowWindow copies
 * WhosWhoRoot's rejected careers into a queue and shows the first one. Each continue press takes
 * the next career from the front and clears the input. When the queue is empty, the window slides
 * out and finishes through HideWindowFinished.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;


public class WhosWhoRecommendationDislikeWindow : Window
{
	public UILabel m_questionLabel;
	public UIInput m_input;
	
	private List<WhosWhoRoot.CareerType> m_careerTypesToShow = new List<WhosWhoRoot.CareerType>();
	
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
		// The window is always shown non-modal, whatever value is passed in.
		base.ShowWindow(false);
		
		gameObject.transform.localPosition = new Vector3(m_defaultLocalPosition.x, m_defaultLocalPosition.y + 768, m_zDepth);
		HOTween.To(gameObject.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(m_defaultLocalPosition.x, m_defaultLocalPosition.y, m_zDepth)).UpdateType(UpdateType.LateUpdate).Ease(EaseType.EaseInOutFlash));
		
		m_careerTypesToShow.Clear();
		// The list is copied, so removing pages does not change WhosWhoRoot's list.
		m_careerTypesToShow.AddRange(WhosWhoRoot.Instance.RejectedCareers);
		
		ShowNextPage();
	}
	
	public override void HideWindow()
	{
		base.HideWindow();
		
		HOTween.To(gameObject.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(m_defaultLocalPosition.x, m_defaultLocalPosition.y - 768, m_zDepth)).UpdateType(UpdateType.LateUpdate).OnComplete(HideWindowFinished).Ease(EaseType.EaseInOutFlash));
	}
	
	private void ShowNextPage()
	{
		// With no rejected careers, the window hides as soon as it is shown.
		if (m_careerTypesToShow.Count <= 0)
		{
			HideWindow();
			
			return;
		}
		
		WhosWhoRoot.CareerType careerType = m_careerTypesToShow[0];
		
		m_careerTypesToShow.RemoveAt(0);
		
		m_input.value = string.Empty;
		
		m_questionLabel.text = "Why did you not choose " + WhosWhoRoot.CareerTypeToName(careerType) + "? What did you not like about that career?";
	}
	
	private void ContinueButtonPressed(GameObject go)
	{
		ShowNextPage();
	}
}
