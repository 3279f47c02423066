/*
 * Runs the second wizard step, picking a skin colour. Unlike the other steps, cells and toggle
 * buttons come as parallel inspector arrays, one pair per gender. Start selects the pair and the
 * body sprite child name for the current gender, then snaps the carousel to its second page. A
 * toggle press copies that cell's body sprite to the avatar, sets a numbered head sprite and
 * reveals Continue, which opens the hair style window.
 */
using UnityEngine;

public class WhosWhoChooseSkinColourWindow : Window
{
	public UIImageButton	m_leftButton;
	public UIImageButton	m_rightButton;
	public GameObject		m_scrollRoot;
	public GameObject[]		m_femaleCells;
	/// <summary>
	/// Must line up by index with m_femaleCells; the same holds for the male arrays.
	/// </summary>
	public UIImageButton[]	m_femaleToggleButtons;
	public GameObject[]		m_maleCells;
	public UIImageButton[]	m_maleToggleButtons;
	public UIImageButton	m_continueButton;

	public float[]			m_scrollOffsets;
	int						m_scrollIndex;
	GameObject[]			m_cells;
	UIImageButton[]			m_toggleButtons;
	/// <summary>
	/// Name of the child under each cell whose UISprite supplies the body for the chosen gender.
	/// </summary>
	string					m_bodyName;
	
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
		NGUITools.SetActive(m_continueButton.gameObject, false);
		
		bool isMale = (WhosWhoRoot.Instance.CurrentGender == WhosWhoRoot.GenderType.Male);

		// Each group is reached through the parent of its array's first cell, so both arrays need
		// at least one cell.
		NGUITools.SetActive(m_maleCells[0].transform.parent.gameObject, isMale);
		NGUITools.SetActive(m_femaleCells[0].transform.parent.gameObject, !isMale);

		if (isMale)
		{
			m_cells = m_maleCells;
			m_toggleButtons = m_maleToggleButtons;
			m_bodyName = "BodyMale";
		}
		else
		{
			m_cells = m_femaleCells;
			m_toggleButtons = m_femaleToggleButtons;
			m_bodyName = "BodyFemale";
		}

		// Opens on the second offset; with a single offset the clamp in ScrollToIndex turns 1 into
		// 0.
		ScrollToIndex(1, true);
	}

	public override void ShowWindow(bool modal)
	{
		base.ShowWindow(modal);

		WhosWhoRoot.Instance.SetToStep(2);
		
		gameObject.transform.localPosition = new Vector3(m_defaultLocalPosition.x, m_defaultLocalPosition.y + 768f, m_zDepth);
		
		Holoville.HOTween.HOTween.To(gameObject.transform, 0.5f, new Holoville.HOTween.TweenParms().Prop("localPosition", new Vector3(m_defaultLocalPosition.x, m_defaultLocalPosition.y, m_zDepth)).UpdateType(Holoville.HOTween.UpdateType.TimeScaleIndependentUpdate).Ease(Holoville.HOTween.EaseType.EaseInOutCubic));
	}
	
	public override void HideWindow()
	{
		base.HideWindow();
		
		Holoville.HOTween.HOTween.To(gameObject.transform, 0.5f, new Holoville.HOTween.TweenParms().Prop("localPosition", new Vector3(m_defaultLocalPosition.x, m_defaultLocalPosition.y - 768f, m_zDepth)).UpdateType(Holoville.HOTween.UpdateType.TimeScaleIndependentUpdate).OnComplete(HideWindowFinished).Ease(Holoville.HOTween.EaseType.EaseInOutCubic));
	}
	
	public void ContinueButtonPressed(GameObject go)
	{
		HideWindow();
		
		WhosWhoRoot.Instance.m_chooseHairStyleWindow.ShowWindow(false);
	}
	
	public void ToggleButtonPressed(GameObject go)
	{
		for (int i = 0; i < m_toggleButtons.Length; i++)
		{
			UIImageButton toggleButton = m_toggleButtons[i];
			
			if (go == toggleButton.gameObject)
			{
				NGUITools.SetActive(m_continueButton.gameObject, true);
				
				UISprite body = (UISprite)m_cells[i].transform.Find(m_bodyName).GetComponent(typeof(UISprite));
				WhosWhoRoot.Instance.m_avatar.BodySprite = body.spriteName;
				// The head sprite follows the button position: index 0 gives Head_1, and index 2
				// gives Head_3.
				WhosWhoRoot.Instance.m_avatar.HeadSprite = "Head_" + (i + 1);
				
				toggleButton.isEnabled = false;
				toggleButton.normalSprite = "toggle_button_selected";
			}
			else
			{
				toggleButton.normalSprite = "toggle_button_idle";
				toggleButton.isEnabled = true;
			}
		}
	}
	
	public void NextButtonPressed(GameObject go)
	{
		ScrollToIndex(m_scrollIndex + 1, false);
	}
	
	public void PreviousButtonPressed(GameObject go)
	{
		ScrollToIndex(m_scrollIndex - 1, false);
	}
	
	public void ScrollToIndex(int index, bool snap)
	{
		// Out-of-range requests are clamped, not rejected, so repeated Next presses at the end
		// just re-tween to the last offset.
		m_scrollIndex = index;
		
		if (m_scrollIndex < 0)
		{
			m_scrollIndex = 0;
		}
		
		if (m_scrollIndex > m_scrollOffsets.Length - 1)
		{
			m_scrollIndex = m_scrollOffsets.Length - 1;
		}
		
		NGUITools.SetActive(m_leftButton.gameObject, m_scrollIndex > 0);
		NGUITools.SetActive(m_rightButton.gameObject, m_scrollIndex < m_scrollOffsets.Length - 1);
		
		Holoville.HOTween.HOTween.Kill(m_scrollRoot);

		Vector3 scrollPosition = new Vector3(m_scrollOffsets[m_scrollIndex], 0f, 0f);
		
		if (snap)
		{
			m_scrollRoot.transform.localPosition = scrollPosition;
		}
		else
		{
			Holoville.HOTween.HOTween.To(m_scrollRoot.transform, 0.5f, new Holoville.HOTween.TweenParms().Prop("localPosition", scrollPosition));
		}
	}
}
