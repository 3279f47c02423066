/*
 * Tests the nutrient painting game and the 4R lesson pages through the farm and helpers of
 * InGameMenuTests. Its Farm wraps that Farm and, inside the setup hook, adds the nutrients game's
 * four gauges and the lesson games' settings before passing on to the caller's hook. ChooseCrop,
 * Hold, OnPlot and Paint play the scene as a player would: buttons are held with OnPress messages,
 * and the plot is painted with touches at ground points projected through the world camera. Money
 * is checked at each paid step, as are time scale, soil health and the plot's state and practice.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static InGameMenuTests;

public class InGameMiniGameTests : EngineTest
{

	public InGameMiniGameTests() : base(true) { }

	// Kenya stage 2 (nutrients on), with the nutrients game's four gauges and the 4R games'
	// settings as the scene holds them.
	static FarmScene Farm(int stage = 1, Action<FarmScene> more = null)
	{
		return InGameMenuTests.Farm(Global.RotundaLocation.Kenya, stage, f =>
		{
			InGameCropMiniGameNutrients game = f.Root.m_cropMiniGameNutrients;
			// Each name is both the child created for the gauge's button and the game field that
			// its configuration is set to.
			foreach (string gauge in new[] { "m_genericConfiguration", "m_nConfiguration", "m_pkConfiguration", "m_npkConfiguration" })
			{
				UIImageButton button = FarmScene.Part<UIImageButton>(gauge, game);
				button.gameObject.AddComponent<BoxCollider>();
				// Each gauge button has a collider and a Fill sprite child as its fill.
				FarmScene.Set(game, gauge, new InGameCropMiniGameNutrients.GaugeConfiguration { m_root = button.gameObject, m_button = button, m_fillSprite = FarmScene.Part<UISprite>("Fill", button) });
			}
			InGameCropFourRsWindow lesson = f.Root.m_cropFourRsWindow;
			InGameFourRsSourceGame source = lesson.m_pageSource;
			source.incrementRotation = 90;
			source.finalRotationN = 90;
			source.finalRotationP = 120;
			source.finalRotationK = 150;
			lesson.m_pageRate.m_minPercentage = lesson.m_pageTime.m_minPercentage = 0.4f;
			lesson.m_pageRate.m_percentageIncrement = lesson.m_pageTime.m_percentageIncrement = 0.5f;
			lesson.m_pagePlace.m_minimumXForTool = -1;
			FarmScene.Part<UISprite>("Nutrient", lesson.m_pagePlace.m_nutrientsGameObject.transform).transform.localPosition = new Vector3(-0.5f, 0, 0);
			if (more != null)
				more(f);
		});
	}

	// Opens crop select on the plot and picks the crop of the given card, which flips to page 2.
	static InGameCropSelectWindow ChooseCrop(FarmScene farm, int cell)
	{
		Press(farm.Group.CropMenu, "PlantCropClicked", farm.Group.CropMenu.m_plantButton);
		InGameCropSelectWindow select = farm.Root.m_cropSelectWindow;
		Press(select, "CropSelected", select.GetSelectButton(cell));
		return select;
	}

	// Holds a button down for the given seconds, as a finger on it would.
	static void Hold(UIButton button, float seconds)
	{
		// The press and release are sent as OnPress messages with true and false, with the given
		// seconds run between them.
		button.gameObject.SendMessage("OnPress", true);
		EngineLoop.Run(seconds);
		button.gameObject.SendMessage("OnPress", false);
		// One frame after the release lets the page react before the next assertion.
		EngineLoop.Frame();
	}

	// Where a point of the plot, offset on the ground from its centre, is on the screen.
	static Vector2 OnPlot(FarmScene farm, float x = 0, float z = 0)
	{
		// WorldToScreenPoint gives a Vector3; the implicit conversion to Vector2 drops its depth.
		return InGameWorld.Instance.m_worldCamera.GetCamera.WorldToScreenPoint(farm.Group.transform.position + new Vector3(x, 0, z));
	}

	// Paints the plot all over until the nutrients game closes.
	static void Paint(FarmScene farm)
	{
		// The stroke begins at the plot centre.
		Touch(OnPlot(farm));
		int i = 0;
		RunUntil(() =>
		{
			++i;
			// Each step moves the finger to a new point within 3 units of the centre on x and z;
			// the two rates differ, so the path wanders over the square instead of retracing one
			// line (step 1 is about (0.60, 2.97)).
			Touch(OnPlot(farm, 3 * Mathf.Sin(i * 0.2f), 3 * Mathf.Cos(i * 0.13f)), TouchPhase.Moved);
			return !farm.Root.m_cropMiniGameNutrients.gameObject.activeSelf;
		}, 30);
		Touch(null);
	}

	static float SoilHealth { get { return InGameWorld.Instance.m_worldResources.GetValue(WorldResources.ResourceType.Environment_SoilHealth); } }

	[Fact]
	public void FourRLessonOpensOnFirstBestPracticeAndEachGameEnablesContinue()
	{
		FarmScene farm = Farm();
		InGameCropSelectWindow select = ChooseCrop(farm, 0);
		// Without a completed 4R lesson, Best opens the lesson on its nutrients page instead of
		// the painting game.
		Press(select, "SoilNutrientsBestClicked", select.m_preApplyNutrientsSelectButton[2]);
		InGameCropFourRsWindow lesson = farm.Root.m_cropFourRsWindow;
		GameObject next = lesson.m_continueButton.gameObject;
		Assert.True(lesson.gameObject.activeSelf && lesson.m_pageNutrients.gameObject.activeSelf);
		Press(lesson, "ContinueButtonClicked");
		// The badge page allows Continue straight away; each game page after it hides Continue
		// until its game is done.
		Assert.True(lesson.m_pageBadge.gameObject.activeSelf && next.activeSelf);

		Press(lesson, "ContinueButtonClicked");
		Assert.True(lesson.m_pageSource.gameObject.activeSelf && !next.activeSelf);
		// All three dials, N, P and K, are held for 1.1 seconds before Continue shows.
		Hold(lesson.m_pageSource.m_NButton, 1.1f);
		Hold(lesson.m_pageSource.m_PButton, 1.1f);
		Hold(lesson.m_pageSource.m_KButton, 1.1f);
		Assert.True(next.activeSelf);

		Press(lesson, "ContinueButtonClicked");
		Assert.True(lesson.m_pageRate.gameObject.activeSelf && !next.activeSelf);
		Hold(lesson.m_pageRate.m_toolButton, 1.3f);
		Assert.True(next.activeSelf);

		Press(lesson, "ContinueButtonClicked");
		InGameFourRsTimeGame time = lesson.m_pageTime;
		Assert.True(time.gameObject.activeSelf && !next.activeSelf);
		// The time page needs two growth steps, each waiting for its tool to show before it is
		// held.
		for (int growth = 0; growth < 2; ++growth)
		{
			RunUntil(() => time.m_tool.activeSelf, 5);
			Hold(time.m_toolButton, 1.3f);
		}
		Assert.True(next.activeSelf);

		Press(lesson, "ContinueButtonClicked");
		Assert.True(lesson.m_pagePlace.gameObject.activeSelf && !next.activeSelf);
		Touch(Centre);
		// The drag goes from the centre to the left edge of the screen, at the same height.
		Touch(new Vector2(0, Centre.y), TouchPhase.Moved);
		Touch(null);
		Assert.True(next.activeSelf);

		Press(lesson, "ContinueButtonClicked");
		EngineLoop.Run(1);
		Assert.True(lesson.m_pageBadge.gameObject.activeSelf);
		// After the last game, the badge page shows the earned badge.
		Assert.Equal("4r_badge_earned", lesson.m_pageBadge.m_badge.spriteName);

		// Done: the nutrients game in Best practice plants the crop.
		Press(lesson, "ContinueButtonClicked");
		Assert.True(farm.Root.m_cropMiniGameNutrients.gameObject.activeSelf);
		Paint(farm);
		RunUntil(() => farm.Group.CurrentState == WorldObjectGroup.State.GrowingCrops);
		Assert.Equal(Crop.SoilNutrientsPractice.Best, farm.Group.SoilNutrientsPractice);
		Assert.False(lesson.gameObject.activeSelf);
	}

	[Fact]
	public void FourRPagesKeepContinueOffUntilTheirWholeGameIsDone()
	{
		FarmScene farm = Farm();
		InGameCropFourRsWindow lesson = farm.Root.m_cropFourRsWindow;
		GameObject next = lesson.m_continueButton.gameObject;
		// Opens the lesson directly with no crop selection, and two Continues reach the source
		// page.
		lesson.ShowWindow(farm.Group, null);
		Press(lesson, "ContinueButtonClicked");
		Press(lesson, "ContinueButtonClicked");

		// Source: two dials of three are not enough.
		Hold(lesson.m_pageSource.m_NButton, 1.1f);
		Hold(lesson.m_pageSource.m_PButton, 1.1f);
		// Holding K for only 0.1 seconds leaves the third dial unfinished.
		Hold(lesson.m_pageSource.m_KButton, 0.1f);
		Assert.False(next.activeSelf);

		// Rate: half the spray is not the right amount.
		Press(lesson, "ContinueButtonClicked");
		Hold(lesson.m_pageRate.m_toolButton, 0.6f);
		Assert.False(next.activeSelf);

		// Time: one growth step of two.
		Press(lesson, "ContinueButtonClicked");
		InGameFourRsTimeGame time = lesson.m_pageTime;
		RunUntil(() => time.m_tool.activeSelf, 5);
		Hold(time.m_toolButton, 1.3f);
		// Two more seconds pass without the second step, and Continue stays hidden.
		EngineLoop.Run(2);
		Assert.False(next.activeSelf);

		// Place: a drag that stops short of the row's end.
		Press(lesson, "ContinueButtonClicked");
		Touch(Centre);
		// This drag ends at 90 percent of the centre's x, short of where the full drag ends.
		Touch(new Vector2(Centre.x * 0.9f, Centre.y), TouchPhase.Moved);
		Touch(null);
		Assert.False(next.activeSelf);
	}

	[Fact]
	public void NutrientsGamePaintsTheGridWasteCostsSoilAndFinishingPlants()
	{
		FarmScene farm = Farm();
		InGameCropSelectWindow select = ChooseCrop(farm, 0);
		// The seed has already been charged by ChooseCrop, so only the Standard application is
		// counted from here.
		float money = Money;
		Press(select, "SoilNutrientsStandardClicked", select.m_preApplyNutrientsSelectButton[1]);
		InGameCropMiniGameNutrients game = farm.Root.m_cropMiniGameNutrients;
		Assert.True(game.gameObject.activeSelf);
		// Time is stopped while the painting game is open, and is 1 again once the crop grows.
		Assert.Equal(0f, InGameWorld.TimeScale);
		NutrientsGrid grid = farm.Group.GetComponentInChildren<NutrientsGrid>();

		// Painting a corner lowers the grid there; going on over the bare corner wastes fertiliser,
		// which costs soil health.
		float soil = SoilHealth;
		Touch(OnPlot(farm, 3, 3));
		for (int i = 0; i < 5; ++i)
			Touch(OnPlot(farm, 3, 3), TouchPhase.Moved);
		Assert.True(grid.Progress < 1);
		Assert.Equal(soil, SoilHealth);
		// Goes on rubbing the same corner until soil health falls, at most for the given limit,
		// and the game stays open through it.
		RunUntil(() => { Touch(OnPlot(farm, 3, 3), TouchPhase.Moved); return SoilHealth < soil; }, 5);
		Assert.True(game.gameObject.activeSelf);

		Paint(farm);
		RunUntil(() => farm.Group.CurrentState == WorldObjectGroup.State.GrowingCrops);
		Assert.Equal(Crop.SoilNutrientsPractice.Standard, farm.Group.SoilNutrientsPractice);
		// Standard costs 4 times 50, that is 200, the same as the Standard price on crop select's
		// page 2.
		Assert.Equal(money - 4 * 50, Money);
		Assert.Equal(1f, InGameWorld.TimeScale);
	}

	[Fact]
	public void PlotMenuNutrientsButtonOpensTheSecondApplication()
	{
		FarmScene farm = Farm();
		// Marks the 4R lesson as completed under the key "anycrop", so Best goes straight to the
		// painting game.
		StorageManager.Instance.GetLocationData(Global.RotundaLocation.Kenya).SetCompletedFourRForCropType("anycrop", true);
		InGameCropSelectWindow select = ChooseCrop(farm, 1);
		Press(select, "SoilNutrientsBestClicked", select.m_preApplyNutrientsSelectButton[2]);
		Assert.False(farm.Root.m_cropFourRsWindow.gameObject.activeSelf);
		Paint(farm);
		RunUntil(() => farm.Group.CurrentState == WorldObjectGroup.State.GrowingCrops);

		InGameCropMenu menu = farm.Group.CropMenu;
		// During growth the soil button shows up within the limit, for the second application.
		RunUntil(() => menu.m_soilButton.gameObject.activeSelf, 60);
		Press(menu, "NutrientsClicked", menu.m_soilButton);
		InGameCropMiniGameNutrients game = farm.Root.m_cropMiniGameNutrients;
		Assert.True(game.gameObject.activeSelf);
		// That application shows the N gauge.
		Assert.True(game.m_nConfiguration.m_root.activeSelf);
		Paint(farm);
		EngineLoop.Frame();
		// After it, the soil button is hidden and the plot keeps growing.
		Assert.False(menu.m_soilButton.gameObject.activeSelf);
		Assert.Equal(WorldObjectGroup.State.GrowingCrops, farm.Group.CurrentState);
	}

	[Fact]
	public void CropSelectSortsTheCardsByPurchaseOrder()
	{
		StageAsset stage = (StageAsset)Resources.Load("Rotunda/Kenya/Stages/Stage003", typeof(StageAsset));
		// Crop 0 gets order 3 and crop 2 gets order 1, so left to right the cards read Sugar Cane,
		// Maize, Beans.
		stage.m_availableCrops[0].m_purchaseMenuSortOrder = 3;
		stage.m_availableCrops[2].m_purchaseMenuSortOrder = 1;
		InGameCropSelectWindow select = FarmScene.Part<InGameCropSelectWindow>("CropSelect");
		select.gameObject.SetActive(true);
		// Crop select is built on its own from the loaded stage, with no farm.
		select.Setup(stage);
		// Inactive cells are included, and they are ordered by their x position.
		InGameCropSelectWindowCell[] cells = select.GetComponentsInChildren<InGameCropSelectWindowCell>(true);
		Assert.Equal(new[] { "Sugar Cane", "Maize", "Beans" }, cells.OrderBy(c => c.transform.localPosition.x).Select(c => c.m_headerLabel.text));
	}

	[Fact]
	public void MarketSiloChecksTheCropsInStockAndStageEndSellsTheRest()
	{
		InGameMarketAccessSilo silo = null;
		FarmScene farm = Farm(3, f =>
		{
			silo = FarmScene.Part<InGameMarketAccessSilo>("Silo", f.Location);
			// Three silo slots; slot 0 is Beans and slot 1 is Maize, as the checkmarks asserted
			// after the Beans harvest show.
			silo.m_marketAccessCropIcons = Icons<InGameMarketAccessSilo.MarketAccessCropIcon>(silo, 3);
		});
		Plant(farm, 0);
		RunUntil(() => farm.Group.IsReadyToHarvestCrop(), 60);
		Press(farm.Group.CropMenu, "HarvestCropClicked", farm.Group.CropMenu.m_harvestButton);
		RunUntil(() => farm.Root.HasHarvestedCrops(), 20);
		EngineLoop.Run(6);
		Assert.True(silo.m_marketAccessCropIcons[0].m_checkmark.gameObject.activeSelf);
		Assert.False(silo.m_marketAccessCropIcons[1].m_checkmark.gameObject.activeSelf);

		// When the clock runs out, the stock is sold at its buyer's price and the window thanks.
		InGameMarketAccessWindow window = farm.Root.m_marketAccessWindow;
		List<Crop> crops = (List<Crop>)FarmScene.Get(farm.Root, "m_harvestedCrops");
		float expected = 0;
		RunUntil(() =>
		{
			// The expected total is worked out again on each step, because the buyers' prices
			// change over time.
			expected = Money + crops.Sum(c => c.ProducedProfit * window.CropReturn[c.GetCropType]);
			return !farm.Root.HasHarvestedCrops();
		}, 120);
		Assert.Equal(expected, Money, 0);
		Assert.True(window.gameObject.activeSelf && window.m_thankYouRoot.activeSelf);
		// A frame after the sale, the Beans checkmark is off again.
		EngineLoop.Frame();
		Assert.False(silo.m_marketAccessCropIcons[0].m_checkmark.gameObject.activeSelf);
	}
}
