/*
 * Runs one surplus-contribution panel, where the player spends money to raise one resource. Setup
 * stores the record, diagram, WorldResources, tally and money floor, then fills the labels and the
 * effect icon. Update rechecks affordability every frame through UpdateControls, which shows or
 * hides the contribute button and dims the panel. ContributeButtonPressed takes the cost from
 * Economic_Profit, adds the resource value, redraws the diagram and tally, and registers an undo
 * with the barrel diagram window. Setup must run before the first Update, because
 * CanAffordToContribute reads the fields it sets.
 */
using UnityEngine;

public class ResultsBarrelDiagramWindowSurplusContribution : Base 
{
	[System.Serializable]
	public class InvestmentResourceIcon
	{
		public GameObject m_root;
		public UISprite m_backgroundSprite;

		public UISprite m_arrowSprite;

		public UISprite m_iconSprite;
	};

	public UISprite m_resourceIconSprite;
	public UISprite m_resourceBackgroundSprite;
	public UILabel m_resourceName;
	public UILabel m_resourceDescription;
	public UILabel m_costLabel;

	public InvestmentResourceIcon m_icon;

	public UIPanel m_panel;
	public UIImageButton m_contributeButton;

	// provided in Setup
	private ResultsRoot.SurplusContributionInfo m_surplusContributionInfo;
	private ResultsBarrelDiagram2D m_barrelDiagram;
	/// <summary>
	/// Changed in place by ContributeButtonPressed, so the object the caller passed in reflects the
	/// spending.
	/// </summary>
	private WorldResources m_worldResources;
	private NumberTally m_numberTally;

	/// <summary>
	/// Money that must still remain above the contribution cost for the contribution to be allowed.
	/// </summary>
	private int m_minimumMoneyNeededToGrowCrops;

	public override void Awake()
	{
		base.Awake();
	}

	public override void OnDestroy() 
	{
		base.OnDestroy();
	}

	public void Setup(	ResultsRoot.SurplusContributionInfo surplusContributionInfo, 
	                  ResultsBarrelDiagram2D barrelDiagram, 
	                  WorldResources worldResources, 
	                  NumberTally numberTally, int minimumMoneyNeededToGrowCrops)
	{
		m_surplusContributionInfo = surplusContributionInfo;
		m_barrelDiagram = barrelDiagram;
		m_worldResources = worldResources;
		m_numberTally = numberTally;
		m_minimumMoneyNeededToGrowCrops = minimumMoneyNeededToGrowCrops;

		string iconSpriteName;
		Color staveColor;
		barrelDiagram.GetStaveColorAndIconSpriteName(surplusContributionInfo.m_resourceType, out iconSpriteName, out staveColor);

		m_resourceBackgroundSprite.color = staveColor;
		m_resourceIconSprite.spriteName = iconSpriteName;
		m_resourceName.text = surplusContributionInfo.m_nameString;
		m_resourceDescription.text = surplusContributionInfo.m_descriptionString;
		m_costLabel.text = Global.ToMoneyString(surplusContributionInfo.m_cost);

		// Builds a pair from the record so the icon shows the contributed resource. Unlike the
		// ripple-effect window, a value of exactly zero gets the down arrow here.
		SetupIcon(m_icon, new WorldResources.TypeValuePair {m_type = surplusContributionInfo.m_resourceType, m_value = surplusContributionInfo.m_resourceValue});
	}

	private void SetupIcon(InvestmentResourceIcon icon, WorldResources.TypeValuePair resourceTypePair)
	{
		icon.m_root.SetActive(true);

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
		
		string iconSpriteName;
		Color staveColor;
		m_barrelDiagram.GetStaveColorAndIconSpriteName(resourceTypePair.m_type, out iconSpriteName, out staveColor);
		
		// configure
		icon.m_iconSprite.spriteName = iconSpriteName;
		icon.m_backgroundSprite.color = staveColor;

		// Needs m_worldResources and m_surplusContributionInfo, which Setup assigns before calling
		// SetupIcon.
		UpdateControls();
	}

	private void ContributeButtonPressed(GameObject go)
	{
		// The same rule as the button state, checked again at the moment of the press.
		if (!CanAffordToContribute)
		{
			return;
		}

		// Example: money 20000, cost 3000 and floor 12000 pass, because 20000 > 15000. Money
		// becomes 17000, and the tally receives the value truncated to int.
		float currentMoney = m_worldResources.GetValue(WorldResources.ResourceType.Economic_Profit);
		currentMoney -= m_surplusContributionInfo.m_cost;
		m_worldResources.SetValue(WorldResources.ResourceType.Economic_Profit, currentMoney);
		m_worldResources.Modify(m_surplusContributionInfo.m_resourceType, m_surplusContributionInfo.m_resourceValue);

		m_barrelDiagram.SetFromWorldResources(m_worldResources, false, 0.5f);
		m_numberTally.SetValue((int)currentMoney, false);

		UpdateControls();

		// The undo is registered after the resources have changed and carries only the
		// contribution record.
		ResultsRoot.Instance.m_barrelDiagramWindow.AddSurplusContributionUndo(m_surplusContributionInfo);
	}

	public void Update()
	{
		UpdateControls();
	}

	public void UpdateControls()
	{
		bool canAffordToContribute = CanAffordToContribute;

		// Activation and the collider are toggled only when the state changes; the panel alpha is
		// set on every call.
		if (m_contributeButton.gameObject.activeSelf != canAffordToContribute)
		{
			m_contributeButton.gameObject.SetActive(canAffordToContribute);
			m_contributeButton.GetComponent<Collider>().enabled = canAffordToContribute;
		}

		m_panel.alpha = canAffordToContribute ? 1.0f : 0.5f;
	}

	public bool CanAffordToContribute
	{
		get
		{
			float currentMoney = m_worldResources.GetValue(WorldResources.ResourceType.Economic_Profit);
			// The comparison is strict: with cost 3000 and floor 12000, money of 15000 fails and
			// 15001 passes.
			bool hasEnoughMoney = currentMoney > (m_surplusContributionInfo.m_cost + m_minimumMoneyNeededToGrowCrops);

			if (!hasEnoughMoney)
			{
				return false;
			}

			// Even with enough money, the contribution is refused while Economic_Profit is the
			// diagram's first lowest stave. A null stave lets it through.
			ResultsBarrelDiagram2D.BarrelStave firstLowesBarrelStave = m_barrelDiagram.GetFirstLowestBarrelStave();

			if (firstLowesBarrelStave != null && firstLowesBarrelStave.m_staveInfo.m_resourceType == WorldResources.ResourceType.Economic_Profit)
			{
				return false;
			}

			return true;
		}
	}

	public WorldResources.ResourceType ResourceType
	{
		get
		{
			return m_surplusContributionInfo.m_resourceType;
		}
	}
}
