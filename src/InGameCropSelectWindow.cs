/*
 * Runs the crop purchase window: Setup builds one cell per available crop from a template and lays
 * them out, ShowWindow pauses the world and shows either the crop page or the replenishment page,
 * and HideWindow resumes time. Picking a crop takes its seed cost from profit at once, then either
 * plants right away or flips to a second page of three nutrient options priced by UpdateControls.
 * Closing the window with a crop chosen refunds the seed cost; every planting path keeps it spent.
 * When profit is below the cheapest option and no field group is busy, ShowWindow raises profit to
 * that price.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Holoville.HOTween;

public class InGameCropSelectWindow : Window
{
	/// <summary>
	/// ReplenishingPhase skips crop choice, shows the replenishment page, and allows only the
	/// best-practice nutrient option at double cost.
	/// </summary>
	public enum ReplenishmentState { NotNeeded, ReplenishingPhase, Replenished }

	//---Types----------------------------------------------------------

	//---Variables------------------------------------------------------
	public InGameCropSelectWindowCell m_cellTemplate;
	/// <summary>
	/// Cell width and padding are in the background's UI units and decide both the background width
	/// and each cell's x.
	/// </summary>
	public float m_cellPadding = 20;
	public float m_cellWidth = 200;
	public UISprite m_background;

	public GameObject m_page01;
	public GameObject m_page02;
	/// <summary>
	/// Shown in place of the first page when ShowWindow is given ReplenishingPhase.
	/// </summary>
	public GameObject m_pageReplenishInfo;

	/// <summary>
	/// Indexed 0 for no nutrients, 1 for standard and 2 for best practice, matching the loop in
	/// UpdateControls.
	/// </summary>
	public UILabel[] m_preApplyNutrientsCostLabel;
	public UIImageButton[] m_preApplyNutrientsSelectButton;
	
	public UISprite m_fourRBadge;
	public UISprite m_standardPracticeImage;
	public UILabel m_replenishmentCostLabel;
	
	/// <summary>
	/// Element 0 is the template itself; Setup adds clones after it.
	/// </summary>
	private List<InGameCropSelectWindowCell> m_cells = new List<InGameCropSelectWindowCell>();
	private WorldObject m_worldObject;
    /// <summary>
    /// Null until a crop is picked; non-null means its seed cost has been taken from profit and not
    /// yet refunded or planted.
    /// </summary>
    Crop.CropInfo m_cropInfo;
	private ReplenishmentState m_selectingReplenishment = ReplenishmentState.NotNeeded;

	//---Unity Methods--------------------------------------------------
	public override void Awake()
	{
		base.Awake();
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	//---Public Methods-------------------------------------------------
	public void Setup(StageAsset stageAsset)
	{
		// add first cell ad template
		m_cells.Add(m_cellTemplate);
		
		// sort crops
		int totalSortOrder = 0;
		// When all sort orders sum to zero the stage order is kept; otherwise crops are sorted by
		// sort order.
		for (int i = 0; i < stageAsset.m_availableCrops.Length; ++i)
		{
			totalSortOrder += stageAsset.m_availableCrops[i].m_purchaseMenuSortOrder;
		}
		
		List<Crop.CropInfo> sortedCropInfos = new List<Crop.CropInfo>();
		if (totalSortOrder == 0)
		{
			for (int i = 0; i < stageAsset.m_availableCrops.Length; ++i)
			{
				sortedCropInfos.Add(stageAsset.m_availableCrops[i]);
			}
		}
		else
		{
			List<Crop.CropInfo> temp = new List<Crop.CropInfo>();
			for (int i = 0; i < stageAsset.m_availableCrops.Length; ++i)
			{
				temp.Add(stageAsset.m_availableCrops[i]);
			}
			// Repeatedly takes the lowest remaining sort order; with strict less-than, ties keep
			// the stage order, e.g. orders 3, 1, 1 give second, third, first.
			while (temp.Count > 0)
			{
				// find lowest sort order
				int lowestSortOrder = int.MaxValue;
				int lowestIndex = 0;
				for (int i = 0; i < temp.Count; ++i)
				{
					if (temp[i].m_purchaseMenuSortOrder < lowestSortOrder)
					{
						lowestSortOrder = temp[i].m_purchaseMenuSortOrder;
						lowestIndex = i;
					}
				}
				
				sortedCropInfos.Add(temp[lowestIndex]);
				temp.RemoveAt(lowestIndex);
			}
		}
		
		// create new cells (at first index 1 since cell0 is the template)
		for (int i = 1; i < stageAsset.m_availableCrops.Length; ++i)
		{
			// Clones one cell fewer than there are crops, so with the template the cell count
			// matches the crop count.
			GameObject go = UnityEngine.Object.Instantiate(m_cellTemplate.gameObject) as GameObject;
			if (go != null)
			{
				go.transform.parent = m_cellTemplate.transform.parent;
				go.transform.localScale = Vector3.one;
				// Clones drop their own UIPanel so they draw under the window's panel.
				UnityEngine.Object.Destroy(go.GetComponent<UIPanel>());
				
				InGameCropSelectWindowCell script = go.GetComponent<InGameCropSelectWindowCell>();
				// Clones are named Cell02, Cell03 and so on, following the template's place as the
				// first cell.
				script.gameObject.name = "Cell" + (i+1).ToString("D2");
				
				m_cells.Add(script);
			}
		}
		
		// setup cells
		int cellIndex = 0;
		// Cells take crops in sorted order, so cell 0 shows the first sorted crop.
		foreach (Crop.CropInfo cropInfo in sortedCropInfos)
		{
			m_cells[cellIndex].Setup(cropInfo);
			cellIndex++;
		}
		
		// reposition the cells + window size
		float totalWidth = (m_cellWidth * m_cells.Count) + (m_cellPadding * (m_cells.Count + 1));
		m_background.width = (int)totalWidth;
		// The first cell's centre is half the width in, plus padding and half a cell: -340 + 20 +
		// 100 = -220, then 0 and 220 for the others.
		Vector3 pos = new Vector3(-totalWidth / 2 + m_cellPadding + m_cellWidth / 2, m_cellTemplate.transform.localPosition.y, -1);
		foreach (InGameCropSelectWindowCell cell in m_cells)
		{
			cell.transform.localPosition = pos;
			pos.x += m_cellWidth + m_cellPadding;
		}
	}
	
	//-----------------------------------------------------------------
	public void ShowWindow(bool modal, WorldObject worldObject, ReplenishmentState replenishment = ReplenishmentState.NotNeeded)
	{
		// Call Setup before this; the cells it fills are what the cost checks below read.
		base.ShowWindow(modal);

		m_selectingReplenishment = replenishment;

		// Every price in this window is per object and multiplied by the group size.
		int numberOfObjects = worldObject.GetNumberOfObjectInGroup();

		// Handle the case where you can't even afford the first select button - use 'free ride' economy
		int lowestCropSeedPrice = int.MaxValue;
		// Profit is cut to an int for all comparisons here.
		int currentProfit = (int) InGameWorld.Instance.m_worldResources.GetValue(WorldResources.ResourceType.Economic_Profit);
		foreach(InGameCropSelectWindowCell cell in m_cells)
		{
			// Finds the cheapest crop for the whole group after the world's cost modifier.
			int seedCost = (int) (InGameWorld.Instance.ModifyCropSeedCost(cell.CropInfo.m_cost, worldObject) * numberOfObjects);
			if (seedCost < lowestCropSeedPrice)
				lowestCropSeedPrice = seedCost;
		}

		if( m_selectingReplenishment == ReplenishmentState.ReplenishingPhase )
		{
			// In replenishment the threshold becomes the replenishment charge rather than the
			// cheapest seed.
			lowestCropSeedPrice = ReplenishmentCost(worldObject);
			// The replenishment label shows the same price the best option will charge.
			m_replenishmentCostLabel.text = "$" + lowestCropSeedPrice.ToString("#,###");
		}

		// Free ride economy
		if( currentProfit < lowestCropSeedPrice )
		{
			int count = 0;
			// Counts every field group in the scene that is not idle.
			WorldObjectGroup[] groups = (WorldObjectGroup[]) GameObject.FindObjectsOfType(typeof(WorldObjectGroup));
			foreach(WorldObjectGroup group in groups)
			{
				// Profit is only raised when no group is active, so this top-up does not apply
				// while a field is already working.
				if(group.CurrentState != WorldObjectGroup.State.Idle)
					count++;
			}

			// Force profit to be the lowest cost, but only while no plot is active yet
			if(count <= 0)
				InGameWorld.Instance.m_worldResources.SetValue(WorldResources.ResourceType.Economic_Profit, lowestCropSeedPrice);
		}

		
		// The practice image is chosen by the current location name in lower case.
		m_standardPracticeImage.spriteName = "4r_standard_practice_" + Game.Instance.RotundaLocation.ToString().ToLower();
		// make world go paused
		InGameWorld.TimeScale = 0;
		
		// reset and show cells
		m_worldObject = worldObject;
		// Clearing the crop here means a cost already paid on an earlier opening is not refunded
		// by Close in this one.
		m_cropInfo = null;
		foreach (InGameCropSelectWindowCell cell in m_cells)
		{
			cell.ShowCell(m_worldObject);
		}

		m_page01.transform.localRotation = Quaternion.identity;
		// The crop page and the replenishment page are shown as alternatives; the nutrient page
		// starts hidden.
		m_page01.gameObject.SetActive(m_selectingReplenishment != ReplenishmentState.ReplenishingPhase);// Skip this screen while replenishing
		m_page02.gameObject.SetActive(false);

		m_pageReplenishInfo.transform.localRotation = Quaternion.identity;
		m_pageReplenishInfo.gameObject.SetActive(m_selectingReplenishment == ReplenishmentState.ReplenishingPhase);
	}

	//-----------------------------------------------------------------
	public override void HideWindow()
	{
		base.HideWindow();

		// Any active tutorial is ended as the Tutorial04_SelectNutrients type when the window
		// closes.
		if (InGameRoot.Instance.m_tutorialManager.IsTutorialActive)
		{
			InGameRoot.Instance.m_tutorialManager.EndTutorial(InGameTutorialManager.TutorialType.Tutorial04_SelectNutrients);
		}

		foreach (InGameCropSelectWindowCell cell in m_cells)
		{
			cell.HideCell();
		}

		// make world go unpaused
		InGameWorld.TimeScale = 1;
	}
	
	//---Private Methods------------------------------------------------
	private float SeedCost(Crop.CropInfo cropInfo)
	{
		// Modified per-object seed cost times the group size; used for both the charge in
		// CropSelected and the refund on close.
		return InGameWorld.Instance.ModifyCropSeedCost(cropInfo.m_cost, m_worldObject)*m_worldObject.GetNumberOfObjectInGroup();
	}

	/// <summary>
	/// Twice the best-practice cost per object. It uses the field's own crop, or the last cell's
	/// crop if the field has none.
	/// </summary>
	private int ReplenishmentCost(WorldObject worldObject)
	{
		// Example: a modified best-practice cost of 50 and 4 objects give 50 * 4 * 2 = 400.
		int numberOfObjects = worldObject.GetNumberOfObjectInGroup();
		Crop.CropInfo c = worldObject.GetCropInfo();
		if(c == null) // When Replenishing mode is activated in the InGameTrialGardenProblem its set to none seed as 
			c = m_cells[m_cells.Count-1].CropInfo;
		// Uses the seed cost modifier, not the nutrient modifier UpdateControls applies to the
		// displayed best option.
		return (int) (InGameWorld.Instance.ModifyCropSeedCost(c.m_costOfBestPractice, worldObject) * numberOfObjects * 2f);
	}

	/// <summary>
	/// Turns page one away over 0.25 s, then turns page two in over the next 0.25 s, like one card
	/// flip.
	/// </summary>
	private void FlipToNextPage()
	{
		float duration = 0.5f;
		
		HOTween.Kill(m_page01.transform);
		// Page one rotates to 90 degrees, edge on, and is deactivated when done.
		HOTween.To(m_page01.transform, duration * 0.5f, new TweenParms().Prop("localRotation", Quaternion.Euler(0, 90, 0)).OnComplete(PageFlipOutComplete).Ease(EaseType.EaseInSine));
		
		// Page two starts at -270 degrees, which faces the same way as 90, so it appears edge on
		// where page one vanished.
		m_page02.transform.localRotation = Quaternion.Euler(0, -270, 0);
		m_page02.gameObject.SetActive(true);
		HOTween.Kill(m_page02.transform);
		// The 0.25 s delay holds page two until page one has finished turning away.
		HOTween.To(m_page02.transform, duration * 0.5f, new TweenParms().Prop("localRotation", Quaternion.Euler(0, 0, 0)).Delay(duration * 0.5f).Ease(EaseType.EaseOutSine).OnComplete(PageFlipInComplete));
		
		// hide page 1 cells
		foreach (InGameCropSelectWindowCell cell in m_cells)
		{
			// Crop cells are hidden as the nutrient page takes over.
			cell.HideCell();
		}

		// Page two is already active here, so UpdateControls fills the nutrient prices now.
		UpdateControls();
	}
	
	//---HOTween Callbacks----------------------------------------------
	public void CropSelected(GameObject go)
	{
		// don't allow to choose wrong selection in tutorial mode
		if (InGameTutorialManager.FocusNode != null)
		{
			// While a tutorial is focusing a node, clicks on any other object are ignored.
			if (go != InGameTutorialManager.FocusNode)
			{
				return;
			}
		}
		
		Crop.CropInfo cropInfo = null;
		foreach (InGameCropSelectWindowCell cell in m_cells)
		{
			// The clicked object is matched against each cell's select button; unknown objects do
			// nothing.
			if (cell.m_selectButton.gameObject == go)
			{
				cropInfo = cell.CropInfo;
				break;
			}
		}
		
		if (cropInfo == null)
		{
			return;
		}

		AnalyticsManager.LogEventWithParameter("select_crop", "crop", cropInfo.m_name.ToLower());
		
		m_cropInfo = cropInfo;
		// The seed cost is taken now; the close button refunds it, the planting paths keep it.
		InGameWorld.Instance.m_worldResources.Modify(WorldResources.ResourceType.Economic_Profit, - SeedCost(cropInfo));
		
		if (InGameRoot.Instance.m_stageAsset.m_nutrientsEnabled)
		{
			// Whether the 4R badge is earned is read from the Kenya location data, whatever the
			// current location is.
			StorageManager.LocationData locationData = StorageManager.Instance.GetLocationData(Global.RotundaLocation.Kenya);
			if (locationData.GetCompletedFourRForCropType("anycrop") == false)
			{
				m_fourRBadge.spriteName = "4r_badge_empty";
			}
			else
			{
				m_fourRBadge.spriteName = "4r_badge_earned";
			}
			
			// Flipping is only done when nutrients are enabled; otherwise the crop is planted with
			// no nutrients and the window closes.
			FlipToNextPage();
			
			
			StorageManager.TutorialData data = StorageManager.Instance.GetTutorialData();
			// The nutrients tutorial starts only the first time, and not over another running
			// tutorial.
			if (data.GetSeenTutorial(InGameTutorialManager.TutorialType.Tutorial04_SelectNutrients.ToString()) == false)
			{
				if (InGameRoot.Instance.m_tutorialManager.IsTutorialActive == false)
				{
					InGameRoot.Instance.m_tutorialManager.StartTutorial(InGameTutorialManager.TutorialType.Tutorial04_SelectNutrients);
				}
			}
		}
		else
		{
			HideWindow();
			// The window is hidden before planting, so planting runs with the world time scale
			// back at 1.
			WorldObjectGroup.PlantCropField(m_cropInfo, Crop.SoilNutrientsPractice.None, m_worldObject);
		}

	}

	
	//-----------------------------------------------------------------
	private void PageFlipOutComplete()
	{
		// Deactivating page one at the end of its turn leaves only page two to draw.
		m_page01.gameObject.SetActive(false);
	}
	
	private void PageFlipInComplete()
	{
		// Sets world rotation to identity after the tween, which drives local rotation.
		m_page02.transform.rotation = Quaternion.Euler(0, 0, 0);
		var panel = this.gameObject.GetComponent<UIPanel>();
		if (panel != null)
		{
			// Marks the panel for a rebuild so the newly shown page draws correctly.
			panel.SetDirty();
		}
	}

	//-----------------------------------------------------------------
	private void SoilNutrientsNoneClicked(GameObject go)
	{
		// don't allow to choose wrong selection in tutorial mode
		if (InGameTutorialManager.FocusNode != null)
		{
			// Same tutorial gating as the other buttons.
			if (go != InGameTutorialManager.FocusNode)
			{
				return;
			}
		}
		
		AnalyticsManager.LogEventWithParameter("select_nutrients", "type", "none");
		
		HideWindow();
		// Plants with no nutrients and adds no cost beyond the seed cost already taken.
		WorldObjectGroup.PlantCropField(m_cropInfo, Crop.SoilNutrientsPractice.None, m_worldObject);

	}
	
	//-----------------------------------------------------------------
	private void SoilNutrientsStandardClicked(GameObject go)
	{
		// don't allow to choose wrong selection in tutorial mode
		if (InGameTutorialManager.FocusNode != null)
		{
			if (go != InGameTutorialManager.FocusNode)
			{
				return;
			}
		}
		
		AnalyticsManager.LogEventWithParameter("select_nutrients", "type", "standard");
		
		HideWindow();

		// Standard practice opens the nutrients mini game with generic nutrients for this crop and
		// object.
		InGameRoot.Instance.m_cropMiniGameNutrients.Show(m_worldObject, Crop.SoilNutrientsPractice.Standard, m_cropInfo, NutrientsGrid.Nutrients.Generic, true);
	}
	
	//-----------------------------------------------------------------
	private void SoilNutrientsBestClicked(GameObject go)
	{
		// don't allow to choose wrong selection in tutorial mode
		if (InGameTutorialManager.FocusNode != null)
		{
			if (go != InGameTutorialManager.FocusNode)
			{
				return;
			}
		}

		// Only replenishment charges here; a normal best-practice choice is charged elsewhere.
		if( m_selectingReplenishment == ReplenishmentState.ReplenishingPhase )
		{
			AnalyticsManager.LogEventWithParameter("select_nutrients", "type", "replenishment");

			// Deduct cost for replenishment
			InGameWorld.Instance.m_worldResources.Modify(WorldResources.ResourceType.Economic_Profit, - ReplenishmentCost(m_worldObject));
	
		}// if replenishment end.
		else
		{
			AnalyticsManager.LogEventWithParameter("select_nutrients", "type", "4r");
		}

		// Hidden before the follow-up window or mini game opens, which also unpauses the world.
		HideWindow();
		
		StorageManager.LocationData data = StorageManager.Instance.GetLocationData(Global.RotundaLocation.Kenya);
		// The first best-practice choice marks 4R as done and shows the 4R window instead of the
		// mini game.
		if (data.GetCompletedFourRForCropType("anycrop") == false)
		{
			data.SetCompletedFourRForCropType("anycrop", true);
			InGameRoot.Instance.m_cropFourRsWindow.ShowWindow(m_worldObject, m_cropInfo);
		}
		else
		{
			// In replenishment the crop page is skipped, so m_cropInfo is null and PK is used as
			// the first application.
			InGameRoot.Instance.m_cropMiniGameNutrients.Show(m_worldObject, Crop.SoilNutrientsPractice.Best, m_cropInfo, ( m_cropInfo != null ? m_cropInfo.m_firstNutrientsApplication : NutrientsGrid.Nutrients.PK ), true);
		}
	}

	//-----------------------------------------------------------------
	private void UpdateControls()
	{
		// Runs only once the nutrient page is active and a crop has been chosen.
		if ((m_page02.activeSelf == true)&&(m_cropInfo != null))
		{
			// Set up the labels and costs for each nutrients buttons
			for (int i = 0; i < 3; ++i)
			{
				float selectionCost = 0;
				// Option 0 costs nothing; 1 and 2 use the crop's standard and best practice costs.
				if (i == 1)
				{
					selectionCost = m_cropInfo.m_costOfStandardPractice;
				}
				else if (i == 2)
				{
					selectionCost = m_cropInfo.m_costOfBestPractice;
				}
				float modifiedNutrientCost = InGameWorld.Instance.ModifyNutrientsCost(selectionCost);
				modifiedNutrientCost = modifiedNutrientCost * m_worldObject.GetNumberOfObjectInGroup();

				// Doubles only the best option in replenishment; with a modified cost of 30 and 5
				// objects it shows 300.
				if(m_selectingReplenishment == ReplenishmentState.ReplenishingPhase && i == 2)
					modifiedNutrientCost = modifiedNutrientCost * 2f;

				bool enoughMoney = (int)InGameWorld.Instance.m_worldResources.GetValue(WorldResources.ResourceType.Economic_Profit) >= modifiedNutrientCost;

				// In replenishment, only best practice is offered, whatever profit is.
				if(m_selectingReplenishment == ReplenishmentState.ReplenishingPhase)
					enoughMoney = i == 2;
				
				// Update Nutrient labels depending on affordability, Red for negative balance otherwise Green
				if (m_preApplyNutrientsSelectButton[i].gameObject.activeSelf != enoughMoney)
				{
					// The button and its collider are switched together so hidden buttons cannot
					// be clicked.
					m_preApplyNutrientsSelectButton[i].gameObject.SetActive(enoughMoney);
					m_preApplyNutrientsSelectButton[i].GetComponent<Collider>().enabled = enoughMoney;
				}
				string nutrientLabel = Global.ToMoneyString((int)modifiedNutrientCost);
				if (m_preApplyNutrientsCostLabel[i].text != nutrientLabel)
				{
					m_preApplyNutrientsCostLabel[i].text = nutrientLabel;
				}
				// Green when affordable, red when not.
				Color col = (enoughMoney) ? new Color32( 33, 159, 61, 255) : new Color32(159,  61, 33, 255);
				if (m_preApplyNutrientsCostLabel[i].color != col)
				{
					m_preApplyNutrientsCostLabel[i].color = col;
				}
				
			}
		}
	}

	/// <summary>
	/// Close button handler, gated by the tutorial focus like the other buttons.
	/// </summary>
	private void CloseButtonPressed(GameObject go)
	{
		// don't allow to choose wrong selection in tutorial mode
		if (InGameTutorialManager.FocusNode != null)
		{
			if (go != InGameTutorialManager.FocusNode)
			{
				return;
			}
		}

		if (m_cropInfo != null)
		{
			// Refunds the seed cost taken in CropSelected when the window closes with a crop
			// chosen but not planted.
			InGameWorld.Instance.m_worldResources.Modify(WorldResources.ResourceType.Economic_Profit, SeedCost(m_cropInfo));
			m_cropInfo = null;
		}

		HideWindow();
	}

	//---Properties-----------------------------------------------------
	public WorldObject CurrentWorldObject { get { return m_worldObject; } }
	
	//-----------------------------------------------------------------
	public UIImageButton GetSelectButton(int cell)
	{
		// Returns null for an index outside the cells, so callers must check before use.
		if ((cell >= 0) && (cell < m_cells.Count))
		{
			return m_cells[cell].m_selectButton;
		}
		
		return null;
	}
}
