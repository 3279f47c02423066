/*
 * Lets the user pick a clothing colour as the fifth step of the avatar wizard, after the clothes
 * style window and before the questionnaire. Start picks one of four cell arrays from the current
 * gender and the style chosen in the style window. It points each cell's toggle messages at this
 * window and snaps the carousel to its first page. Toggle presses act as a radio group that writes
 * the chosen sprite to the shared avatar and reveals Continue, while Next and Previous page
 * through m_scrollOffsets.
 */
using UnityEngine;
using System.Collections.Generic;

public class WhosWhoChooseClothesColorWindow : Window
{
	public UIImageButton	m_leftButton;
	public UIImageButton	m_rightButton;
	public GameObject		m_maleClothingRoot		= null;
	public GameObject		m_femaleClothingRoot	= null;
	
	public GameObject		m_scrollRoot;
	public GameObject[]		m_femaleDressCells;
	public GameObject[]		m_femaleJeanCells;
	public GameObject[]		m_maleDressCells;
	public GameObject[]		m_maleJeanCells;
	public UIImageButton	m_continueButton;
	
	/// <summary>
	/// Local x positions of m_scrollRoot, one per carousel page; ScrollToIndex clamps its index
	/// into this array, so it needs at least one entry.
	/// </summary>
	public float[]			m_scrollOffsets;
	int						m_scrollIndex;
	/// <summary>
	/// Cells of the active gender and style; index i here matches index i in m_toggleButtons
	/// because Start fills both in the same order.
	/// </summary>
	GameObject[]			m_cells;
	List<UIImageButton>		m_toggleButtons = new List<UIImageButton>();
	
	public override void Awake()
	{
		base.Awake();
		// Turned off here; ShowWindow and HideWindow below run their own slide tweens.
		m_useDefaultTransitions = false;
	}
	
	public override void Start()
	{
		base.Start();
		NGUITools.SetActive(m_continueButton.gameObject, false);
		
		// The gender and style are read only here in Start, so the earlier windows must have set
		// them before it runs; later changes are not picked up.
		bool isMale = (WhosWhoRoot.Instance.CurrentGender == WhosWhoRoot.GenderType.Male);

		WhosWhoRoot.ClothingStyle clothingStyle = WhosWhoRoot.Instance.m_chooseClothesStyleWindow.ClothingStyleSelected();
		
		NGUITools.SetActive(m_maleClothingRoot.gameObject, isMale);
		NGUITools.SetActive(m_femaleClothingRoot.gameObject, !isMale);

		// Each array's group is reached through the parent of its first cell, so every array must
		// be non-empty and its cells must share one parent. Any style other than Dress shows the
		// jeans group.
		NGUITools.SetActive(m_maleDressCells[0].transform.parent.gameObject, clothingStyle == WhosWhoRoot.ClothingStyle.Dress);
		NGUITools.SetActive(m_maleJeanCells[0].transform.parent.gameObject, clothingStyle != WhosWhoRoot.ClothingStyle.Dress);

		NGUITools.SetActive(m_femaleDressCells[0].transform.parent.gameObject, clothingStyle == WhosWhoRoot.ClothingStyle.Dress);
		NGUITools.SetActive(m_femaleJeanCells[0].transform.parent.gameObject, clothingStyle != WhosWhoRoot.ClothingStyle.Dress);
		
		if (isMale)
		{
			m_cells = (clothingStyle == WhosWhoRoot.ClothingStyle.Dress) ? m_maleDressCells : m_maleJeanCells;
		}
		else
		{
			m_cells = (clothingStyle == WhosWhoRoot.ClothingStyle.Dress) ? m_femaleDressCells : m_femaleJeanCells;
		}
		
		for (int i = 0; i < m_cells.Length; i++)
		{
			GameObject cell = m_cells[i];
			
			// Each cell needs a child named ToggleButton with a UIImageButton and a
			// UIButtonMessage; retargeting the message sends its calls, such as
			// ToggleButtonPressed, to this window.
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

		WhosWhoRoot.Instance.SetToStep(5);
		
		// Starts 768 units above the rest position and slides down to it over 0.5 s, unaffected by
		// time scale.
		gameObject.transform.localPosition = new Vector3(m_defaultLocalPosition.x, m_defaultLocalPosition.y + 768f, m_zDepth);
		
		Holoville.HOTween.HOTween.To(gameObject.transform, 0.5f, new Holoville.HOTween.TweenParms().Prop("localPosition", new Vector3(m_defaultLocalPosition.x, m_defaultLocalPosition.y, m_zDepth)).UpdateType(Holoville.HOTween.UpdateType.TimeScaleIndependentUpdate).Ease(Holoville.HOTween.EaseType.EaseInOutCubic));
	}
	
	public override void HideWindow()
	{
		base.HideWindow();
		
		// Slides 768 units below rest, and HideWindowFinished is called only once that tween
		// completes.
		Holoville.HOTween.HOTween.To(gameObject.transform, 0.5f, new Holoville.HOTween.TweenParms().Prop("localPosition", new Vector3(m_defaultLocalPosition.x, m_defaultLocalPosition.y - 768f, m_zDepth)).UpdateType(Holoville.HOTween.UpdateType.TimeScaleIndependentUpdate).OnComplete(HideWindowFinished).Ease(Holoville.HOTween.EaseType.EaseInOutCubic));
	}
	
	public void ContinueButtonPressed(GameObject go)
	{
		HideWindow();

		WhosWhoRoot.Instance.m_questionnaireWindow.ShowWindow(false);
	}
	
	/// <summary>
	/// Radio behaviour: the pressed button is disabled and drawn as selected, and every other one
	/// is re-enabled as idle. The cell's Clothing sprite name becomes the avatar's clothing,
	/// replacing what the style window set.
	/// </summary>
	public void ToggleButtonPressed(GameObject go)
	{
		for (int i = 0; i < m_toggleButtons.Count; i++)
		{
			UIImageButton toggleButton = m_toggleButtons[i];
			
			if (go == toggleButton.gameObject)
			{
				NGUITools.SetActive(m_continueButton.gameObject, true);
				
				UISprite clothing = (UISprite)m_cells[i].transform.Find("Clothing").GetComponent(typeof(UISprite));
				WhosWhoRoot.Instance.m_avatar.ClothingSprite = clothing.spriteName;
				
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
		m_scrollIndex = index;
		
		// Clamps to the valid range: with three offsets, index -1 becomes 0 and index 5 becomes 2,
		// and the arrow for the blocked direction is hidden.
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
		
		// Snap moves the carousel at once, as Start does; otherwise it tweens over 0.5 s.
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
