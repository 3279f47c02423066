/*
 * Runs the first step of the avatar wizard, choosing gender. Each time it is shown it hides the
 * continue button and the avatar. A toggle press reveals both and writes the gender to the avatar
 * and to WhosWhoRoot, where later windows read it in their Start. Continue leads to the skin
 * colour window.
 */
using UnityEngine;

public class WhosWhoChooseGenderWindow : Window
{
	public UIImageButton	m_continueButton;
	/// <summary>
	/// Order matters: the button at index 0 means female and every other index means male.
	/// </summary>
	public UIImageButton[]	m_ToggleButtonArray;
	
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
		base.ShowWindow(modal);
		
		gameObject.transform.localPosition = new Vector3(m_defaultLocalPosition.x, m_defaultLocalPosition.y + 768f, m_zDepth);

		Holoville.HOTween.HOTween.To(gameObject.transform, 0.5f, new Holoville.HOTween.TweenParms().Prop("localPosition", new Vector3(m_defaultLocalPosition.x, m_defaultLocalPosition.y, m_zDepth)).UpdateType(Holoville.HOTween.UpdateType.TimeScaleIndependentUpdate).Ease(Holoville.HOTween.EaseType.EaseInOutCubic));

		WhosWhoRoot.Instance.SetToStep(1);
		
		// Reset on every show, while the toggle buttons keep whatever state they last had.
		NGUITools.SetActive(m_continueButton.gameObject, false);
		NGUITools.SetActive(WhosWhoRoot.Instance.m_avatar.gameObject, false);
	}
	
	public override void HideWindow()
	{
		base.HideWindow();
		
		Holoville.HOTween.HOTween.To(gameObject.transform, 0.5f, new Holoville.HOTween.TweenParms().Prop("localPosition", new Vector3(m_defaultLocalPosition.x, m_defaultLocalPosition.y - 768f, m_zDepth)).UpdateType(Holoville.HOTween.UpdateType.TimeScaleIndependentUpdate).OnComplete(HideWindowFinished).Ease(Holoville.HOTween.EaseType.EaseInOutCubic));
	}
	
	public void ToggleButtonPressed(GameObject go)
	{
		bool isFemale = false;
		
		for (int i = 0; i < m_ToggleButtonArray.Length; i++)
		{
			UIImageButton toggleButton = m_ToggleButtonArray[i];

			if (go == toggleButton.gameObject)
			{
				isFemale = (0 == i);
				
				NGUITools.SetActive(m_continueButton.gameObject, true);
				NGUITools.SetActive(WhosWhoRoot.Instance.m_avatar.gameObject, true);

				toggleButton.isEnabled = false;
				toggleButton.normalSprite = "toggle_button_selected";
			}
			else
			{
				toggleButton.normalSprite = "toggle_button_idle";
				toggleButton.isEnabled = true;
			}
		}
				
		// If go matches no button, isFemale stays false and male is written.
		WhosWhoRoot.Instance.m_avatar.Gender = (isFemale) ? WhosWhoRoot.GenderType.Female : WhosWhoRoot.GenderType.Male;
		WhosWhoRoot.Instance.CurrentGender = (isFemale) ? WhosWhoRoot.GenderType.Female : WhosWhoRoot.GenderType.Male;
	}
			
	public void ContinueButtonPressed(GameObject go)
	{
		HideWindow();
		
		WhosWhoRoot.Instance.m_chooseSkinColourWindow.ShowWindow(false);
	}
}
