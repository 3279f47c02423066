/*
 * Runs the third wizard step, choosing a hairstyle from a paged carousel. Start shows the hair
 * root for the current gender, wires that gender's cells so their toggle messages reach this
 * window, and snaps to the first page. A toggle press stores the cell's Hair sprite name, applies
 * it to the avatar and reveals Continue, which opens the clothes style window. HairSpriteName
 * returns the stored name.
 */
using UnityEngine;
using System.Collections.Generic;

public class WhosWhoChooseHairStyleWindow : Window
{
	public UIImageButton	m_leftButton;
	public UIImageButton	m_rightButton;
	public GameObject		m_maleHairRoot		= null;
	public GameObject		m_femaleHairRoot	= null;
	
	public GameObject		m_scrollRoot;
	public GameObject[]		m_femaleCells;
	public GameObject[]		m_maleCells;
	public UIImageButton	m_continueButton;

	public GameObject		m_femaleAvatar;
	public GameObject		m_maleAvatar;
	
	public float[]			m_scrollOffsets;
	int						m_scrollIndex;
	/// <summary>
	/// Index-aligned with m_toggleButtons; Start fills both in cell order.
	/// </summary>
	GameObject[]			m_cells;
	List<UIImageButton>		m_toggleButtons = new List<UIImageButton>();
	
	/// <summary>
	/// Returned by HairSpriteName until a toggle press replaces it with the chosen cell's sprite
	/// name.
	/// </summary>
	string					m_selectedHairName = "Men_hair1_brown";
	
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
		
		NGUITools.SetActive(m_maleHairRoot.gameObject, isMale);
		NGUITools.SetActive(m_femaleHairRoot.gameObject, !isMale);
		
		if (isMale)
		{
			m_cells = m_maleCells;
		}
		else
		{
			m_cells = m_femaleCells;
		}
		
		for (int i = 0; i < m_cells.Length; i++)
		{
			GameObject cell = m_cells[i];
			
			// Each cell needs a ToggleButton child carrying both a UIImageButton and a
			// UIButtonMessage component.
			UIImageButton toggleButton = (UIImageButton)cell.transform.Find("ToggleButton").gameObject.GetComponent(typeof(UIImageButton));
			UIButtonMessage buttonMessage = (UIButtonMessage)toggleButton.gameObject.GetComponent(typeof(UIButtonMessage));
			buttonMessage.target = gameObject;
			
			m_toggleButtons.Add(toggleButton);
			
			toggleButton.isEnabled = true;
		}
		
		ScrollToIndex(0, true);
	}

	public override void ShowWindow(bool modal)
	{
		base.ShowWindow(modal);
		
		WhosWhoRoot.Instance.SetToStep(3);

		// Slides in from 768 units above over 0.5 s regardless of time scale; HideWindow mirrors
		// this downward and calls HideWindowFinished at the end.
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
		
		WhosWhoRoot.Instance.m_chooseClothesStyleWindow.ShowWindow(false);
	}
	
	public void ToggleButtonPressed(GameObject go)
	{
		for (int i = 0; i < m_toggleButtons.Count; i++)
		{
			UIImageButton toggleButton = m_toggleButtons[i];
			
			if (go == toggleButton.gameObject)
			{
				NGUITools.SetActive(m_continueButton.gameObject, true);

				// The cell must have a child named Hair with a UISprite; its sprite name is what
				// the avatar receives.
				UISprite hairSprite = (UISprite)m_cells[i].transform.Find("Hair").GetComponent(typeof(UISprite));
				m_selectedHairName = hairSprite.spriteName;

				WhosWhoRoot.Instance.m_avatar.HairSprite = m_selectedHairName;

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
	
	public string HairSpriteName()
	{
		return m_selectedHairName;
	}
	
	/// <summary>
	/// Clamps the index into m_scrollOffsets: with four offsets, 4 becomes 3 and the right arrow
	/// hides. m_scrollOffsets must not be empty.
	/// </summary>
	public void ScrollToIndex(int index, bool snap)
	{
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
		
		// Snap sets the position at once; otherwise a 0.5 s tween moves it.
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
