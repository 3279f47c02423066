/*
 * Tests that drive a farm scene built by FarmScene through EngineLoop and check the game state it
 * changes: world resources, interface labels, plot states, saves and screens. Value and CropInfo
 * read the live InGameWorld and InGameRoot singletons, so they work only after a scene has been
 * built. Plant and GrowAndHarvest wrap the waits a plot needs between seeding, growing and
 * harvest. Several assertions take 10000 as the starting profit of the Kenya stage. FarmScene.Set
 * and Get reach fields by name to set up windows and events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class FarmTests : EngineTest
{

	public FarmTests() : base(true) { }

	static float Value(WorldResources.ResourceType type) { return InGameWorld.Instance.m_worldResources.GetValue(type); }

	/// <summary>
	/// First throws if the stage offers no crop with that name.
	/// </summary>
	static Crop.CropInfo CropInfo(string name) { return InGameRoot.Instance.m_stageAsset.m_availableCrops.First(c => c.m_name == name); }

	// Plants the plot as the nutrients game's end does, and runs until every tile is seeded.
	static void Plant(WorldObjectGroup group, string crop, Crop.SoilNutrientsPractice practice = Crop.SoilNutrientsPractice.None)
	{
		WorldObjectGroup.PlantCropField(CropInfo(crop), practice, group);
		// Seeding runs over several frames; isSeeding turns false once every tile has been seeded.
		RunUntil(() => !group.isSeeding);
	}

	static void GrowAndHarvest(WorldObjectGroup group)
	{
		RunUntil(() => group.IsReadyToHarvestCrop(), 60);
		group.HarvestCrop();
		// After a harvest the plot may become ready to plant or go Idle, so either state ends the
		// wait.
		RunUntil(() => group.IsReadyToPlantCrop() || group.CurrentState == WorldObjectGroup.State.Idle);
	}

	[Fact]
	public void StageStartShowsTheBarAndTheIntroStartsTheStage()
	{
		StorageManager.Instance.GetUserData().m_firstName = "Ada";
		FarmScene farm = FarmScene.Build(Global.RotundaLocation.Kenya, 0);
		farm.Wake();
		InGameRoot root = farm.Root;
		InGameTopInterfaceBar bar = root.m_topInterfaceBar;
		Assert.Equal("Ada", bar.m_playerNameLabel.text);
		Assert.Equal("flag_kenya", bar.m_flagSprite.spriteName);
		// The year label follows the system clock, so the expected value comes from DateTime.Now.
		Assert.Equal(DateTime.Now.Year.ToString(), bar.m_yearLabel.text);
		EngineLoop.Run(2);
		Assert.Equal("$10,000", bar.m_moneyLabel.GetComponent<UILabel>().text);

		// The intro pages hold the world and the clock until the last Continue.
		InGameStageIntroductionWindow intro = root.m_stageIntroductionWindow;
		Assert.True(intro.gameObject.activeSelf);
		Assert.Equal("Welcome to Kenya", intro.m_pageTemplate.transform.Find("HeaderLabel").GetComponent<UILabel>().text);
		// The clock stays at its full 60 seconds while the intro is open, and drops below 60 only
		// after the last Continue.
		Assert.Equal(60f, bar.m_clock.TimeRemainingInSeconds);
		intro.ContinueClicked();
		EngineLoop.Run(1);
		Assert.Contains(intro.gameObject.transform.parent.GetComponentsInChildren<UILabel>(), l => l.text == "Your Barrel");
		intro.ContinueClicked();
		EngineLoop.Run(1);
		Assert.False(intro.gameObject.activeSelf);
		Assert.Equal(1f, InGameWorld.TimeScale);
		Assert.True(root.m_investmentToolBar.InvestmentsEnabled);
		Assert.True(bar.m_clock.TimeRemainingInSeconds < 60f);
	}

	[Fact]
	public void ChoosingACropChargesItAndThePracticeAndSeedsTheTiles()
	{
		FarmScene farm = FarmScene.Build(Global.RotundaLocation.Kenya, 1);
		farm.Start();
		farm.Group.SelectCropToPlant();
		InGameCropSelectWindow window = farm.Root.m_cropSelectWindow;
		Assert.True(window.gameObject.activeSelf);
		InGameCropSelectWindowCell maize = window.transform.parent.GetComponentsInChildren<InGameCropSelectWindowCell>().First(c => c.CropInfo.m_name == "Maize");
		window.CropSelected(maize.m_selectButton.gameObject);
		// 9400 is 10000 less 4 x 150, the charge expected for Maize on this plot's four tiles.
		Assert.Equal(10000f - 4 * 150, Value(WorldResources.ResourceType.Economic_Profit));

		// Standard practice opens the nutrients game, which plants the field when painted.
		window.HideWindow();
		// Does the planting the nutrients game would do; Standard practice costs 4 x 50 more,
		// which makes 9200 in all.
		WorldObjectGroup.PlantCropField(maize.CropInfo, Crop.SoilNutrientsPractice.Standard, farm.Group);
		Assert.Equal(10000f - 4 * 150 - 4 * 50, Value(WorldResources.ResourceType.Economic_Profit));
		RunUntil(() => !farm.Group.isSeeding);
		// GetComponentsInChildren also returns the group's own component, so it is filtered out
		// before every tile is checked.
		Assert.All(farm.Group.GetComponentsInChildren<WorldObject>().Where(o => o != farm.Group), o => Assert.True(o.Crop.IsGrowing));
		Assert.Equal("Maize", farm.Group.GetHeaderString());
	}

	[Fact]
	public void ACropGrowsDrinksAndPaysFoodJobsAndProfitWhenHarvested()
	{
		FarmScene farm = FarmScene.Build(Global.RotundaLocation.Kenya, 1);
		farm.Start();
		float profit = Value(WorldResources.ResourceType.Economic_Profit), jobs = Value(WorldResources.ResourceType.Economic_Jobs);
		Plant(farm.Group, "Beans");
		EngineLoop.Run(5);
		// After Run(5) the beans have drawn the plot's water below 50.
		Assert.True(farm.Group.GetResource(WorldObjectResources.ResourceType.Water) < 50f);
		Assert.False(farm.Group.IsReadyToHarvestCrop());
		UISprite food = farm.Root.m_barrelDiagram2D.m_5StaveBarrel.m_staveSprite[2];
		// The stave's height is kept here so the test can show that it rises after the harvest.
		int height = food.height;
		RunUntil(() => farm.Group.IsReadyToHarvestCrop(), 30);
		// Jobs are read again once the crop is ripe, so only the harvest's share, between 3 and 4,
		// is measured.
		jobs = Value(WorldResources.ResourceType.Economic_Jobs);
		GrowAndHarvest(farm.Group);
		Assert.True(Value(WorldResources.ResourceType.Social_FoodProduction) > 0f);
		Assert.True(Value(WorldResources.ResourceType.Economic_Profit) > profit);
		Assert.InRange(Value(WorldResources.ResourceType.Economic_Jobs) - jobs, 3f, 4f);
		EngineLoop.Run(2);
		Assert.True(food.height > height);
		Assert.True(farm.Group.IsReadyToPlantCrop());
		// A harvested tile goes back to the Dirt stage.
		Assert.All(farm.Group.GetComponentsInChildren<WorldObject>().Where(o => o != farm.Group), o => Assert.Equal("Dirt", o.CurrentStage.m_name));
	}

	[Fact]
	public void HarvestedCropsWaitForTheMarketAndSellAtTheBuyersPrice()
	{
		FarmScene farm = FarmScene.Build(Global.RotundaLocation.Kenya, 3);
		farm.Start();
		InGameRoot root = farm.Root;
		Market.MarketContactInfo buyer = root.m_stageAsset.m_marketInfo.m_cycles[0].m_contacts.First(c => c.m_cropType == Crop.CropType.Beans);
		// Sets up the market window with the first cycle; CropReturn below gives the beans price
		// from it.
		root.m_marketAccessWindow.Setup(root.m_stageAsset.m_marketInfo.m_cycles[0], true);
		Plant(farm.Group, "Beans", Crop.SoilNutrientsPractice.Standard);
		float profit = Value(WorldResources.ResourceType.Economic_Profit);
		GrowAndHarvest(farm.Group);
		Assert.True(root.HasHarvestedCropType(Crop.CropType.Beans));
		// With a market open, the harvest pays nothing at once: the crop is held until it is sold.
		Assert.Equal(profit, Value(WorldResources.ResourceType.Economic_Profit));

		List<Crop> crops = (List<Crop>)FarmScene.Get(root, "m_harvestedCrops");
		float price = root.m_marketAccessWindow.CropReturn[Crop.CropType.Beans];
		// The expected gain is each held crop's ProducedProfit times the beans price; it is
		// compared to 2 decimals.
		float expected = profit + crops.Sum(c => c.ProducedProfit * price);
		root.SellHarvestedCrop(buyer);
		Assert.Equal(expected, Value(WorldResources.ResourceType.Economic_Profit), 2);
		Assert.False(root.HasHarvestedCrops());
		Assert.True(root.m_marketAccessWindow.m_thankYouRoot.activeSelf);
		Assert.StartsWith("\"Your beans fed", ((UILabel)FarmScene.Get(root.m_marketAccessWindow, "m_thankYouQuote")).text);
	}

	[Fact]
	public void SugarCaneDiseaseDamagesTheCaneAndBlocksReplantingIt()
	{
		FarmScene farm = FarmScene.Build(Global.RotundaLocation.Kenya, 2);
		RandomEvent.RandomEventInfo disease = new RandomEvent.RandomEventInfo { m_eventType = RandomEvent.EventType.CropDisease, m_title = "Cane Disease",
			m_damagePercentage = 50, m_affectsOneCrop = true, m_affectedCrop = Crop.CropType.SugarCane };
		// Replacing the window's event list makes the disease the only event that can trigger.
		FarmScene.Set(farm.Root.m_randomEventWindow, "m_randomEvents", new[] { disease });
		WorldObjectGroup second = farm.Plot("Group02", 4);
		farm.Start();
		// With no water use, the plots cannot run dry while the test waits up to 40 for the event.
		CropInfo("SugarCane").m_waterUsePerSecond = 0f;
		Plant(farm.Group, "SugarCane", Crop.SoilNutrientsPractice.Standard);
		Plant(second, "SugarCane", Crop.SoilNutrientsPractice.Standard);
		RunUntil(() => disease.HasTriggered, 40);
		Assert.True(farm.Root.m_randomEventWindow.gameObject.activeSelf);
		farm.Root.m_randomEventWindow.ContinueClicked();
		// The disease turns round(9 x 50%) = 4 of nine plants bad in each cane plot, once: 5/9 of 4 x 700.
		foreach (WorldObjectGroup group in new[] { farm.Group, second })
		{
			Assert.True(group.m_diseasedCrop);
			// The disease leaves the plot ready to harvest straight away.
			Assert.True(group.IsReadyToHarvestCrop());
			float profit = Value(WorldResources.ResourceType.Economic_Profit);
			GrowAndHarvest(group);
			// 2800 x 5 / 9 is about 1555.6, so the comparison is to one decimal.
			Assert.Equal(profit + 2800f * 5 / 9, Value(WorldResources.ResourceType.Economic_Profit), 1);
		}

		// Asking to replant the diseased field opens the event window again instead of the crop
		// select window.
		farm.Group.SelectCropToPlant();
		EngineLoop.Run(1);
		Assert.True(farm.Root.m_randomEventWindow.gameObject.activeSelf);
		Assert.False(farm.Root.m_cropSelectWindow.gameObject.activeSelf);
	}

	// An investment as the location scene holds it: a selectable world object with a model.
	static Investment AddInvestment(FarmScene farm)
	{
		Investment investment = FarmScene.Part<Investment>("Investment01", farm.Location);
		FarmScene.Part<WorldObject>("Investment01", investment).m_worldObjectType = WorldObject.WorldObjectType.Investment;
		// The model is a MeshRenderer child, which the test later finds with
		// GetComponentInChildren<Renderer>.
		FarmScene.Part<MeshRenderer>("Model", investment);
		investment.m_cost = 2000;
		investment.m_prePurchaseMaterial = new Material((Shader)null);
		investment.m_immediateEffects = new[] { new WorldResources.TypeValuePair { m_type = WorldResources.ResourceType.Environment_Habitats, m_value = 10 } };
		// A 0.5 ProfitPercentage effect; the test expects it to raise m_investmentProfitScale to
		// 1.5.
		investment.m_immediateWorldEffects = new[] { new Investment.WorldEffect { m_type = Investment.WorldEffectType.ProfitPercentage, m_value = 0.5f } };
		return investment;
	}

	// An investment whose scenery, hidden until it is bought, holds another, whose scenery holds a
	// third.
	static Investment[] AddInvestmentsInScenery(FarmScene farm)
	{
		Investment[] investments = { AddInvestment(farm), null, null };
		for (int i = 1; i < 3; ++i)
		{
			GameObject scenery = FarmScene.Part<Transform>("Scenery0" + i, investments[i - 1]).gameObject;
			// Hidden until investments[i - 1] is bought, which enables it through
			// m_objectToEnableAfterPurchase.
			scenery.SetActive(false);
			investments[i - 1].m_objectToEnableAfterPurchase = new[] { scenery };
			// Each investment sits inside the previous one's scenery: Investment02 under Scenery01
			// and Investment03 under Scenery02.
			investments[i] = FarmScene.Part<Investment>("Investment0" + (i + 1), scenery.transform);
			FarmScene.Part<MeshRenderer>("Model", investments[i]);
			investments[i].m_prePurchaseMaterial = new Material((Shader)null);
		}
		return investments;
	}

	[Fact]
	public void ABoughtInvestmentChangesTheWorldAndSurvivesASave()
	{
		FarmScene farm = FarmScene.Build(Global.RotundaLocation.Kenya, 1);
		Investment[] investments = AddInvestmentsInScenery(farm);
		Investment investment = investments[0];
		farm.Start();
		Renderer model = investment.GetComponentInChildren<Renderer>();
		Material ghost = model.material;
		float habitats = Value(WorldResources.ResourceType.Environment_Habitats);
		InGameInvestmentConfirmWindow confirm = farm.Root.m_investmentConfirmWindow;
		FarmScene.Set(confirm, "m_investment", investment);
		// Closing the confirm window while m_investment is set buys it; 8000 is 10000 less the
		// 2000 cost.
		confirm.CloseButtonClicked(null);
		Assert.True(investment.IsPurchased);
		Assert.Equal(8000f, Value(WorldResources.ResourceType.Economic_Profit));
		Assert.Equal(habitats + 10, Value(WorldResources.ResourceType.Environment_Habitats));
		Assert.Equal(1.5f, InGameWorld.m_investmentProfitScale);
		// Buying replaces the material the model showed before purchase.
		Assert.NotSame(ghost, model.material);
		// The investments in the scenery that the first shows are bought too.
		for (int i = 1; i < 3; ++i)
		{
			FarmScene.Set(confirm, "m_investment", investments[i]);
			confirm.CloseButtonClicked(null);
		}

		// Saves, clears the loop, then rebuilds and wakes the same scene, so the purchases must
		// come back from the save.
		InGameWorld.Instance.SaveState();
		EngineLoop.Reset();
		farm = FarmScene.Build(Global.RotundaLocation.Kenya, 1);
		investments = AddInvestmentsInScenery(farm);
		farm.Wake();
		EngineLoop.Run(1);
		Assert.True(investments[0].IsPurchased);
		Assert.Equal(1.5f, InGameWorld.m_investmentProfitScale);
		// Restored scenery by scenery: the last is restored a frame after the one that shows it.
		Assert.True(investments[2].IsPurchased);
	}

	[Fact]
	public void ADryTankShowsTheOutOfWaterWindowThenRainRefillsIt()
	{
		FarmScene farm = FarmScene.Build(Global.RotundaLocation.Kenya, 1);
		farm.Start();
		InGameRainWindow rain = farm.Root.m_rainWindow;
		// Emptying the tank opens the rain window on its second page at the next frame.
		InGameWorld.Instance.WaterAmount = 0f;
		EngineLoop.Frame();
		Assert.True(rain.gameObject.activeSelf);
		Assert.True(((GameObject)FarmScene.Get(rain, "m_page02")).activeSelf);
		rain.ContinueClicked();
		// After Continue, the first page with the rain text appears, and the tank then fills back
		// to its 60 limit.
		RunUntil(() => ((GameObject)FarmScene.Get(rain, "m_page01")).activeSelf, 20);
		Assert.StartsWith("A rain storm came", ((UILabel)FarmScene.Get(rain, "m_rainBody")).text);
		RunUntil(() => InGameWorld.Instance.WaterPercentage >= 1f, 30);
		Assert.Equal(60f, InGameWorld.Instance.WaterAmount);
	}

	[Fact]
	public void TimeUpRecordsTheStageRefundsTheFieldSavesAndGoesToResults()
	{
		FarmScene farm = FarmScene.Build(Global.RotundaLocation.Kenya, 1);
		farm.Start();
		Plant(farm.Group, "Maize");
		float profit = Value(WorldResources.ResourceType.Economic_Profit);
		RunUntil(() => farm.Root.m_timesUpBanner.gameObject.activeSelf, 70);
		// When time is up the game clock stops, and Time.timeScale reads 0.
		Assert.Equal(0f, Time.timeScale);
		// The unharvested Maize is refunded at 4 x 150.
		Assert.Equal(profit + 4 * 150, Value(WorldResources.ResourceType.Economic_Profit));
		StorageManager.LocationData kenya = StorageManager.Instance.GetLocationData(Global.RotundaLocation.Kenya);
		Assert.Equal(1, kenya.m_lastCompletedStage);
		// The completed stage is also written to the save file on disk.
		Assert.Contains("\"m_lastCompletedStage\":1", File.ReadAllText(SavePath));
		RunUntil(() => ScreenManager.Instance.CurrentScreenType == ScreenManager.ScreenType.Results, 10);
	}

	[Fact]
	public void NutrientAndWaterGridsChangeWherePaintedAndReportDone()
	{
		FarmScene farm = FarmScene.Build(Global.RotundaLocation.Kenya, 1);
		NutrientsGrid nutrients = FarmScene.Part<NutrientsGrid>("NutrientsGrid", farm.Group);
		nutrients.m_size = new Vector2(6, 6);
		WaterGrid water = FarmScene.Part<WaterGrid>("WaterGrid", farm.Group);
		water.m_size = new Vector2(6, 6);
		// Six cells each way; the colors index below counts 7 vertices to a row, the corners of
		// six cells.
		water.m_xRes = water.m_yRes = 6;
		farm.Start();
		nutrients.StartNutrients(NutrientsGrid.Nutrients.Generic, Crop.SoilNutrientsPractice.Standard, CropInfo("Maize"));
		nutrients.ShowNutrientsLayer();
		float jobs = Value(WorldResources.ResourceType.Economic_Jobs);
		// Paints at the origin every frame until Progress falls to 0.5, then waits for IsComplete.
		while (nutrients.Progress > 0.5f)
		{
			nutrients.AddNutrientsAtLocation(Vector3.zero, Vector2.zero, 4f);
			EngineLoop.Frame();
		}
		// Painting may cost some jobs, but less than 0.5.
		Assert.True(Value(WorldResources.ResourceType.Economic_Jobs) > jobs - 0.5f);
		RunUntil(() => nutrients.IsComplete, 5);

		water.AddWater(Vector3.zero);
		EngineLoop.Frame();
		Color32[] colors = water.GetComponent<MeshFilter>().mesh.colors32;
		// Index 3 x 7 + 3 = 24 is row 3, column 3, the middle vertex under the origin, which
		// painting sets to alpha 128; corner vertex 0 stays at 0.
		Assert.Equal(128, colors[3 * 7 + 3].a);
		Assert.Equal(0, colors[0].a);
		// The water grid turns itself off when it is done.
		RunUntil(() => !water.enabled, 10);
	}

	[Fact]
	public void CropsGrowOnTheWorldAndThePlotsTimeScales()
	{
		FarmScene farm = FarmScene.Build(Global.RotundaLocation.Kenya, 1);
		farm.Start();
		Plant(farm.Group, "Beans");
		// A LocalTimeScale of 0 holds this plot's growth while the world keeps running.
		farm.Group.LocalTimeScale = 0f;
		EngineLoop.Run(25);
		Assert.True(farm.Group.IsGrowingCrop());
		farm.Group.LocalTimeScale = 1f;
		InGameWorld.TimeScale = 2f;
		// At world TimeScale 2 the beans are still growing after Run(9) and ripe two runs later,
		// so the 25 paused runs added no growth.
		EngineLoop.Run(9);
		Assert.True(farm.Group.IsGrowingCrop());
		EngineLoop.Run(2);
		Assert.True(farm.Group.IsReadyToHarvestCrop());
	}

	[Fact]
	public void ARandomEventCutsEveryPlotItHitsOnce()
	{
		FarmScene farm = FarmScene.Build(Global.RotundaLocation.India, 0, 3);
		WorldObjectGroup second = farm.Plot("Group02", 3);
		RandomEvent.RandomEventInfo flood = new RandomEvent.RandomEventInfo { m_eventType = RandomEvent.EventType.Flood, m_title = "Flood", m_damagePercentage = 40 };
		FarmScene.Set(farm.Root.m_randomEventWindow, "m_randomEvents", new[] { flood });
		farm.Start();
		// Rice uses no water, so the plots do not dry out before the flood triggers.
		CropInfo("Rice").m_waterUsePerSecond = 0f;
		Plant(farm.Group, "Rice");
		Plant(second, "Rice");
		RunUntil(() => flood.HasTriggered, 30);
		farm.Root.m_randomEventWindow.ContinueClicked();
		// The flood turns round(9 x 40%) = 4 of 9 plants bad in each plot: each pays 5/9 of 3 x 400.
		foreach (WorldObjectGroup group in new[] { farm.Group, second })
		{
			float profit = Value(WorldResources.ResourceType.Economic_Profit);
			GrowAndHarvest(group);
			// 1200 x 5 / 9 is about 666.7; each plot is hit once, so both plots pay the same.
			Assert.Equal(profit + 1200f * 5 / 9, Value(WorldResources.ResourceType.Economic_Profit), 1);
		}
	}

	[Fact]
	public void AnInvestmentKeepsTheCheapestCropAffordableAndScoresTheStavesItRaises()
	{
		FarmScene farm = FarmScene.Build(Global.RotundaLocation.Kenya, 1);
		Investment investment = AddInvestment(farm);
		farm.Start();
		// Profit 10000 less four tiles of the cheapest crop (beans, 100).
		investment.m_cost = 9600;
		// At exactly 9600 the purchase is allowed; one unit more leaves too little for the beans,
		// and it is refused.
		Assert.True(investment.CanPurchase);
		investment.m_cost = 9601;
		Assert.False(investment.CanPurchase);
		investment.m_recommendationEffects = new[] {
			new WorldResources.TypeValuePair { m_type = WorldResources.ResourceType.Environment_Habitats, m_value = 10 },
			new WorldResources.TypeValuePair { m_type = WorldResources.ResourceType.Social_Healthcare, m_value = 50 } };
		// Habitats 50 of 100 rising to 60: 0.5 short plus 0.1 gained; healthcare has no stave yet.
		Assert.Equal(0.6f, investment.CalculateRecommendationScore(), 3);
	}

	[Fact]
	public void TheTankAndTheWaterStaveKeepToTheirLimits()
	{
		FarmScene farm = FarmScene.Build(Global.RotundaLocation.Kenya, 1);
		farm.Start();
		InGameWorld.Instance.WaterAmount = 500f;
		// The tank clamps to its 60 limit.
		Assert.Equal(60f, InGameWorld.Instance.WaterAmount);
		InGameWorld.m_investmentWaterQuantityMaxIncrease = 30f;
		InGameWorld.Instance.WaterAmount = 500f;
		// The investment's increase raises the limit to 60 + 30 = 90.
		Assert.Equal(90f, InGameWorld.Instance.WaterAmount);
		InGameWorld.Instance.WaterAmount = -5f;
		// A negative amount clamps to 0.
		Assert.Equal(0f, InGameWorld.Instance.WaterAmount);
		WorldResources resources = InGameWorld.Instance.m_worldResources;
		resources.SetValue(WorldResources.ResourceType.Environment_WaterQuantity, 150f);
		// The water quantity stave stays within 0 to 100 under both SetValue and Modify.
		Assert.Equal(100f, Value(WorldResources.ResourceType.Environment_WaterQuantity));
		resources.Modify(WorldResources.ResourceType.Environment_WaterQuantity, -500f);
		Assert.Equal(0f, Value(WorldResources.ResourceType.Environment_WaterQuantity));
	}
}
