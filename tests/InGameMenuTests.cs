/*
 * Drives the farm's in-game menus through a built Kenya scene: each test builds a farm with Farm,
 * presses buttons by sending their handler messages, moves a finger through Input.touchList, then
 * steps the engine loop before checking windows, money and world resources. Farm runs the caller's
 * hook first, then wires the menu parts the scene needs, and only then calls Start, so anything
 * the hook adds is in place when the scene starts. Press, Plant and Touch each end by stepping the
 * loop, so what they cause is visible to the next assertion. The static helpers are shared with
 * InGameMiniGameTests through a using static import.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class InGameMenuTests : EngineTest
{

	public InGameMenuTests() : base(true) { }

	// The running stage with the menu parts the scene wires beyond the farm: the plot menu's water
	// and soil groups, buttons with colliders, the three nutrient buttons of crop select's page 2.
	internal static FarmScene Farm(Global.RotundaLocation location = Global.RotundaLocation.Kenya, int stage = 0, Action<FarmScene> more = null)
	{
		FarmScene farm = FarmScene.Build(location, stage);
		// The hook runs before any wiring below and before Start, so tutorials, investments or
		// events it adds are read when the scene starts.
		if (more != null)
			more(farm);
		farm.Root.m_uiCamera.gameObject.AddComponent<UICamera>();
		farm.World.m_worldCamera.GetCamera.orthographicSize = 40;
		farm.Group.gameObject.AddComponent<Selectable>().m_miniGameBoundsSize = new Vector2(20, 20);
		// The mini-game tests paint at offsets of up to 3 on either side of the plot centre, which
		// is half of this 6 by 6 size.
		FarmScene.Part<NutrientsGrid>("NutrientsGrid", farm.Group).m_size = new Vector2(6, 6);
		InGameCropMenu menu = farm.Root.m_cropMenu;
		// The water button and gauge pin share one WaterGroup parent, and the soil button has its
		// own SoilGroup, so each group can be shown or hidden as a whole.
		Transform water = FarmScene.Part<Transform>("WaterGroup", menu);
		menu.m_waterButton.transform.parent = water;
		menu.m_waterGaugePin.transform.parent = water;
		menu.m_soilButton.transform.parent = FarmScene.Part<Transform>("SoilGroup", menu);
		InGameCropSelectWindow select = farm.Root.m_cropSelectWindow;
		select.m_cellTemplate.m_selectButton.gameObject.AddComponent<BoxCollider>();
		// The three slots are pressed by their index in the tests: 0 with
		// SoilNutrientsNoneClicked, 1 with Standard and 2 with Best.
		select.m_preApplyNutrientsCostLabel = new UILabel[3];
		select.m_preApplyNutrientsSelectButton = new UIImageButton[3];
		for (int i = 0; i < 3; ++i)
		{
			select.m_preApplyNutrientsCostLabel[i] = FarmScene.Part<UILabel>("Cost" + i, select.m_page02.transform);
			select.m_preApplyNutrientsSelectButton[i] = FarmScene.Part<UIImageButton>("Select" + i, select.m_page02.transform);
			select.m_preApplyNutrientsSelectButton[i].gameObject.AddComponent<BoxCollider>();
		}
		InGameMarketAccessToolBar market = farm.Root.m_marketAccessToolBar;
		// The market tool bar's m_toolBarButton is set by field name to a UIImageButton added on
		// the object of its market access button, so the tab and that button are one object.
		FarmScene.Set(market, "m_toolBarButton", ((Component)FarmScene.Get(market, "m_marketAccessButton")).gameObject.AddComponent<UIImageButton>());
		// Start comes after all the wiring, and the touch list is cleared afterwards so each test
		// begins with no finger down.
		farm.Start();
		Input.touchList.Clear();
		return farm;
	}

	// What the scene's button does: sends its handler, with the button, to the window.
	internal static void Press(Component window, string handler, Component button = null)
	{
		// With no button given, the handler is sent with a null argument, as for close and
		// continue handlers that the tests press without a sender.
		window.gameObject.SendMessage(handler, button == null ? null : button.gameObject);
		EngineLoop.Frame();
	}

	// Plants the plot through its menu and crop select, with no nutrients.
	internal static void Plant(FarmScene farm, int cell)
	{
		Press(farm.Group.CropMenu, "PlantCropClicked", farm.Group.CropMenu.m_plantButton);
		InGameCropSelectWindow select = farm.Root.m_cropSelectWindow;
		Press(select, "CropSelected", select.GetSelectButton(cell));
		// Page 2 shows up only on stages that offer nutrient practices; when it does, the plot is
		// planted with no nutrients.
		if (select.m_page02.activeSelf)
			Press(select, "SoilNutrientsNoneClicked", select.m_preApplyNutrientsSelectButton[0]);
		// Planting is not counted as done until the group itself reports GrowingCrops, however
		// many steps that takes.
		RunUntil(() => farm.Group.CurrentState == WorldObjectGroup.State.GrowingCrops);
	}

	// One finger on the screen, as InputManager reads it; null lifts it.
	internal static void Touch(Vector2? at, TouchPhase phase = TouchPhase.Began)
	{
		// The list is cleared first, so each call leaves exactly one touch or none.
		Input.touchList.Clear();
		if (at != null)
			Input.touchList.Add(new UnityEngine.Touch { fingerId = 1, position = at.Value, phase = phase });
		EngineLoop.Frame();
	}

	/// <summary>
	/// Screen.width and Screen.height are ints, so this is integer division: a 1024 by 768 screen
	/// gives (512, 384), and an odd width drops the half pixel.
	/// </summary>
	internal static readonly Vector2 Centre = new Vector2(Screen.width / 2, Screen.height / 2);

	internal static float Money { get { return InGameWorld.Instance.m_worldResources.GetValue(WorldResources.ResourceType.Economic_Profit); } }

	[Fact]
	public void PlotMenuFollowsItsPlotAndItsButtonsAct()
	{
		FarmScene farm = Farm();
		InGameCropMenu menu = farm.Group.CropMenu;
		// One frame is stepped so the menu has laid out its header and buttons before they are
		// read.
		EngineLoop.Frame();
		Assert.Equal("Plant Crop", menu.m_headerLabel.text);
		Assert.True(menu.m_plantButton.gameObject.activeSelf);
		Assert.False(menu.m_harvestButton.gameObject.activeSelf);
		Vector3 at = menu.transform.position;
		// Moving the plot 10 units along x and stepping a frame checks that the menu moves with
		// it.
		farm.Group.transform.position += new Vector3(10, 0, 0);
		EngineLoop.Frame();
		Assert.NotEqual(at, menu.transform.position);

		Press(menu, "PlantCropClicked", menu.m_plantButton);
		InGameCropSelectWindow select = farm.Root.m_cropSelectWindow;
		Assert.True(select.gameObject.activeSelf);
		// Card 0 is Beans, as the header asserted after one second of growth shows.
		Press(select, "CropSelected", select.GetSelectButton(0));
		EngineLoop.Run(1);
		Assert.Equal("Beans", menu.m_headerLabel.text);
		Assert.True(menu.m_progressSprite.fillAmount > 0);
		Assert.False(menu.m_plantButton.gameObject.activeSelf);

		Press(menu, "WaterCropClicked", menu.m_waterButton);
		Assert.True(farm.Root.m_cropMiniGameWater.gameObject.activeSelf);
	}

	[Fact]
	public void CropSelectShowsCardsChargesSeedAndOffersPractices()
	{
		FarmScene farm = Farm(Global.RotundaLocation.Kenya, 1);
		InGameCropSelectWindow select = farm.Root.m_cropSelectWindow;
		// The same press as Press, sent directly, with one frame stepped after it.
		farm.Group.CropMenu.SendMessage("PlantCropClicked", farm.Group.CropMenu.m_plantButton.gameObject);
		EngineLoop.Frame();
		InGameCropSelectWindowCell[] cells = select.GetComponentsInChildren<InGameCropSelectWindowCell>();
		Assert.Equal(new[] { "Beans", "Maize", "Sugar Cane" }, Array.ConvertAll(cells, c => c.m_headerLabel.text));
		Assert.Equal(Global.ToMoneyString(400), cells[0].m_costLabel.text);
		// Time is stopped while crop select is open.
		Assert.Equal(0f, InGameWorld.TimeScale);

		float before = Money;
		// Card 1, Maize, is paid for as soon as it is picked, 600 less, before any nutrient
		// choice.
		Press(select, "CropSelected", select.GetSelectButton(1));
		Assert.Equal(before - 600, Money);
		EngineLoop.Run(1);
		Assert.True(select.m_page02.activeSelf);
		// Slot 1 (Standard) costs 200 and slot 2 (Best) costs 400 on this stage.
		Assert.Equal(Global.ToMoneyString(200), select.m_preApplyNutrientsCostLabel[1].text);
		Assert.Equal(Global.ToMoneyString(400), select.m_preApplyNutrientsCostLabel[2].text);
		Press(select, "SoilNutrientsNoneClicked", select.m_preApplyNutrientsSelectButton[0]);
		EngineLoop.Run(1);
		Assert.False(select.gameObject.activeSelf);
		Assert.Equal(WorldObjectGroup.State.GrowingCrops, farm.Group.CurrentState);
	}

	[Fact]
	public void ClosingCropSelectOnThePracticesPageGivesTheSeedBack()
	{
		FarmScene farm = Farm(Global.RotundaLocation.Kenya, 1);
		InGameCropSelectWindow select = farm.Root.m_cropSelectWindow;
		Press(farm.Group.CropMenu, "PlantCropClicked", farm.Group.CropMenu.m_plantButton);
		float before = Money;
		Press(select, "CropSelected", select.GetSelectButton(1));
		Assert.True(select.m_page02.activeSelf);
		// Closing on page 2 refunds the 600 already charged for the seed, and the plot stays Idle.
		Press(select, "CloseButtonPressed");
		Assert.Equal(before, Money);
		Assert.Equal(WorldObjectGroup.State.Idle, farm.Group.CurrentState);
	}

	[Fact]
	public void WaterGameDrawsTheTankIntoThePlotAndClosesOnATapOutside()
	{
		FarmScene farm = Farm();
		Plant(farm, 0);
		Press(farm.Group.CropMenu, "WaterCropClicked", farm.Group.CropMenu.m_waterButton);
		InGameCropMiniGameWater water = farm.Root.m_cropMiniGameWater;
		EngineLoop.Run(2);
		// The use rate is set after the game has opened, and the tank check below expects exactly
		// this amount.
		farm.Root.m_stageAsset.m_waterUseRate = 5;
		float tank = InGameWorld.Instance.WaterAmount, plot = farm.Group.GetResource(WorldObjectResources.ResourceType.Water);
		Touch(Centre);
		// One Began and 30 Moved touches on the screen centre draw water from the tank into the
		// plot.
		for (int i = 0; i < 30; ++i)
			Touch(Centre, TouchPhase.Moved);
		// Precision 0 compares the two values rounded to whole units.
		Assert.Equal(tank - 5, InGameWorld.Instance.WaterAmount, 0);
		Assert.True(farm.Group.GetResource(WorldObjectResources.ResourceType.Water) > plot + 3);
		// Lift, then tap the bottom left screen corner at (0, 0) and lift again; that tap outside
		// closes the game.
		Touch(null);
		Touch(Vector2.zero);
		Touch(null);
		EngineLoop.Run(1);
		Assert.False(water.gameObject.activeSelf);
	}

	// The main tutorial as the scene holds it: a root with a window per stage and a finish button.
	static void MainTutorial(FarmScene farm)
	{
		InGameTutorialManager.Tutorial t = new InGameTutorialManager.Tutorial { m_tutorialType = InGameTutorialManager.TutorialType.Tutorial01_MainTutorial };
		t.m_root = FarmScene.Part<Transform>("Tutorial01", farm.Root.m_tutorialManager).gameObject;
		// There is one stage per value below Tutorial01_Stages.Num, each with its own Stage child
		// under the tutorial root.
		t.m_stages = new InGameTutorialManager.TutorialStage[(int)InGameTutorialManager.Tutorial01_Stages.Num];
		for (int i = 0; i < t.m_stages.Length; ++i)
			t.m_stages[i] = new InGameTutorialManager.TutorialStage { m_root = FarmScene.Part<Transform>("Stage" + i, t.m_root.transform).gameObject };
		// The manager's list is replaced, so the main tutorial is the only one it knows.
		farm.Root.m_tutorialManager.m_tutorials = new[] { t };
		// Hands the tutorial this farm's plot as the crop group it focuses.
		farm.Location.m_tutorialCropGroup01 = farm.Group;
	}

	[Fact]
	public void MainTutorialFocusesOneObjectPerStageAndItsFinishButtonEndsIt()
	{
		FarmScene farm = Farm(Global.RotundaLocation.Kenya, 0, MainTutorial);
		InGameTutorialManager tutorials = farm.Root.m_tutorialManager;
		Assert.True(tutorials.IsTutorialActive);
		Assert.Same(farm.Root.gameObject, InGameTutorialManager.FocusNode);
		// Explaining the barrel moves the focus from the root to the plot.
		Press(tutorials, "Tutorial01ExplainBarrelButtonClicked", tutorials);
		Assert.Same(farm.Group.gameObject, InGameTutorialManager.FocusNode);
		InGameWorld.Instance.SelectWorldObject(farm.Group);
		EngineLoop.Frame();
		InGameCropMenu menu = farm.Group.CropMenu;
		Assert.Same(menu.m_plantButton.gameObject, InGameTutorialManager.FocusNode);

		// Only the focus node answers: the water button is ignored, the plant button opens crop select.
		InGameCropSelectWindow select = farm.Root.m_cropSelectWindow;
		// The plant handler sent with the water button as its sender does nothing, because only
		// the focus node answers.
		Press(menu, "PlantCropClicked", menu.m_waterButton);
		Assert.False(select.gameObject.activeSelf);
		Press(menu, "PlantCropClicked", menu.m_plantButton);
		EngineLoop.Frame();
		Assert.Same(select.GetSelectButton(0).gameObject, InGameTutorialManager.FocusNode);
		float money = Money;
		// Card 1 is not the focus, so picking it neither charges money nor plants; card 0 then
		// plants.
		Press(select, "CropSelected", select.GetSelectButton(1));
		Assert.Equal(money, Money);
		Press(select, "CropSelected", select.GetSelectButton(0));
		// While the tutorial runs, the planted plot grows at a local time scale of 2.
		RunUntil(() => farm.Group.LocalTimeScale == 2f);

		Press(tutorials, "Tutorial01FinishButtonClicked", tutorials);
		Assert.False(tutorials.IsTutorialActive);
		Assert.Null(InGameTutorialManager.FocusNode);
		// Finishing puts the plot back to a time scale of 1, marks the tutorial seen in storage,
		// and stops it from being started again.
		Assert.Equal(1f, farm.Group.LocalTimeScale);
		Assert.True(StorageManager.Instance.GetTutorialData().GetSeenTutorial("Tutorial01_MainTutorial"));
		Assert.False(tutorials.StartTutorial(InGameTutorialManager.TutorialType.Tutorial01_MainTutorial));
	}

	[Fact]
	public void ATutorialWhoseStageCannotStartEndsAndLeavesThePlotsTappable()
	{
		// The hook clears the tutorial's crop group after MainTutorial has set it, so the tutorial
		// cannot start its stage.
		FarmScene farm = Farm(Global.RotundaLocation.Kenya, 0, f => { MainTutorial(f); f.Location.m_tutorialCropGroup01 = null; });
		Assert.False(farm.Root.m_tutorialManager.IsTutorialActive);
		Assert.Null(InGameTutorialManager.FocusNode);
	}

	// An investment as the location scene holds it: a selectable world object with its effects.
	static Investment AddInvestment(FarmScene farm, string name, int cost, float effect)
	{
		Investment investment = FarmScene.Part<Investment>(name, farm.Location);
		// The investment is also a selectable world object of type Investment, which the confirm
		// window's ShowWindow takes.
		investment.gameObject.AddComponent<WorldObject>().m_worldObjectType = WorldObject.WorldObjectType.Investment;
		FarmScene.Part<MeshRenderer>("Model", investment);
		investment.m_cost = cost;
		investment.m_headerString = name;
		// The pre-purchase material is made with a null shader.
		investment.m_prePurchaseMaterial = new Material((Shader)null);
		investment.m_recommendationEffects = new[] { new WorldResources.TypeValuePair { m_type = WorldResources.ResourceType.Environment_Habitats, m_value = effect } };
		// Recommendation and immediate effects are the same array, so the habitats value the tool
		// bar rates is exactly what buying adds.
		investment.m_immediateEffects = investment.m_recommendationEffects;
		return investment;
	}

	// A row of effect bubbles as the scene wires them: each with its root and sprites.
	internal static T[] Icons<T>(Component owner, int count) where T : new()
	{
		T[] icons = new T[count];
		for (int i = 0; i < count; ++i)
		{
			icons[i] = new T();
			// Fills public fields by type: each GameObject field gets the Icon child for index i,
			// and each UISprite or UILabel field gets that component added on a widget child named
			// after the field; fields of any other type keep their defaults.
			foreach (System.Reflection.FieldInfo f in typeof(T).GetFields())
				if (f.FieldType == typeof(GameObject))
					f.SetValue(icons[i], FarmScene.Part<Transform>("Icon" + i, owner).gameObject);
				else if (f.FieldType == typeof(UISprite) || f.FieldType == typeof(UILabel))
					f.SetValue(icons[i], FarmScene.Part<UIWidget>(f.Name, owner).gameObject.AddComponent(f.FieldType));
		}
		return icons;
	}

	[Fact]
	public void InvestmentToolBarOffersTheBestAndTheConfirmWindowBuysIt()
	{
		Investment small = null, big = null, dear = null;
		FarmScene farm = Farm(Global.RotundaLocation.Kenya, 1, f =>
		{
			// Three icon slots for the marker and each tool bar button, three for the confirm
			// window's page 1 and four for its page 2.
			f.Location.m_investmentMarker.m_resourceIcons = Icons<InGameInvestmentMarker.InvestmentResourceIcon>(f.Location.m_investmentMarker, 3);
			f.Root.m_investmentToolBar.m_buttonTemplate.m_icons = Icons<InGameInvestmentToolBarButton.InvestmentResourceIcon>(f.Root.m_investmentToolBar.m_buttonTemplate, 3);
			f.Root.m_investmentConfirmWindow.m_page01ResourceIcons = Icons<InGameInvestmentConfirmWindow.InvestmentResourceIcon>(f.Root.m_investmentConfirmWindow, 3);
			f.Root.m_investmentConfirmWindow.m_page02ResourceIcons = Icons<InGameInvestmentConfirmWindow.InvestmentResourceIcon>(f.Root.m_investmentConfirmWindow, 4);
			small = AddInvestment(f, "Small", 1000, 5);
			big = AddInvestment(f, "Big", 2000, 40);
			dear = AddInvestment(f, "Dear", 50000, 90);
		});
		InGameInvestmentToolBar bar = farm.Root.m_investmentToolBar;
		// No button is offered in the first 29 seconds; one shows up within 5 more.
		EngineLoop.Run(29);
		Assert.False(bar.m_buttonTemplate.gameObject.activeSelf);
		RunUntil(() => bar.m_buttonTemplate.gameObject.activeSelf, 5);
		// The first offer is Big (cost 2000, habitats 40), not the 50000 Dear nor the weaker
		// Small.
		Assert.Same(big, bar.m_buttonTemplate.Investment);
		EngineLoop.Run(3.5f);
		InGameInvestmentToolBarButton[] buttons = bar.GetComponentsInChildren<InGameInvestmentToolBarButton>();
		// After 3.5 more seconds exactly two buttons exist, Big then Small, and Dear is not among
		// them.
		Assert.Equal(new[] { big, small }, buttons.Select(b => b.Investment));

		InGameInvestmentConfirmWindow confirm = farm.Root.m_investmentConfirmWindow;
		Press(bar.m_buttonTemplate, "ButtonClicked", bar.m_buttonTemplate);
		Assert.True(confirm.gameObject.activeSelf);
		Assert.Equal("Big", confirm.m_investmentNameLabel.text);
		Assert.True(confirm.m_yesButton.gameObject.activeSelf);
		Press(confirm, "YesButtonClicked", confirm.m_yesButton);
		EngineLoop.Run(1);
		Assert.True(confirm.Page2.activeSelf);
		float money = Money, habitats = InGameWorld.Instance.m_worldResources.GetValue(WorldResources.ResourceType.Environment_Habitats);
		// The purchase is applied on closing page 2: Big is owned, money falls by its cost of 2000
		// and habitats rise by its 40.
		Press(confirm, "CloseButtonClicked", confirm.m_closeButton);
		Assert.True(big.IsPurchased);
		Assert.Equal(money - 2000, Money);
		Assert.Equal(habitats + 40, InGameWorld.Instance.m_worldResources.GetValue(WorldResources.ResourceType.Environment_Habitats));
		EngineLoop.Run(1);

		// No cancels; an unaffordable one shows only OK and the funds message.
		confirm.ShowWindow(true, small.GetComponent<WorldObject>());
		Press(confirm, "NoButtonClicked", confirm.m_noButton);
		EngineLoop.Run(1);
		Assert.False(small.IsPurchased);
		// Dear is shown with only OK and the insufficient funds label, and OK closes without
		// buying.
		confirm.ShowWindow(true, dear.GetComponent<WorldObject>());
		Assert.False(confirm.m_yesButton.gameObject.activeSelf);
		Assert.True(confirm.m_okButton.gameObject.activeSelf && confirm.m_insufficientFundsLabel.gameObject.activeSelf);
		Press(confirm, "OkButtonClicked", confirm.m_okButton);
		EngineLoop.Run(1);
		Assert.False(dear.IsPurchased);
		Assert.False(confirm.gameObject.activeSelf);
	}

	[Fact]
	public void MarketTabRerollsPricesAndSellAllPaysTheBuyersPrice()
	{
		FarmScene farm = Farm(Global.RotundaLocation.Kenya, 3);
		Plant(farm, 0);
		// The plot is planted with Beans on stage 3, grown and harvested so the market has stock
		// to sell.
		RunUntil(() => farm.Group.IsReadyToHarvestCrop(), 60);
		Press(farm.Group.CropMenu, "HarvestCropClicked", farm.Group.CropMenu.m_harvestButton);
		RunUntil(() => farm.Root.HasHarvestedCrops(), 20);
		InGameMarketAccessWindow window = farm.Root.m_marketAccessWindow;
		InGameMarketAccessToolBarButton tab = (InGameMarketAccessToolBarButton)FarmScene.Get(farm.Root.m_marketAccessToolBar, "m_marketAccessButton");
		RunUntil(() => tab.gameObject.activeSelf, 40);
		float price = window.CropReturn[Crop.CropType.Beans];
		// Thirty seconds later the Beans price has changed, so the price is read again just before
		// selling.
		EngineLoop.Run(30);
		Assert.NotEqual(price, window.CropReturn[Crop.CropType.Beans]);
		price = window.CropReturn[Crop.CropType.Beans];

		Press(tab, "ButtonClicked", tab);
		Assert.True(window.gameObject.activeSelf);
		// The buyer is the contact view whose crop type is Beans.
		InGameMarketAccessContactView buyer = window.GetComponentsInChildren<InGameMarketAccessContactView>().First(c => c.MarketContactInfo.m_cropType == Crop.CropType.Beans);
		List<Crop> crops = (List<Crop>)FarmScene.Get(farm.Root, "m_harvestedCrops");
		// Selling pays each harvested crop's ProducedProfit times the buyer's current Beans price.
		float expected = Money + crops.Sum(c => c.ProducedProfit * price);
		Press(buyer, "SellButtonClicked", buyer);
		EngineLoop.Run(3);
		Assert.Equal(expected, Money, 0);
		Assert.True(window.m_thankYouRoot.activeSelf);
	}

	[Fact]
	public void RandomEventShowsTheStagesEventAndTheRotationNoticeLeadsToCropSelect()
	{
		RandomEvent.RandomEventInfo hail = new RandomEvent.RandomEventInfo { m_eventType = RandomEvent.EventType.Hail, m_title = "Hail" };
		RandomEvent.RandomEventInfo disease = new RandomEvent.RandomEventInfo { m_eventType = RandomEvent.EventType.CropDisease, m_title = "Cane Disease",
			m_damagePercentage = 50, m_affectsOneCrop = true, m_affectedCrop = Crop.CropType.SugarCane };
		// The window's private m_randomEvents list is replaced by field name with these two events
		// before the scene starts.
		FarmScene farm = Farm(Global.RotundaLocation.Kenya, 2, f => FarmScene.Set(f.Root.m_randomEventWindow, "m_randomEvents", new[] { hail, disease }));
		InGameRandomEventWindow window = farm.Root.m_randomEventWindow;
		// Card 2 is Sugar Cane, and the window then shows the disease entry rather than the hail.
		Plant(farm, 2);
		RunUntil(() => window.gameObject.activeSelf, 40);
		Assert.Equal("Cane Disease", ((UILabel)FarmScene.Get(window, "m_headerLabel")).text);
		Press(window, "ContinueClicked");
		RunUntil(() => farm.Group.IsReadyToHarvestCrop(), 60);
		Press(farm.Group.CropMenu, "HarvestCropClicked", farm.Group.CropMenu.m_harvestButton);
		RunUntil(() => farm.Group.IsReadyToPlantCrop(), 20);

		// Planting again after the harvest shows the window's page 2 notice first, and crop select
		// opens only after Continue.
		Press(farm.Group.CropMenu, "PlantCropClicked", farm.Group.CropMenu.m_plantButton);
		EngineLoop.Run(1);
		Assert.True(((GameObject)FarmScene.Get(window, "m_page2")).activeSelf);
		Assert.False(farm.Root.m_cropSelectWindow.gameObject.activeSelf);
		Press(window, "ContinueClicked");
		Assert.True(farm.Root.m_cropSelectWindow.gameObject.activeSelf);
	}
}
