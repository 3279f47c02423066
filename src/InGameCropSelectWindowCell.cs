using UnityEngine;

/// <summary>
/// One selectable crop card in the seed-choice list; Setup fills the static crop data once,
/// ShowCell prices and fades it for a given world object.
/// </summary>
public class InGameCropSelectWindowCell : Base
{
	public UILabel m_headerLabel; //labels
	public UILabel m_costHeaderLabel;
	public UILabel m_costLabel;
	
	public UISprite m_icon; //icon + crope stat icons
	
	public UISprite m_cropYeildIcon;
	public UISprite m_cropValueIcon;
	public UISprite m_growTimeIcon;
	public UISprite m_waterUseIcon;
	public UISprite m_soilImpactIcon;
	
	public UILabel m_cropYeildLabel; //crop stat labels
	public UILabel m_cropValueLabel;
	public UILabel m_growTimeLabel;
	public UILabel m_waterUseLabel;
	public UILabel m_soilImpactLabel;
	
	public UIImageButton m_selectButton; //the select button
	
	public UILabel m_insufficientFundsLabel;
	public UILabel m_insufficientTimeLabel;
	
	public UISprite m_background;
	
	private Crop.CropInfo m_cropInfo;
	private float m_cost;
	private bool m_isAvailableToPlantAtThisLocation = true;
	
	private bool m_updateControls = true;

	// called at start
	public override void Awake ()
	{
		base.Awake ();
	}
	
	//called on destroy
	public override void OnDestroy ()
	{
		base.OnDestroy ();
	}
	
	//setup all for the cell ready to select via the buttons
	public void Setup(Crop.CropInfo cropInfo)
	{
		m_cropInfo = cropInfo;
		m_headerLabel.color = cropInfo.m_labelColor;
		m_headerLabel.text = Crop.CropName(cropInfo.m_cropType);
		
		m_costLabel.text = string.Empty;
		
		//set up sprites
		m_icon.spriteName = Crop.IconName(cropInfo.m_cropType);
		
		//set up crop icon colors and sprite names
		m_cropYeildIcon.spriteName = "crop_stat_icon_yield_"+ cropInfo.m_cropYieldUnits.ToString("D2");
		m_cropValueIcon.spriteName = "crop_stat_icon_value_"+ cropInfo.m_cropValueUnits.ToString("D2");
		m_growTimeIcon.spriteName = "crop_stat_icon_time_"+ cropInfo.m_growTimeUnits.ToString("D2");
		m_waterUseIcon.spriteName = "crop_stat_icon_water_"+ cropInfo.m_waterUseUnits.ToString("D2");
		m_soilImpactIcon.spriteName = "crop_stat_icon_soil_impact_"+ cropInfo.m_soilImpactUnits.ToString("D2");
		
		//set pixel perfect
		m_cropYeildIcon.MakePixelPerfect();
		m_cropValueIcon.MakePixelPerfect();
		m_growTimeIcon.MakePixelPerfect();
		m_waterUseIcon.MakePixelPerfect();
		m_soilImpactIcon.MakePixelPerfect();
	}
	
	//takes the world object and shows the cell controls
	//calculates the cost based on the modifier and count
	//fades out the cell if not good for the location
	public void ShowCell(WorldObject worldObject)
	{
		//set controls to fade depending if crop is suitable for this location
		int objectCount = worldObject.GetNumberOfObjectInGroup();
		// Seed cost is per object, so a modified cost of 12.5 for a group of 4 objects gives 50.
		m_cost = InGameWorld.Instance.ModifyCropSeedCost(m_cropInfo.m_cost, worldObject) * objectCount;
		// The label truncates the cost to an int, while the affordability check compares against
		// the unrounded float.
		m_costLabel.text = Global.ToMoneyString((int)m_cost);
		
		m_isAvailableToPlantAtThisLocation = worldObject.IsCropAvailableAtThisLocation(m_cropInfo.m_cropType);
		
		// Unsuitable crops stay visible but drop to quarter opacity; the select button is hidden
		// separately in UpdateControls.
		float transparency = m_isAvailableToPlantAtThisLocation ? 1f : 0.25f;
		m_headerLabel.alpha = transparency;
		m_costHeaderLabel.alpha = transparency;
		m_costLabel.alpha = transparency;
		m_icon.alpha = transparency;
		m_background.alpha = transparency;
		
		m_cropYeildIcon.alpha = transparency;
		m_cropValueIcon.alpha = transparency;
		m_growTimeIcon.alpha = transparency;
		m_waterUseIcon.alpha = transparency;
		m_soilImpactIcon.alpha = transparency;
		
		m_cropYeildLabel.alpha = transparency;
		m_cropValueLabel.alpha = transparency;
		m_growTimeLabel.alpha = transparency;
		m_waterUseLabel.alpha = transparency;
		m_soilImpactLabel.alpha = transparency;
		
		m_updateControls = true;
		// Forced so every control is set at least once, even where its active state already
		// matches the computed one.
		UpdateControls(true);
	}
	
	//hides the cell
	public void HideCell()
	{
		// Stops the per-frame affordability polling while the cell is hidden.
		m_updateControls = false;
		
		//hide the controls not the game object
		m_selectButton.GetComponent<Collider> ().enabled = false;
	}
	
	public void Update()
	{
		if (m_updateControls == true) {
			UpdateControls (false);
		}
	}
	
	/// <summary>
	/// Re-checked every frame while shown, because the player's money can change while the list is
	/// open.
	/// </summary>
	private void UpdateControls(bool forceUpdate)
	{
		//check if user has enough money
		bool enoughMoney = ((int)InGameWorld.Instance.m_worldResources.GetValue (WorldResources.ResourceType.Economic_Profit) >= m_cost);
		
		//check if user has enough time
		bool enoughTime = true;
		
		//set boolean to check to display normal and disable collision
		bool showSelectButton = enoughMoney && enoughTime && m_isAvailableToPlantAtThisLocation;
		
		//only if enough money and not already purchased
		bool showInsufficientFunds = !enoughMoney;
		
		//no time so also cannot buy
		bool showInsufficientTime = !enoughTime;
		
		//no time takes over from funds insufficient message
		if (showInsufficientTime) {
			showInsufficientFunds = false;
		}
		
		// Only touches the GameObject when the wanted state differs, unless forced, to avoid
		// redundant SetActive calls each frame.
		if (!(m_selectButton.gameObject.activeSelf==showSelectButton) || forceUpdate){
			m_selectButton.gameObject.SetActive(showSelectButton);
			m_selectButton.GetComponent<Collider> ().enabled = showSelectButton;
		}
		
		if (!(m_insufficientFundsLabel.gameObject.activeSelf==showInsufficientFunds) || forceUpdate)
			m_insufficientFundsLabel.gameObject.SetActive(showInsufficientFunds);
		
		if (!(m_insufficientTimeLabel.gameObject.activeSelf==showInsufficientTime) || forceUpdate)
			m_insufficientTimeLabel.gameObject.SetActive(showInsufficientTime);
	}
	
	public Crop.CropInfo CropInfo
	{
		get {
			return m_cropInfo;
		}
	}
}
