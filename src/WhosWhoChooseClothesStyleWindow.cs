/*
 * Runs the fourth wizard step, a choice between clothing styles. Start picks the cells for the
 * current gender, routes their toggle messages here and hides the other gender's cells, while the
 * avatar shows only body and hair. A toggle press records the style, puts that cell's clothing
 * sprite on the avatar and reveals Continue. The colour window later reads the style through
 * ClothingStyleSelected.
 */
using UnityEngine;
using System.Collections.Generic;

public class WhosWhoChooseClothesStyleWindow : Window
{
	public GameObject[]		m_femaleCells;
	public GameObject[]		m_maleCells;
	public UIImageButton	m_continueButton;
	
	GameObject[]			m_cells;
	/// <summary>
	/// Holds the enum's default until a toggle is pressed; Continue stays hidden until then, so the
	/// next window reads a real choice.
	/// </summary>
	WhosWhoRoot.ClothingStyle m_selectedClothingStyle;
	List<UIImageButton>		m_toggleButtons = new List<UIImageButton>();
	
	public override void Awake()
	{
		base.Awake();
		m_useDefaultTransitions = false;
	}
	
	public override void Start()
	{
		base.Start();
		NGUITools.SetActive(m_continueButton.gameObject, false);
		
		// Clothing stays off the avatar until a style is picked in ToggleButtonPressed.
		WhosWhoRoot.Instance.m_avatar.VisibleParts = WhosWhoAvatar.AvatarPart.Body | WhosWhoAvatar.AvatarPart.Hair;
		
		bool isMale = (WhosWhoRoot.Instance.CurrentGender == WhosWhoRoot.GenderType.Male);
		
		if (isMale)
		{
			m_cells = m_maleCells;
		}
		else
		{
			m_cells = m_femaleCells;
		}
		
		// Index i of m_toggleButtons lines up with index i of m_cells, which ToggleButtonPressed
		// relies on to find the pressed cell.
		for (int i = 0; i < m_cells.Length; i++)
		{
			GameObject cell = m_cells[i];
			
			UIImageButton toggleButton = (UIImageButton)cell.transform.Find("ToggleButton").gameObject.GetComponent(typeof(UIImageButton));
			UIButtonMessage buttonMessage = (UIButtonMessage)toggleButton.gameObject.GetComponent(typeof(UIButtonMessage));
			buttonMessage.target = gameObject;
			
			m_toggleButtons.Add(toggleButton);
			
			toggleButton.isEnabled = true;
		}

		// Only the active gender's cells stay visible; m_cells and the toggle list hold just
		// those.
		foreach (GameObject cell in m_femaleCells)
		{
			NGUITools.SetActive(cell, !isMale);
		}

		foreach (GameObject cell in m_maleCells)
		{
			NGUITools.SetActive(cell, isMale);
		}
	}

	public override void ShowWindow(bool modal)
	{
		base.ShowWindow(modal);

		WhosWhoRoot.Instance.SetToStep(4);
		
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

		WhosWhoRoot.Instance.m_chooseClothesColorWindow.ShowWindow(false);
	}
	
	public void ToggleButtonPressed(GameObject go)
	{
		// Any press makes clothing visible. The pressed toggle then becomes disabled and selected,
		// and the rest go back to idle.
		WhosWhoRoot.Instance.m_avatar.VisibleParts = WhosWhoAvatar.AvatarPart.Body | WhosWhoAvatar.AvatarPart.Clothing | WhosWhoAvatar.AvatarPart.Hair;
		
		for (int i = 0; i < m_toggleButtons.Count; i++)
		{
			UIImageButton toggleButton = m_toggleButtons[i];
			
			if (go == toggleButton.gameObject)
			{
				NGUITools.SetActive(m_continueButton.gameObject, true);
				
				UISprite clothingButton = (UISprite)m_cells[i].transform.Find("Clothing").GetComponent(typeof(UISprite));

				// Cell order decides the style: index 0 is Jeans, and every other index is Dress.
				m_selectedClothingStyle = (i == 0) ? WhosWhoRoot.ClothingStyle.Jeans : WhosWhoRoot.ClothingStyle.Dress;

				WhosWhoRoot.Instance.m_avatar.ClothingSprite = clothingButton.spriteName;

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

	public WhosWhoRoot.ClothingStyle ClothingStyleSelected()
	{
		return m_selectedClothingStyle;
	}

}
