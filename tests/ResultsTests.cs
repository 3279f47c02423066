/*
 * Exercises the Results screen's three pages: Build boots to Login, writes a location, stage and
 * the save's previous and current resources, changes to Results and wires the loaded scene's
 * objects by hand while inactive; Show wakes them, and Continue and Click drive the
 * UIButtonMessage handlers. Assertions read the window's private resources, stave targets and
 * ripple pages by reflection through FarmScene.Get, and the finishing tests read the save file.
 * Cases cover the barrel reveal, score panels, ripple effect pages, surplus contributions with
 * reserve and undo, where finishing leads, and the lowest-stave and score rules.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The Results screen run through its root and barrel window as the "Results" scene holds them:
// three pages (barrel; ripple template and pips; contributions, tally and undo), the page-one and
// common barrels, and buttons whose UIButtonMessage calls the window's handlers.
public class ResultsTests : EngineTest
{
	/// <summary>
	/// Both are set by Build from the loaded scene, so the helpers that use them need Build first;
	/// the last test never calls Build and leaves them null.
	/// </summary>
	ResultsRoot m_root;
	ResultsBarrelDiagramWindow m_w;

	public ResultsTests() : base(true) { }

	// A serializable group of the scene: its object and sprite fields get children of the holder.
	static T Group<T>(Component holder) where T : new()
	{
		// Only public fields of type GameObject or UISprite are filled, each with a child of the
		// holder named after the field; fields of any other type keep their defaults.
		T g = new T();
		foreach (FieldInfo f in typeof(T).GetFields())
			if (f.FieldType == typeof(GameObject))
				f.SetValue(g, FarmScene.Part<Transform>(f.Name, holder).gameObject);
			else if (f.FieldType == typeof(UISprite))
				f.SetValue(g, FarmScene.Part<UISprite>(f.Name, holder));
		return g;
	}

	static void Message(Component button, GameObject target, string function)
	{
		// Makes a click on the button call the named method on the target, the way the scene's
		// buttons are hooked up.
		UIButtonMessage m = button.gameObject.AddComponent<UIButtonMessage>();
		m.target = target;
		m.functionName = function;
	}

	// Four layouts sharing nine staves 40 apart, with the panel and "Label" the window reads.
	static void Barrel(ResultsBarrelDiagram2D b)
	{
		// One configuration object is assigned to all four stave counts, so whichever layout the
		// barrel picks uses the same nine staves at x = 0, 40, ..., 320 and the same
		// SustainabilityVariable label that the score assertions read.
		ResultsBarrelDiagram2D.BarrelConfiguration c = new ResultsBarrelDiagram2D.BarrelConfiguration();
		c.m_root = FarmScene.Part<Transform>("Staves", b).gameObject;
		c.m_staveSprite = new UISprite[9];
		c.m_iconSprite = new UISprite[9];
		c.m_staveLabel = new UILabel[0];
		for (int i = 0; i < 9; ++i)
		{
			c.m_staveSprite[i] = FarmScene.Part<UISprite>("Stave" + i, c.m_root.transform);
			c.m_staveSprite[i].transform.localPosition = new Vector3(40 * i, 0, 0);
			c.m_iconSprite[i] = FarmScene.Part<UISprite>("Icon" + i, c.m_root.transform);
		}
		c.m_backgroundSprite = FarmScene.Part<UISprite>("Background", c.m_root.transform);
		c.m_sustainabilityBar = FarmScene.Part<Transform>("SustainabilityBar", c.m_root.transform).gameObject;
		FarmScene.Part<UILabel>("SustainabilityVariable", c.m_sustainabilityBar.transform);
		b.m_3StaveBarrel = b.m_5StaveBarrel = b.m_7StaveBarrel = b.m_9StaveBarrel = c;
		b.gameObject.AddComponent<UIPanel>();
		FarmScene.Part<UILabel>("Label", b);
	}

	// The resources of the staves that Kenya's second stage shows; the others get "rest".
	static StorageManager.WorldResourcesData Values(float profit, float jobs, float food, float soil, float habitats, float rest = 0)
	{
		// For example, Values(30000, 70, 80, 50, 90) gives profit 30000, jobs 70, food 80, soil 50
		// and habitats 90, with the seven other resources at 0.
		return new StorageManager.WorldResourcesData { m_economicProfit = profit, m_economicJobs = jobs, m_socialFoodProduction = food,
			m_environmentSoilHealth = soil, m_environmentHabitats = habitats, m_economicTaxes = rest, m_economicMarketAccess = rest,
			m_socialHealthcare = rest, m_socialEducation = rest, m_socialInfrastructure = rest, m_environmentWaterQuantity = rest,
			m_environmentEnergyEfficiency = rest };
	}

	/// <summary>
	/// The window's working resources, read by reflection; contributions lower profit and raise the
	/// chosen resource here, and undo restores both.
	/// </summary>
	WorldResources Current { get { return (WorldResources)FarmScene.Get(m_w, "m_currentWorldResources"); } }

	float Target(WorldResources.ResourceType type)
	{
		// The desired value of a stave in the common barrel, as a fraction: the assertions put
		// soil 50 at 0.5 and profit 27000 at 0.54, so profit is measured against 50000 and the
		// other staves against 100.
		return ((Dictionary<WorldResources.ResourceType, ResultsBarrelDiagram2D.BarrelStave>)FarmScene.Get(m_w.m_commonBarrelDiagram, "m_activeStaves"))[type].m_desiredDiagramValue;
	}

	/// <summary>
	/// The save's data for whichever location is set on Game, looked up again on each read.
	/// </summary>
	StorageManager.LocationData Location { get { return StorageManager.Instance.GetLocationData(Game.Instance.RotundaLocation); } }

	// A sale to the contact, as the market saves it: a yield of 100 at 90% of the profit.
	void Sold(Market.MarketContactInfo contact)
	{
		// One entry in each list: a yield of 100 at a 0.9 share, so the ripple test's expected 180
		// equals 100 × 0.9 × the contact's primary quantity 2.
		StorageManager.MarketContactInfoData sales = new StorageManager.MarketContactInfoData();
		sales.m_profitPercentages.Add(0.9f);
		sales.m_cropYields.Add(100f);
		// Keyed by the contact info itself; the ripple test expects the whole dictionary to be
		// emptied once the sale's page has shown.
		Location.m_marketContacts[contact] = sales;
	}

	// Boots, plays up to the end of a stage (the save's previous and current resources), changes to
	// Results as the times-up banner does and lays the scene out inactive; Show wakes it.
	void Build(Global.RotundaLocation location, int stage, StorageManager.WorldResourcesData previous, StorageManager.WorldResourcesData current)
	{
		// Booting to Login first makes the singletons exist before the stage and both resource
		// sets are written into the location's saved data.
		FirstScene.Build();
		RunUntil(() => ScreenManager.Instance.CurrentScreenType == ScreenManager.ScreenType.Login);
		Game.Instance.RotundaLocation = location;
		Game.Instance.RotundaStage = stage;
		Location.m_worldResourcesData[WorldResources.PREVIOUS_SERIALIZATION_ID] = previous;
		Location.m_worldResourcesData[WorldResources.CURRENT_SERIALIZATION_ID] = current;
		ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.Results);
		RunUntil(() => ScreenManager.Instance.CurrentScreenType == ScreenManager.ScreenType.Results);
		// The fade panel reaching zero alpha marks the screen change as finished, before any scene
		// object is touched.
		RunUntil(() => ScreenManager.Instance.m_backgroundFadePanel.alpha == 0f);

		m_root = FarmScene.Part<ResultsRoot>("ResultsRoot");
		// The window is taken from the root's own field, so the loaded ResultsRoot must already
		// reference it.
		m_w = m_root.m_barrelDiagramWindow;
		// The previous-stage thumbnail starts hidden; the score-panel test expects it shown only
		// when the stage is not 0.
		m_w.m_previousThumbnailBarrelDiagram.gameObject.SetActive(false);
		m_w.m_pages = new GameObject[3];
		for (int i = 0; i < 3; ++i)
			m_w.m_pages[i] = FarmScene.Part<Transform>("Page0" + (i + 1), m_w).gameObject;
		// Reparented under page one so it shows and hides with that page.
		m_w.m_page01BarrelDiagram.gameObject.transform.parent = m_w.m_pages[0].transform;
		Barrel(m_w.m_page01BarrelDiagram);
		Barrel(m_w.m_commonBarrelDiagram);
		Message(m_w.m_continueButton, m_w.gameObject, "ContinueButtonPressed");

		ResultsBarrelDiagramWindowRippleEffect ripple = m_w.m_rippleEffectPageTemplate;
		// The ripple template and its page-marker template both go under page two; the five icon
		// groups come from children of the template through Group.
		ripple.gameObject.transform.parent = m_w.m_pages[1].transform;
		ripple.gameObject.AddComponent<UIPanel>();
		ripple.m_icons = new ResultsBarrelDiagramWindowRippleEffect.InvestmentResourceIcon[5];
		for (int i = 0; i < 5; ++i)
			ripple.m_icons[i] = Group<ResultsBarrelDiagramWindowRippleEffect.InvestmentResourceIcon>(ripple);
		m_w.m_rippleEffectPageMarkerTemplate.gameObject.transform.parent = m_w.m_pages[1].transform;

		Transform page3 = m_w.m_pages[2].transform;
		m_w.m_surplusContributions = new ResultsBarrelDiagramWindowSurplusContribution[3];
		for (int i = 0; i < 3; ++i)
		{
			ResultsBarrelDiagramWindowSurplusContribution s = m_w.m_surplusContributions[i] = FarmScene.Part<ResultsBarrelDiagramWindowSurplusContribution>("Contribution" + i, page3);
			// Slots stack downward at y = -100, -200 and -300 under page three, which also holds
			// the arrow, so the arrow's local position can be compared with a slot's directly.
			s.gameObject.transform.localPosition = new Vector3(0, -100 * (i + 1), 0);
			s.m_icon = Group<ResultsBarrelDiagramWindowSurplusContribution.InvestmentResourceIcon>(s);
			// NGUI buttons need a collider to take clicks.
			s.m_contributeButton.gameObject.AddComponent<BoxCollider>();
			Message(s.m_contributeButton, s.gameObject, "ContributeButtonPressed");
		}
		// The tally, arrow and undo button move under page three so they show only with it.
		m_w.m_page03TotalMoneyTally.gameObject.transform.parent = page3;
		m_w.m_page03LimitingFactorArrow.gameObject.transform.parent = page3;
		m_w.m_surplusContributionUndoButton.gameObject.transform.parent = page3;
		Message(m_w.m_surplusContributionUndoButton, m_w.gameObject, "UndoButtonPressed");

		// Kenya's one investment in most tests: hedgerow trees, +5 habitats and -1000 profit,
		// which the ripple test traces for each applied entry.
		m_root.m_kenyaInvestmentInfo = new[] { new ResultsRoot.InvestmentRippleEffectInfo { m_investmentType = Investment.InvestmentType.Kenya_PlantHedgerowTrees,
			m_investmentNameString = "Hedgerow Trees", m_positiveString = "More habitats", m_negativeString = "Less profit",
			m_rippleEffects = new[] { Pair(WorldResources.ResourceType.Environment_Habitats, 5), Pair(WorldResources.ResourceType.Economic_Profit, -1000) } } };
		// Soil costs 3000 for +10, healthcare 3000 for +10 and food 2000 for +5; healthcare is not
		// a stave of this Kenya stage, so the contribution test expects the third slot hidden.
		m_root.m_kenyaSurplusContributionInfo = new[] {
			Contribution(WorldResources.ResourceType.Environment_SoilHealth, 3000, 10),
			Contribution(WorldResources.ResourceType.Social_Healthcare, 3000, 10),
			Contribution(WorldResources.ResourceType.Social_FoodProduction, 2000, 5) };
	}

	static WorldResources.TypeValuePair Pair(WorldResources.ResourceType type, float value) { return new WorldResources.TypeValuePair { m_type = type, m_value = value }; }

	static ResultsRoot.SurplusContributionInfo Contribution(WorldResources.ResourceType type, int cost, int value)
	{
		// The display name is just the enum name.
		return new ResultsRoot.SurplusContributionInfo { m_resourceType = type, m_nameString = type.ToString(), m_cost = cost, m_resourceValue = value };
	}

	// The scene loads: the barrels wake before the window that sets them up, then the root.
	void Show()
	{
		foreach (ResultsBarrelDiagram2D b in new[] { m_w.m_page01BarrelDiagram, m_w.m_commonBarrelDiagram })
		{
			Transform holder = b.gameObject.transform.parent;
			b.gameObject.transform.parent = null;
			b.gameObject.transform.parent = holder;
		}
		// Activating the root wakes the window and barrels; the frame after it runs their first
		// Start and Update before any assertion.
		m_root.gameObject.SetActive(true);
		EngineLoop.Frame();
	}

	/// <summary>
	/// The Continue button appears only when a page's animation ends; 20 s is the limit for that
	/// wait.
	/// </summary>
	void WaitForContinue() { RunUntil(() => m_w.m_continueButton.gameObject.activeInHierarchy, 20f); }

	void Continue()
	{
		Click(m_w.m_continueButton);
		// One frame after the click lets the page change take effect before the next check.
		EngineLoop.Frame();
	}

	// Page one to its Continue, then on to the contributions page.
	void ToContributions()
	{
		// None of the callers set ripple data or market sales, so the second wait lands directly
		// on the contributions page.
		Show();
		WaitForContinue();
		Continue();
		WaitForContinue();
	}

	ResultsBarrelDiagramWindowSurplusContribution Slot(int i) { return m_w.m_surplusContributions[i]; }

	[Fact]
	public void BarrelRevealAnimatesToTheCurrentResourcesAndPointsAtTheLowestStave()
	{
		// The previous lowest is 0.4 (profit 20000 of 50000, jobs 40), a score of 400; the current
		// lowest is soil 50, a score of 500, so the up panel shows.
		Build(Global.RotundaLocation.Kenya, 1, Values(20000, 40, 50, 60, 70), Values(30000, 70, 80, 50, 90));
		Show();
		Assert.Equal("Kenya Results", m_w.m_headerLabel.text);
		Assert.Equal("flag_kenya", m_w.m_headerFlagSprite.spriteName);
		Assert.False(m_w.m_continueButton.gameObject.activeSelf);
		WaitForContinue();
		// One more second after Continue appears lets the arrow and the up panel finish before
		// they are checked.
		EngineLoop.Run(1f);

		ResultsBarrelDiagram2D barrel = m_w.m_page01BarrelDiagram;
		ResultsBarrelDiagram2D.BarrelStave lowest = barrel.GetFirstLowestBarrelStave();
		Assert.Equal(WorldResources.ResourceType.Environment_SoilHealth, lowest.m_staveInfo.m_resourceType);
		// All four layouts share one configuration, so reading m_5StaveBarrel gets the label the
		// barrel uses.
		Assert.Equal("500", barrel.m_5StaveBarrel.m_sustainabilityBar.transform.Find("SustainabilityVariable").GetComponent<UILabel>().text);
		Assert.Equal(400, m_w.m_previousThumbnailBarrelDiagram.SustainabilityScore);
		// Compared in world space to two decimal places.
		Assert.Equal(lowest.m_staveSprite.transform.position.x, m_w.m_page01LimitingFactorArrow.transform.position.x, 2);
		Assert.True(m_w.m_sustainabilityScoreUpPanel.gameObject.activeSelf);
		Assert.False(m_w.m_sustainabilityScoreDownPanel.gameObject.activeSelf);
		Assert.Equal(1f, m_w.m_sustainabilityScoreUpPanel.alpha);
	}

	[Theory]
	[InlineData(1, 60f, 40f, "down")]
	[InlineData(1, 50f, 50f, "none")]
	[InlineData(0, 40f, 60f, "none")]
	public void ScorePanelShowsOnlyAfterTheFirstStageAndOnlyForAChange(int stage, float previousSoil, float currentSoil, string panel)
	{
		// Profit 45000 is 0.9, so soil sets the score: 60 to 40 gives 600 to 400 and the down
		// panel; equal soil gives no panel; stage 0 shows neither panel nor thumbnail even though
		// soil rises.
		Build(Global.RotundaLocation.Kenya, stage, Values(45000, 90, 90, previousSoil, 90), Values(45000, 90, 90, currentSoil, 90));
		Show();
		WaitForContinue();
		Assert.Equal(panel == "down", m_w.m_sustainabilityScoreDownPanel.gameObject.activeSelf);
		Assert.False(m_w.m_sustainabilityScoreUpPanel.gameObject.activeSelf);
		Assert.Equal(stage != 0, m_w.m_previousThumbnailBarrelDiagram.gameObject.activeSelf);
	}

	[Fact]
	public void RippleEffectPagesApplyEachInvestmentTypeAndMarketContact()
	{
		Build(Global.RotundaLocation.Kenya, 1, Values(20000, 40, 50, 60, 70), Values(30000, 70, 80, 50, 70));
		m_root.m_kenyaInvestmentInfo = new[] { m_root.m_kenyaInvestmentInfo[0], new ResultsRoot.InvestmentRippleEffectInfo {
			m_investmentType = Investment.InvestmentType.Kenya_CommunityWaterWells, m_rippleEffects = new[] { Pair(WorldResources.ResourceType.Social_Healthcare, 5) } } };
		StorageManager.LocationData data = Location;
		// Two ripple entries for hedgerow and one for the wells: the two hedgerow entries move
		// habitats 70 to 80 (0.8) and profit 30000 to 28000 (0.56).
		foreach (string key in new[] { "a", "b" })
			data.GetInvestmentRippleEffectData(key, true).m_investmentType = Investment.InvestmentType.Kenya_PlantHedgerowTrees;
		data.GetInvestmentRippleEffectData("c", true).m_investmentType = Investment.InvestmentType.Kenya_CommunityWaterWells;
		// A sugar cane sale whose extra effect adds 10 food, so food 80 becomes 90, the 0.9 target
		// checked on the second page.
		Sold(new Market.MarketContactInfo { m_cropType = Crop.CropType.SugarCane, m_thankYouText = "Thanks for %X kg",
			m_thankYouPrimaryQuantity = 2, m_extraEffects = new[] { Pair(WorldResources.ResourceType.Social_FoodProduction, 10) } });
		Show();
		WaitForContinue();
		Continue();

		ResultsBarrelDiagramWindowRippleEffect first = m_w.m_rippleEffectPageTemplate;
		Assert.True(m_root.m_rippleEffectsTutorial.activeSelf);
		Assert.True(m_w.m_commonBarrelDiagram.gameObject.activeSelf);
		Assert.Equal("Hedgerow Trees", first.m_investmentNameLabel.text);
		Assert.Equal("investment_kenya_02", first.m_investmentPicture.spriteName);
		Assert.Equal(0.8f, Target(WorldResources.ResourceType.Environment_Habitats), 3);
		Assert.Equal(0.56f, Target(WorldResources.ResourceType.Economic_Profit), 3);
		// The wells raise healthcare, which this stage's barrel does not show: held back.
		Assert.False(data.GetInvestmentRippleEffectData("c", false).m_haveRippleEffectsBeenApplied);
		Assert.Equal("page_pip_01", m_w.m_rippleEffectPageMarkerTemplate.spriteName);

		WaitForContinue();
		Continue();
		var pages = (List<ResultsBarrelDiagramWindowRippleEffect>)FarmScene.Get(m_w, "m_rippleEffectPages");
		// Both hedgerow entries share one page and the wells get none, so the sale is the second
		// and last ripple page.
		Assert.Equal(2, pages.Count);
		Assert.Equal("Sugar Cane Sales", pages[1].m_investmentNameLabel.text);
		Assert.Equal("\"Thanks for 180 kg\"", pages[1].m_marketContactLabel.text);
		Assert.Equal(0.9f, Target(WorldResources.ResourceType.Social_FoodProduction), 3);
		Assert.Equal("page_pip_00", m_w.m_rippleEffectPageMarkerTemplate.spriteName);
		// The sale is used up once its page has shown.
		Assert.Empty(data.m_marketContacts);

		WaitForContinue();
		Continue();
		Assert.True(m_w.m_pages[2].activeSelf);
		// The third page holds the contributions, and the ripple tutorial is hidden there.
		Assert.False(m_root.m_rippleEffectsTutorial.activeSelf);
	}

	// The stage data's market contacts carry no extra effects.
	[Fact]
	public void AMarketContactWithoutExtraEffectsGetsItsPageAndTheResultsGoOn()
	{
		Build(Global.RotundaLocation.Kenya, 1, Values(20000, 40, 50, 60, 70), Values(30000, 70, 80, 50, 70));
		// m_extraEffects is left unset; the sale still gets its page and Continue still leads on.
		Sold(new Market.MarketContactInfo { m_cropType = Crop.CropType.SugarCane, m_thankYouText = "Thanks" });
		Show();
		WaitForContinue();
		Continue();
		Assert.Equal("Sugar Cane Sales", m_w.m_rippleEffectPageTemplate.m_investmentNameLabel.text);
		WaitForContinue();
		Continue();
		Assert.True(m_w.m_pages[2].activeSelf);
	}

	[Fact]
	public void SurplusContributionRaisesAResourceIsRefusedWhileProfitIsLowestAndUndoes()
	{
		// Identical previous and current resources; soil 50 (0.5) is the lowest stave, so the
		// arrow should sit at soil's slot.
		Build(Global.RotundaLocation.Kenya, 1, Values(30000, 70, 80, 50, 90), Values(30000, 70, 80, 50, 90));
		ToContributions();
		Assert.True(m_root.m_surplusContributionTutorial.activeSelf);
		// Slots follow the contribution list but skip resources the barrel lacks: soil, then food,
		// with the third slot hidden.
		Assert.Equal(WorldResources.ResourceType.Environment_SoilHealth, Slot(0).ResourceType);
		Assert.Equal(WorldResources.ResourceType.Social_FoodProduction, Slot(1).ResourceType);
		Assert.False(Slot(2).gameObject.activeSelf);
		Assert.Equal("$30,000", m_w.m_page03TotalMoneyTally.GetComponent<UILabel>().text);
		// 1.5 s lets the arrow reach the lowest stave's slot.
		EngineLoop.Run(1.5f);
		Assert.Equal(Slot(0).gameObject.transform.localPosition, m_w.m_page03LimitingFactorArrow.transform.localPosition);

		// Soil +10 costs 3000: soil becomes 60 (0.6) and money 27000, so profit at 0.54 becomes
		// the lowest stave.
		Click(Slot(0).m_contributeButton);
		EngineLoop.Run(2f);
		Assert.Equal(0.6f, Target(WorldResources.ResourceType.Environment_SoilHealth), 3);
		Assert.Equal("$27,000", m_w.m_page03TotalMoneyTally.GetComponent<UILabel>().text);
		Assert.True(m_w.m_surplusContributionUndoButton.gameObject.activeSelf);
		// Profit (0.54) is now the lowest stave.
		Assert.False(Slot(0).m_contributeButton.gameObject.activeSelf);
		Assert.False(Slot(1).m_contributeButton.gameObject.activeSelf);

		// Undo restores profit 30000 and soil 0.5, hides itself with no contribution left and lets
		// soil be bought again.
		Click(m_w.m_surplusContributionUndoButton);
		EngineLoop.Frame();
		Assert.Equal(30000f, Current.GetValue(WorldResources.ResourceType.Economic_Profit));
		Assert.Equal(0.5f, Target(WorldResources.ResourceType.Environment_SoilHealth), 3);
		Assert.False(m_w.m_surplusContributionUndoButton.gameObject.activeSelf);
		Assert.True(Slot(0).m_contributeButton.gameObject.activeSelf);
	}

	[Fact]
	public void UndoGivesBackTheLastContributionFirst()
	{
		Build(Global.RotundaLocation.Kenya, 1, Values(40000, 70, 60, 50, 90), Values(40000, 70, 60, 50, 90));
		ToContributions();
		// Soil costs 3000 and food 2000, leaving 35000.
		Click(Slot(0).m_contributeButton);
		EngineLoop.Frame();
		Click(Slot(1).m_contributeButton);
		EngineLoop.Frame();
		Assert.Equal(35000f, Current.GetValue(WorldResources.ResourceType.Economic_Profit));

		// Undo takes back the latest contribution at once, without a frame: first food returns to
		// 60 with 37000, then soil to 50 with 40000.
		Click(m_w.m_surplusContributionUndoButton);
		Assert.Equal(37000f, Current.GetValue(WorldResources.ResourceType.Economic_Profit));
		Assert.Equal(60f, Current.GetValue(WorldResources.ResourceType.Social_FoodProduction));
		Assert.Equal(60f, Current.GetValue(WorldResources.ResourceType.Environment_SoilHealth));
		Click(m_w.m_surplusContributionUndoButton);
		Assert.Equal(40000f, Current.GetValue(WorldResources.ResourceType.Economic_Profit));
		Assert.Equal(50f, Current.GetValue(WorldResources.ResourceType.Environment_SoilHealth));
	}

	// Food costs 2000 and soil 3000 over a reserve of 12000; soil (0.2) is the lowest stave.
	[Theory]
	[InlineData(14000f, false)]
	[InlineData(14001f, true)]
	public void ContributionsNeedMoneyAboveCostAndReserve(float profit, bool foodAffordable)
	{
		// The reserve is 12000, so food needs more than 14000 and soil more than 15000; at 14000
		// nothing is affordable, the contributions page is skipped and play goes on to
		// Walkthrough, while at 14001 only food can be bought.
		Build(Global.RotundaLocation.Kenya, 1, Values(profit, 70, 80, 20, 90), Values(profit, 70, 80, 20, 90));
		Show();
		WaitForContinue();
		Continue();
		EngineLoop.Run(1f);
		Assert.Equal(foodAffordable, m_w.m_pages[2].activeSelf);
		Assert.Equal(foodAffordable, Slot(1).m_contributeButton.gameObject.activeSelf);
		Assert.False(Slot(0).m_contributeButton.gameObject.activeSelf);
		if (!foodAffordable)
			RunUntil(() => ScreenManager.Instance.CurrentScreenType == ScreenManager.ScreenType.Walkthrough);
	}

	[Fact]
	public void FinishSavesTheResultWritesTheReportAndGoesToLanding()
	{
		// Canada stage 2 with the Kenya contribution list: buying soil moves current profit 40000
		// to 37000 and soil 50 to 60.
		Build(Global.RotundaLocation.Canada, 2, Values(30000, 60, 60, 40, 60, 60), Values(40000, 60, 60, 50, 60, 60));
		m_root.m_canadaSurplusContributionInfo = m_root.m_kenyaSurplusContributionInfo;
		ToContributions();
		Click(Slot(0).m_contributeButton);
		EngineLoop.Frame();
		Continue();
		RunUntil(() => ScreenManager.Instance.CurrentScreenType == ScreenManager.ScreenType.Landing);
		// Unity's equality reports a destroyed object as null, so the Results root has been
		// destroyed on leaving the screen.
		Assert.True(m_root == null);

		StorageManager.SaveData save = Newtonsoft.Json.JsonConvert.DeserializeObject<StorageManager.SaveData>(File.ReadAllText(SavePath));
		// Finishing writes the result into both the previous and the current slot.
		foreach (string id in new[] { WorldResources.PREVIOUS_SERIALIZATION_ID, WorldResources.CURRENT_SERIALIZATION_ID })
		{
			StorageManager.WorldResourcesData saved = save.m_locationData["Canada"].m_worldResourcesData[id];
			Assert.Equal(37000f, saved.m_economicProfit);
			Assert.Equal(60f, saved.m_environmentSoilHealth);
		}
		StorageManager.SustainabilityReportData report = save.m_reportData.m_sustainabilityReportData;
		// Stored as whole percentages: 37000 of 50000 is 74 and soil is 60; the score is the
		// lowest stave, 60, times ten, so 600.
		Assert.Equal(74, report.m_canadaBarrel[WorldResources.ResourceType.Economic_Profit]);
		Assert.Equal(60, report.m_canadaBarrel[WorldResources.ResourceType.Environment_SoilHealth]);
		Assert.Equal(9, report.m_canadaBarrel.Count);
		Assert.Equal(600, report.m_canadaSustainabilityScore);
		Assert.True(report.m_isComplete);
		// A single stage entry, marked complete, carries the same score.
		NetworkManager.StageData stage = Assert.Single(save.m_offlineClientDataOnServer.m_stageData).Value;
		Assert.True(stage.m_isStageComplete);
		Assert.Equal(600, stage.m_sustainabilityScore);
		Assert.Contains("results_completed_stage_canada_2", Log.ToString());
	}

	[Theory]
	[InlineData(Global.RotundaLocation.Kenya, 1, false, ScreenManager.ScreenType.Walkthrough)]
	[InlineData(Global.RotundaLocation.Kenya, 0, true, ScreenManager.ScreenType.Landing)]
	[InlineData(Global.RotundaLocation.India, 2, false, ScreenManager.ScreenType.Walkthrough)]
	public void FinishGoesWhereTheLocationStageAndLoginSay(Global.RotundaLocation location, int stage, bool teacherCode, ScreenManager.ScreenType next)
	{
		// Profit 10000 is below every cost plus the reserve, so one Continue from page one is
		// expected to finish the results.
		Build(location, stage, Values(10000, 50, 50, 50, 50, 50), Values(10000, 50, 50, 50, 50, 50));
		StorageManager.Instance.GetUserData().LoggedInWithValidTeacherCode = teacherCode;
		// Cleared first, so the check below sees only what finishing sets.
		WalkthroughRoot.m_screenTypeAfterWalkthrough = ScreenManager.ScreenType.None;
		Show();
		WaitForContinue();
		Continue();
		RunUntil(() => ScreenManager.Instance.CurrentScreenType == next);
		// Going to Walkthrough sets WorldMap as the screen after it; going to Landing leaves it at
		// None.
		Assert.Equal(next == ScreenManager.ScreenType.Landing ? ScreenManager.ScreenType.None : ScreenManager.ScreenType.WorldMap, WalkthroughRoot.m_screenTypeAfterWalkthrough);
		StorageManager.SustainabilityReportData report = StorageManager.Instance.GetReportData().m_sustainabilityReportData;
		// Only the played location's barrel is recorded, and none of these finishes completes the
		// report.
		Assert.Equal(location == Global.RotundaLocation.India, report.m_indiaBarrel.Count > 0);
		Assert.False(report.m_isComplete);
	}

	[Fact]
	public void LowestStaveIsTheFirstOfEqualsAndTheScoreIsItsRoundedPercentTimesTen()
	{
		// No Build here: the location and stage are set directly and a lone barrel is made with
		// Barrel.
		Game.Instance.RotundaLocation = Global.RotundaLocation.Kenya;
		Game.Instance.RotundaStage = 1;
		ResultsBarrelDiagram2D barrel = FarmScene.Part<ResultsBarrelDiagram2D>("Barrel");
		Barrel(barrel);
		barrel.gameObject.SetActive(true);
		EngineLoop.Frame();
		// A fresh WorldResources on the barrel's object holds the values the barrel reads.
		WorldResources resources = barrel.gameObject.AddComponent<WorldResources>();
		foreach (WorldResources.ResourceType type in new[] { WorldResources.ResourceType.Economic_Profit, WorldResources.ResourceType.Social_FoodProduction, WorldResources.ResourceType.Environment_Habitats })
			resources.SetValue(type, 80);
		resources.SetValue(WorldResources.ResourceType.Economic_Jobs, 45.6f);
		resources.SetValue(WorldResources.ResourceType.Environment_SoilHealth, 45.6f);
		barrel.SetFromWorldResources(resources, true, 0f);
		// Jobs and soil tie at 45.6 and the earlier stave, jobs, is taken; 45.6 rounds to 46, and
		// times ten gives 460.
		Assert.Equal(WorldResources.ResourceType.Economic_Jobs, barrel.GetFirstLowestBarrelStave().m_staveInfo.m_resourceType);
		Assert.Equal(460, barrel.SustainabilityScore);

		resources.SetValue(WorldResources.ResourceType.Economic_Jobs, 90);
		barrel.SetFromWorldResources(resources, true, 0f);
		// With jobs at 90 soil is the only lowest, and the label shows the same 460.
		Assert.Equal(WorldResources.ResourceType.Environment_SoilHealth, barrel.GetFirstLowestBarrelStave().m_staveInfo.m_resourceType);
		Assert.Equal("460", barrel.m_5StaveBarrel.m_sustainabilityBar.transform.Find("SustainabilityVariable").GetComponent<UILabel>().text);
	}
}
