/*
 * Shows a modal dialog for buying the Investment found under a world object. ShowWindow pauses the
 * world by setting InGameWorld.TimeScale to 0, and HideWindow sets it back to 1. Page one shows
 * the effects as bubbles with a yes/no choice, or an OK button when CanPurchase is false. Yes
 * flips to page two, which regroups the effects into positives and negatives, and the purchase
 * itself happens when the close button is pressed. Every button handler ignores clicks while a
 * tutorial focus node other than the clicked object is set.
 */
using UnityEngine;
using Holoville.HOTween;


public class InGameInvestmentConfirmWindow : Window
{
	/// <summary>
	/// One bubble slot. Awake captures m_defaultPosition so the layout code can move slots and
	/// later put them back.
	/// </summary>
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
	
	public UIImageButton				m_yesButton;
	public UIImageButton				m_noButton;
	public UIImageButton				m_okButton;
	public UIImageButton				m_closeButton;
	
	public UILabel						m_investmentNameLabel;
	public UILabel						m_investmentCostLabel;
	public UILabel						m_insufficientFundsLabel;
	public UISprite						m_iconImage;
	
	public InvestmentResourceIcon[]		m_page01ResourceIcons;
	public InvestmentResourceIcon[]		m_page02ResourceIcons;
	
	public UILabel						m_positivesTextLabel;
	public UILabel						m_negativesTextLabel;
		
	public GameObject					m_page01;
	public GameObject					m_page02;
	
	private WorldObject 				m_worldObject;
	
	private Investment					m_investment;
	
