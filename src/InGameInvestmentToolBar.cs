/*
 * Keeps a pool of MAX_TOOLBAR_BUTTONS buttons that slide up to recommend investments and slide
 * down when no longer relevant. Each Update first hides a button whose IsOkToShow turned false.
 * Once investments are enabled and the start delay has passed, it checks every 3 seconds of world
 * time for visible, purchasable, unpurchased investments not already shown, and shows the
 * highest-scoring one. Buttons move between the inactive and active lists, and m_activeInvestments
 * tracks the investments the active buttons hold.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class InGameInvestmentToolBar : Base 
{
	public InGameInvestmentToolBarButton	m_buttonTemplate;
	public UIImageButton					m_firstToolBarButton;
	
	public float							m_buttonWidth = 200.0f;
	public float							m_buttonHeight = 70.0f;
	
	public const float						START_DELAY_IN_SECONDS = 30.0f;
	
	public const int 						MAX_TOOLBAR_BUTTONS = 2;
	
	/// <summary>
	/// The template itself is the first pooled button, and Awake clones the rest.
	/// </summary>
	private List<InGameInvestmentToolBarButton>	m_inactiveButtons = new List<InGameInvestmentToolBarButton>();
	private List<InGameInvestmentToolBarButton>	m_activeButtons = new List<InGameInvestmentToolBarButton>();

	private List<Investment>				m_activeInvestments = new List<Investment>();
	
	/// <summary>
	/// Counts down only after the start delay, so the first button can appear after 30 + 3 = 33
	/// seconds of world time.
	/// </summary>
	private float							m_refreshTimer = 3.0f;
	
	private float							m_startDelayTimer = START_DELAY_IN_SECONDS;
	
	private bool							m_investmentsEnabled;


	public override void Awake()
	{	
		base.Awake();
		
		// add the first toolbar button since buttons can't be created in the editor
		m_inactiveButtons.Add(m_buttonTemplate);
		
		//  instantiate up to the max toolbar buttons if required
		for(int i = 1; i < MAX_TOOLBAR_BUTTONS; i++)
		{
			// Clones get the template's parent and unit scale so they lay out the same way.
			GameObject toolBarItem = GameObject.Instantiate(m_buttonTemplate.gameObject) as GameObject;
			if (toolBarItem != null)
			{
				toolBarItem.transform.parent = m_buttonTemplate.transform.parent;
				toolBarItem.transform.localScale = Vector3.one;
				InGameInvestmentToolBarButton button = toolBarItem.GetComponent<InGameInvestmentToolBarButton>();
				m_inactiveButtons.Add(button);
			}
		}
			
		// spread the buttons out in the inactive position
		int buttonIndex = 0;
		foreach (InGameInvestmentToolBarButton button in m_inactiveButtons)
		{
			// Slot i sits below the bar at x = m_buttonWidth * i, so with the defaults the second
			// button is at (200, -70). That x is kept for later shows.
			button.transform.localPosition = new Vector3(m_buttonWidth * buttonIndex, -m_buttonHeight, 0.0f);
			button.gameObject.SetActive(false);
			buttonIndex++;
		}
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	public void Update()
	{	
		foreach (InGameInvestmentToolBarButton activeButton in m_activeButtons)
		{
			// HideButton removes the button from m_activeButtons, and changing the list inside
			// foreach would throw, so at most one button is hidden per frame.
			if (activeButton.IsOkToShow == false)
			{
				HideButton(activeButton);
				m_refreshTimer = 3.0f;
				break;
			}
		}
		
	
		// only update if player has unlocked it
		if(m_investmentsEnabled)
		{	
			// Scaled by InGameWorld.TimeScale, so both timers stop while the confirm window has
			// the world paused.
			float deltaTime = Time.deltaTime * InGameWorld.TimeScale;
			
			// delay the first investment button appearance at the start of a new game
			m_startDelayTimer -= deltaTime;
			if(m_startDelayTimer <= 0.0f)
			{
				m_startDelayTimer = 0.0f;
				
				// start the regular button refresh timer after the timeout elapses
				m_refreshTimer -= deltaTime;
			}
		
			if(m_refreshTimer <= 0.0f)
			{
				m_refreshTimer = 3.0f;
						
				List<Investment> investmentsOkToShow = new List<Investment>();
				
				Investment[] investments = (Investment[])FindObjectsOfType(typeof(Investment));
				
				// With every button in use the candidate list stays empty, and nothing new is
				// shown.
				if (m_activeButtons.Count < MAX_TOOLBAR_BUTTONS)
				{
					foreach (Investment investment in investments)
					{
						if (investment.IsPurchased == false && investment.CanPurchase == true 
							&& m_activeInvestments.Contains(investment) == false
							&& investment.IsVisible == true)
						{
							investmentsOkToShow.Add(investment);
						}
					}
				}
				
				ShowBestInvestment(investmentsOkToShow);
			}
		}
	}
	
	// picks the best investment to show in the tool bar, based on world resource state and potential resource change
	private void ShowBestInvestment(List<Investment> investments)
	{	
		Investment bestInvestment = null;
		// Ties keep the first investment found, and a score of -99999 or lower is never picked.
		float highestScore = -99999.0f;
		
		foreach (Investment investment in investments)
		{
			float score = investment.CalculateRecommendationScore();
			if (score > highestScore)
			{
				highestScore = score;
				bestInvestment = investment;
			}
		}
		
		if (bestInvestment != null)
		{
			ShowButton(bestInvestment);	
		}	
	}
	
	private void ShowButton(Investment investment)
	{
		if (m_activeInvestments.Contains(investment))
			return;
			
		// Takes the front of the inactive list. Hidden buttons are appended at the back, so reuse
		// is first in, first out.
		if (m_inactiveButtons.Count < 1)
			return;
				
		InGameInvestmentToolBarButton newButton = m_inactiveButtons[0];
		m_inactiveButtons.Remove(newButton);
		m_activeButtons.Add(newButton);
			
		m_activeInvestments.Add(investment);
		
		Vector3 hiddenPosition = newButton.transform.localPosition;
		Vector3 visiblePosition = hiddenPosition;
			
		hiddenPosition.y = -m_buttonHeight;
		visiblePosition.y = 0.0f;
			
		newButton.gameObject.SetActive(true);

		newButton.transform.localPosition = hiddenPosition;
		// Slides up from y = -m_buttonHeight to 0 over 0.5 seconds, keeping the button's x.
		HOTween.To(newButton.transform, 0.5f, new TweenParms()
        .Prop("localPosition", visiblePosition)); 
        
        newButton.Setup(investment);
	}
	
	private void HideButton(InGameInvestmentToolBarButton button)
	{
		if (!m_activeButtons.Contains(button))
			return;
		
		// remove from active lists
		m_activeButtons.Remove(button);
		// The lists change at once, before the 0.5 second slide down. HideButtonFinished on the
		// button runs when the slide ends.
		m_inactiveButtons.Add(button);
		m_activeInvestments.Remove(button.Investment);	
		
		// animate
		Vector3 hiddenPosition = button.transform.localPosition;
		hiddenPosition.y = -m_buttonHeight;
		HOTween.To(button.transform, 0.5f, new TweenParms()
        .Prop("localPosition", hiddenPosition)
        .OnComplete (button.HideButtonFinished)); 
	}
	
	public float RefreshTimer
	{
		get { return m_refreshTimer; }
		set { m_refreshTimer = value; }
	}
	
	public bool InvestmentsEnabled
	{
		get { return m_investmentsEnabled; }
		set { m_investmentsEnabled = value; }
	}
	
	public UIImageButton FirstToolBarButton
	{
		get { return m_firstToolBarButton; }
	}
	
}
