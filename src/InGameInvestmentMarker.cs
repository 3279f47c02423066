/*
 * Shows a world-space marker over an investment with its icon and up to three resource-effect
 * bubbles. Setup fills the marker from the Investment and moves it to the investment's position.
 * The bubble layout and sprite choices match the confirm window's first page, with offsets of 1
 * instead of 30.
 */
using UnityEngine;
using Holoville.HOTween;

public class InGameInvestmentMarker : Base 
{
	[System.Serializable]
	public class InvestmentResourceIcon
	{
		public GameObject				m_root;
		public UISprite					m_backgroundSprite;
		public UISprite 				m_arrowSprite;
		public UISprite					m_iconSprite;
		[HideInInspector]
		public Vector3					m_defaultPosition;
	}
	
	public InvestmentResourceIcon[]		m_resourceIcons;
	
	public UISprite						m_imageSprite;
	
	private Investment					m_investment;
		
	public override void Awake()
	{	
		base.Awake();
		
		// Defaults are cached once so that a later Setup can undo the two-effect layout, which
		// moves slots.
		foreach (InvestmentResourceIcon icon in m_resourceIcons)
		{
			icon.m_defaultPosition = icon.m_root.transform.localPosition;
		}	
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
	}
		
	public void Setup(Investment investment)
	{
		m_investment = investment;
		
		gameObject.SetActive(true);
			
		SetupResourceIcons(m_resourceIcons, m_investment);
		
		string spriteName = string.Empty;
		switch(Game.Instance.RotundaLocation)
		{
			case Global.RotundaLocation.Kenya:
			spriteName = "investment_kenya_";
			break;
			
			case Global.RotundaLocation.India:
			spriteName = "investment_india_";
			break;
			
			case Global.RotundaLocation.Canada:
			spriteName = "investment_canada_";
			break;
		}
		
		// Uses the same naming as the confirm window: a location prefix plus the type's index plus
		// one in two digits, so index 2 gives "03".
		spriteName += ((int)m_investment.m_investmentType + 1).ToString("D2");
			
		m_imageSprite.spriteName = spriteName;
		
		// Takes the investment's world position, unit scale and a fixed 315 degree turn about the
		// vertical axis.
		transform.position = investment.transform.position;
		transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		transform.localRotation = Quaternion.AngleAxis(315, Vector3.up);
	}
	
	private void SetupResourceIcons(InvestmentResourceIcon[] resourceIcons, Investment investment)
	{
		foreach (InvestmentResourceIcon icon in resourceIcons)
		{
			icon.m_root.SetActive(false);
		}
		
		// One effect uses the centre slot 1, and two sit 1 unit left and right of slot 1's
		// default. Three or more use slots 0 to 2 at their defaults and ignore the rest.
		switch(investment.m_recommendationEffects.Length)
		{
			case 0:
			break;
			
			case 1:
			resourceIcons[1].m_root.transform.localPosition = resourceIcons[1].m_defaultPosition; 

			SetupResourceIcon(resourceIcons[1], investment.m_recommendationEffects[0]);
			
			break;
			
			case 2:
			resourceIcons[0].m_root.transform.localPosition = resourceIcons[1].m_defaultPosition + new Vector3(-1.0f, 0.0f, 0.0f); 
			resourceIcons[1].m_root.transform.localPosition = resourceIcons[1].m_defaultPosition + new Vector3(1.0f, 0.0f, 0.0f); 

			SetupResourceIcon(resourceIcons[0], investment.m_recommendationEffects[0]);
			SetupResourceIcon(resourceIcons[1], investment.m_recommendationEffects[1]);
			
			break;
			
			case 3:
			default:
			resourceIcons[0].m_root.transform.localPosition = resourceIcons[0].m_defaultPosition; 
			resourceIcons[1].m_root.transform.localPosition = resourceIcons[1].m_defaultPosition; 
			resourceIcons[2].m_root.transform.localPosition = resourceIcons[2].m_defaultPosition; 

			SetupResourceIcon(resourceIcons[0], investment.m_recommendationEffects[0]);
			SetupResourceIcon(resourceIcons[1], investment.m_recommendationEffects[1]);
			SetupResourceIcon(resourceIcons[2], investment.m_recommendationEffects[2]);
			
			break;
				
		}
		
		
	}	
		
	private void SetupResourceIcon(InvestmentResourceIcon icon, WorldResources.TypeValuePair resourceTypePair)
	{
		icon.m_root.SetActive(true);
		
		// Zero or negative values get the down arrow and background. The icon sprite and tint come
		// from the barrel diagram for the resource type.
		if (resourceTypePair.m_value > 0.0f)
		{
			icon.m_arrowSprite.spriteName = "investment_bubble_up_arrow";
			icon.m_backgroundSprite.spriteName = "investment_bubble_up_background";
		}
		else
		{
			icon.m_arrowSprite.spriteName = "investment_bubble_down_arrow";
			icon.m_backgroundSprite.spriteName = "investment_bubble_down_background";
		}

		string iconSpriteName = string.Empty;
		Color iconColor = Color.white;	
		InGameRoot.Instance.m_barrelDiagram2D.GetStaveColorAndIconSpriteName(resourceTypePair.m_type, out iconSpriteName, out iconColor);
		
		icon.m_iconSprite.spriteName = iconSpriteName;
		icon.m_backgroundSprite.color = iconColor;
	}	
}