	public override void Awake()
	{	
		base.Awake();		

		// Must run before any layout, because the page-one layout positions slots relative to
		// these cached values.
		foreach (InvestmentResourceIcon icon in m_page01ResourceIcons)
		{
			icon.m_defaultPosition = icon.m_root.transform.localPosition;
		}

		foreach (InvestmentResourceIcon icon in m_page02ResourceIcons)
		{
			icon.m_defaultPosition = icon.m_root.transform.localPosition;
		}	
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	public void ShowWindow(bool modal, WorldObject worldObject)
	{
		base.ShowWindow(modal);
		
		InGameWorld.TimeScale = 0.0f;
		
		m_worldObject = worldObject;
		m_investment = m_worldObject.gameObject.GetComponentInChildren<Investment>();
		
		
				
		m_investmentNameLabel.text = m_investment.m_headerString;
		m_investmentCostLabel.text = Global.ToMoneyString(m_investment.m_cost);
		
		// The two button sets are mutually exclusive: yes and no when purchasable, otherwise OK
		// and the insufficient-funds label.
		bool canPurchase = m_investment.CanPurchase;
		m_yesButton.gameObject.SetActive(canPurchase);
		m_noButton.gameObject.SetActive(canPurchase);
		m_okButton.gameObject.SetActive(!canPurchase);
		m_insufficientFundsLabel.gameObject.SetActive(!canPurchase);

		m_positivesTextLabel.text = m_investment.m_positivesString;
		m_negativesTextLabel.text = m_investment.m_negativesString;
		
		// Undoes the 90 degree turn a previous flip left on page one.
		m_page01.transform.localRotation = Quaternion.identity;
		m_page01.gameObject.SetActive(true);

		m_page02.gameObject.SetActive(false);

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
		
		// Appends the type's index plus one as two digits, so index 0 gives "01" and index 11
		// gives "12". A location outside the three cases leaves the prefix empty.
		spriteName += ((int)m_investment.m_investmentType + 1).ToString("D2");
		
		m_iconImage.atlas = InGameWorldLocation.Instance.m_interfaceOpaqueAtlas;
		m_iconImage.spriteName = spriteName;
			
		SetupResourceIconsForPage01(m_page01ResourceIcons, m_investment);	
		SetupResourceIconsForPage02(m_page02ResourceIcons, m_investment);	
		
	
	}
	
	public override void HideWindow()
	{	
		base.HideWindow();
		
		InGameWorld.TimeScale = 1.0f;
	}
	
	private void FlipToNextPage()
	{
		float transitionTime = 0.5f;
		
		// Killing earlier tweens on each page stops a repeated flip from running two rotations on
		// one transform.
		HOTween.Kill(m_page01.transform);
		// Page one turns edge-on during the first 0.25 seconds and is deactivated when that
		// finishes.
		HOTween.To(m_page01.transform, transitionTime * 0.5f, new TweenParms()
        .Prop("localRotation", Quaternion.Euler(0, 90, 0))
        .OnComplete (PageFlipOutComplete)
        .Ease(EaseType.EaseInSine));
        
        // -270 degrees about Y is the same edge-on pose as 90. Page two therefore starts unseen
        // and, after a 0.25 second delay, turns to 0 during the second half.
        m_page02.transform.localRotation = Quaternion.Euler(0, -270, 0);
		m_page02.gameObject.SetActive(true);
		
		HOTween.Kill(m_page02.transform);
		HOTween.To(m_page02.transform, transitionTime * 0.5f, new TweenParms()
        .Prop("localRotation", Quaternion.Euler(0, 0, 0))
        .Delay(transitionTime * 0.5f)
        .Ease(EaseType.EaseOutSine)
        .OnComplete (PageFlipInComplete));	
	}
	
	private void SetupResourceIconsForPage01(InvestmentResourceIcon[] resourceIcons, Investment investment)
	{
		foreach (InvestmentResourceIcon icon in resourceIcons)
		{
			icon.m_root.SetActive(false);
		}
		
		// Slot 1 is the centre. One effect goes there, two sit 30 units either side of slot 1's
		// default, and three or more use slots 0 to 2 at their defaults while later effects are
		// ignored.
		switch(investment.m_recommendationEffects.Length)
		{
			case 0:
			break;
			
			case 1:
			resourceIcons[1].m_root.transform.localPosition = resourceIcons[1].m_defaultPosition; 

			SetupResourceIcon(resourceIcons[1], investment.m_recommendationEffects[0]);
			
			break;
			
			case 2:
			resourceIcons[0].m_root.transform.localPosition = resourceIcons[1].m_defaultPosition + new Vector3(-30.0f, 0.0f, 0.0f); 
			resourceIcons[1].m_root.transform.localPosition = resourceIcons[1].m_defaultPosition + new Vector3(30.0f, 0.0f, 0.0f); 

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
	
	private void SetupResourceIconsForPage02(InvestmentResourceIcon[] resourceIcons, Investment investment)
	{
		foreach (InvestmentResourceIcon icon in resourceIcons)
		{
			icon.m_root.SetActive(false);
		}
		
		
		// Effects above zero fill slots 0, 1, and so on in order, and the rest, including zero,
		// fill slots 2, 3, and so on. For example, effects +, -, + land in slots 0, 2 and 1.
		int numPositives = 0;
		int numNegatives = 0;
		
		foreach(WorldResources.TypeValuePair typePair in investment.m_recommendationEffects)
		{
			if (typePair.m_value > 0.0f)
			{
				SetupResourceIcon(resourceIcons[numPositives], typePair);
				numPositives++;
			}
			else
			{
				SetupResourceIcon(resourceIcons[2 + numNegatives], typePair);
				numNegatives++;
			}	
		}
	}
	
	
	private void SetupResourceIcon(InvestmentResourceIcon icon, WorldResources.TypeValuePair resourceTypePair)
	{
		icon.m_root.SetActive(true);
		
		// A value of zero counts as a decrease and gets the down arrow.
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
		// The icon sprite and the background tint both come from the barrel diagram's entry for
		// the resource type.
		InGameRoot.Instance.m_barrelDiagram2D.GetStaveColorAndIconSpriteName(resourceTypePair.m_type, out iconSpriteName, out iconColor);
		
		icon.m_iconSprite.spriteName = iconSpriteName;
		icon.m_backgroundSprite.color = iconColor;
	}
	
	public void OkButtonClicked(GameObject go)
	{
		// tutorial filter
		if((InGameTutorialManager.FocusNode != null) &&
			(go != InGameTutorialManager.FocusNode))
			return;
		
		HideWindow();
	}
	
	public void YesButtonClicked(GameObject go)
	{
		// tutorial filter
		if((InGameTutorialManager.FocusNode != null) &&
			(go != InGameTutorialManager.FocusNode))
			return;
		
		// Yes does not buy anything; it only reveals page two, where the close button completes
		// the purchase.
		FlipToNextPage();
	}
	
	public void NoButtonClicked(GameObject go)
	{
		// tutorial filter
		if((InGameTutorialManager.FocusNode != null) &&
			(go != InGameTutorialManager.FocusNode))
			return;
		
		HideWindow();
	}
	
	public void CloseButtonClicked(GameObject go)
	{
		// tutorial filter
		if((InGameTutorialManager.FocusNode != null) &&
			(go != InGameTutorialManager.FocusNode))
			return;
		
		// prepare restore tutorial to its proper state
		var priorFocus = InGameTutorialManager.FocusNode;
		// The focus node is cleared while the purchase runs and is put back before the window
		// hides.
		InGameTutorialManager.FocusNode	= null;
		
		if(m_investment != null)
		{
			// Only an unpurchased investment is charged: its cost is subtracted from
			// Economic_Profit and it is marked purchased. CanPurchase is not checked again here.
			if(!m_investment.IsPurchased)
			{
				InGameWorld.Instance.m_worldResources.Modify(WorldResources.ResourceType.Economic_Profit, -m_investment.m_cost);
				
				AudioManager.Instance.Play(InGameWorld.Instance.m_purchaseInvestmentAudioClip, null, false, 1.0f, 1.0f);
				
				m_investment.SetPurchased(true, true);
				StorageManager.LocationData locationData = StorageManager.Instance.GetLocationData(Game.Instance.RotundaLocation);
				if (locationData != null)
				{
					// When the stored entry exists, it records the investment type and marks its
					// ripple effects as not yet applied.
					StorageManager.InvestmentRippleEffectData investmentRippleEffectData = locationData.GetInvestmentRippleEffectData(m_investment.GetSerializationId(), true);
					
					if (investmentRippleEffectData != null)
					{
						investmentRippleEffectData.m_investmentType = m_investment.m_investmentType;
						investmentRippleEffectData.m_haveRippleEffectsBeenApplied = false;
					}		
				}
				
			}	
			
			
			// Clearing the reference makes a second close click only hide the window, without
			// charging again.
			m_investment = null;
		}
		
		InGameTutorialManager.FocusNode = priorFocus;
		
		HideWindow();
	}
	
	public UIImageButton CloseButton
	{
		get { return m_closeButton; }
	}
	
	public GameObject Page1
	{
		get { return m_page01; }
	}
	
	public GameObject Page2
	{
		get { return m_page02; }
	}
	
	private void PageFlipOutComplete()
	{
		m_page01.gameObject.SetActive(false);
	}
	
	private void PageFlipInComplete()
	{
		// Sets the world rotation rather than the local one, then marks the panel dirty so its
		// widgets rebuild in the final pose.
		m_page02.transform.rotation = Quaternion.Euler(0, 0, 0);
		
		UIPanel panel = gameObject.GetComponent<UIPanel>();
		
		if (panel != null)
			panel.SetDirty();
	}
	
}
