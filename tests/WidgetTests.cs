/*
 * Runs the game's UI widgets (modal windows, number tallies, progress bars, pie charts, input
 * hints and link buttons) inside the test engine and checks what they show as frames pass. Each
 * builder creates an inactive object, attaches the parts the widget's fields point at and only
 * then activates it, so the widget starts up with its references already set. Time moves only
 * through EngineLoop.Frame, EngineLoop.Run and RunUntil, so each assertion is tied to a known
 * amount of elapsed time.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class WidgetTests : EngineTest
{
	// A hidden window as a scene holds it: a panel, a button with a collider, at its resting place.
	static Window MakeWindow(string name)
	{
		GameObject go = Inactive(name);
		go.transform.localPosition = new Vector3(30f, 40f, 0f);
		go.AddComponent<UIPanel>();
		// The button is turned on while its parent is still off, so it comes up active with the
		// window. Its collider is what HideWindow is later expected to disable.
		Inactive("Button", go.transform).AddComponent<BoxCollider>().gameObject.SetActive(true);
		Window window = go.AddComponent<Window>();
		// Activating the object makes the window hide itself, so it starts inactive and at alpha
		// 0, as the first test asserts.
		go.SetActive(true);
		return window;
	}

	/// <summary>
	/// GameObject.Find returns only active objects, so this is null until a modal show has created
	/// the layer. After a hide the layer stays findable, with alpha 0 and its collider off.
	/// </summary>
	static GameObject Backdrop { get { return GameObject.Find("DarknessLayer"); } }

	// What the action writes to the console (the engine's log, OpenURL).
	internal static string Printed(Action action)
	{
		TextWriter old = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			action();
		}
		finally
		{
			// Restoring in finally keeps a throwing action from leaving the console redirected for
			// later tests.
			Console.SetOut(old);
		}
		return output.ToString();
	}

	[Fact]
	public void ModalWindowSlidesInOverTheBackdropAndHidesAgain()
	{
		Window window = MakeWindow("Window");
		UIPanel panel = window.GetComponent<UIPanel>();
		Assert.False(window.gameObject.activeSelf);
		Assert.Equal(0f, panel.alpha);

		window.ShowWindow(true);
		Assert.True(Window.ModalWindowsActive);
		// The window starts 50 units below its resting y of 40 and is pushed to z -100. After 0.6
		// seconds it has slid back up to y 40.
		Assert.Equal(new Vector3(30f, -10f, -100f), window.transform.localPosition);
		EngineLoop.Frame();
		// After one frame the fade is only part way, so alpha lies strictly between 0 and 1.
		Assert.InRange(panel.alpha, 0.01f, 0.99f);
		EngineLoop.Run(0.6f);
		Assert.Equal(new Vector3(30f, 40f, -100f), window.transform.localPosition);
		Assert.Equal(1f, panel.alpha);
		Assert.Equal(20, panel.sortingOrder);
		// The shown backdrop is half dark, and its enabled collider takes clicks that would
		// otherwise reach what lies under the modal.
		Assert.Equal(0.5f, Backdrop.GetComponent<UITexture>().alpha);
		Assert.True(Backdrop.GetComponent<BoxCollider>().enabled);

		window.HideWindow();
		Assert.False(Window.ModalWindowsActive);
		// The collider is disabled as soon as HideWindow is called, before the fade-out has run.
		Assert.False(window.GetComponentInChildren<BoxCollider>(true).enabled);
		EngineLoop.Run(0.6f);
		Assert.False(window.gameObject.activeSelf);
		Assert.Equal(0f, panel.alpha);
		Assert.Equal(0f, Backdrop.GetComponent<UITexture>().alpha);
		Assert.False(Backdrop.GetComponent<BoxCollider>().enabled);
	}

	[Fact]
	public void NestedWindowsStackOnceEachAndForceCloseEmptiesTheStack()
	{
		Window a = MakeWindow("A");
		Window b = MakeWindow("B");
		a.ShowWindow(true);
		b.ShowWindow(true);
		Assert.Equal(20, b.GetComponent<UIPanel>().sortingOrder);
		// Each window lower in the stack sits 10 sorting steps and 100 z units further back: B is
		// on top at order 20, A below it at 30 and z -200.
		Assert.Equal(30, a.GetComponent<UIPanel>().sortingOrder);
		Assert.Equal(-200f, a.zDepth);

		// Showing A again moves it to the top rather than stacking it twice.
		a.ShowWindow(true);
		Assert.Equal(20, a.GetComponent<UIPanel>().sortingOrder);
		a.HideWindow();
		// Had A been stacked twice, B would not be back on top at order 20 after one hide.
		Assert.True(Window.ModalWindowsActive);
		Assert.Equal(20, b.GetComponent<UIPanel>().sortingOrder);

		a.ShowWindow(true);
		EngineLoop.Run(0.6f);
		Window.ForceCloseAllWindows();
		Assert.False(Window.ModalWindowsActive);
		Assert.False(a.gameObject.activeSelf);
		Assert.False(b.gameObject.activeSelf);
		Assert.False(Backdrop.GetComponent<BoxCollider>().enabled);
	}

	[Fact]
	public void DestroyingAnotherWindowLeavesTheOpenOneToCloseTheBackdrop()
	{
		Window open = MakeWindow("Open");
		Window other = MakeWindow("Other");
		open.ShowWindow(true);
		UnityEngine.Object.Destroy(other.gameObject);
		// Destroy takes effect at the end of the frame, so a frame is run before checking that the
		// open window still holds the stack.
		EngineLoop.Frame();
		Assert.True(Window.ModalWindowsActive);
		open.HideWindow();
		Assert.False(Backdrop.GetComponent<BoxCollider>().enabled);
	}

	[Fact]
	public void NonModalShowLeavesTheStackAlone()
	{
		Window window = MakeWindow("Window");
		window.ShowWindow(false);
		Assert.False(Window.ModalWindowsActive);
		Assert.Null(Backdrop);
		EngineLoop.Run(0.6f);
		Assert.Equal(1f, window.GetComponent<UIPanel>().alpha);
	}

	static NumberTally MakeTally(bool money, bool noCommas)
	{
		GameObject go = Inactive("Money");
		NumberTally tally = go.AddComponent<NumberTally>();
		// The prefix and postfix wrap the text so the tests can see the whole formatted string,
		// including the dollar sign that money adds.
		tally.m_isMoney = money;
		tally.m_noCommas = noCommas;
		tally.m_prefix = "<";
		tally.m_postfix = ">";
		go.SetActive(true);
		return tally;
	}

	[Fact]
	public void MoneyLabelCountsUpToTheNewValue()
	{
		NumberTally tally = MakeTally(true, false);
		UILabel label = tally.GetComponent<UILabel>();
		Assert.Equal("<$0>", label.text);

		tally.SetValue(1234567, false);
		EngineLoop.Run(0.2f);
		Assert.False(tally.IsFinished);
		// After 0.2 seconds the label shows an in-between count, neither the old value nor the new
		// one.
		Assert.NotEqual("<$0>", label.text);
		Assert.NotEqual("<$1,234,567>", label.text);
		RunUntil(() => tally.IsFinished, 3f);
		Assert.Equal("<$1,234,567>", label.text);
	}

	[Theory]
	[InlineData(false, false, "<1,234,567>")]
	[InlineData(false, true, "<1234567>")]
	public void ASnappedTallyShowsTheValueAtOnceInItsFormat(bool money, bool noCommas, string shown)
	{
		NumberTally tally = MakeTally(money, noCommas);
		// Snapping writes the final text at once, with no frames run. The noCommas flag drops the
		// thousands separators.
		tally.SetValue(1234567, true);
		Assert.True(tally.IsFinished);
		Assert.Equal(shown, tally.GetComponent<UILabel>().text);
	}

	static ProgressBar MakeBar(ProgressBar.OrientationType orientation)
	{
		GameObject go = Inactive("Bar");
		UISprite fill = Add<UISprite>("Fill", go.transform);
		fill.width = 200;
		fill.height = 200;
		// The left and right borders add up to 20, the shortest fill length. At a value of 0.5 the
		// fill is 20 plus half of the remaining 180, which gives 110.
		fill.border = new Vector4(10f, 10f, 10f, 10f);
		ProgressBar bar = go.AddComponent<ProgressBar>();
		bar.m_fillSprite = fill;
		bar.m_orientationType = orientation;
		go.SetActive(true);
		EngineLoop.Frame();
		return bar;
	}

	[Fact]
	public void ProgressBarFillsBetweenItsBorders()
	{
		ProgressBar bar = MakeBar(ProgressBar.OrientationType.Horizontal);
		Assert.Equal(20, bar.m_fillSprite.width);

		bar.SetValue(0.5f, false);
		EngineLoop.Run(0.5f);
		Assert.InRange(bar.m_fillSprite.width, 21, 109);
		// The eased value nears its target from below and the width is truncated, so it may stop a pixel short.
		EngineLoop.Run(10f);
		Assert.InRange(bar.m_fillSprite.width, 109, 110);
		bar.SetValue(3f, false);
		EngineLoop.Run(10f);
		// A value of 3 still ends at most at the full 200, so values above 1 are held at full
		// length.
		Assert.InRange(bar.m_fillSprite.width, 199, 200);
	}

	[Fact]
	public void SnappedVerticalBarJumpsToItsLength()
	{
		ProgressBar bar = MakeBar(ProgressBar.OrientationType.Vertical);
		Assert.Equal(20, bar.m_fillSprite.height);
		bar.SetValue(0.5f, true);
		EngineLoop.Frame();
		Assert.Equal(110, bar.m_fillSprite.height);
		// A vertical bar changes only its height and leaves the width at 200.
		Assert.Equal(200, bar.m_fillSprite.width);
	}

	[Fact]
	public void PieChartFollowsItsSlidersAndStatsShowThePercentages()
	{
		GameObject go = Inactive("Pie");
		go.AddComponent<UIPanel>();
		PieChart pie = go.AddComponent<PieChart>();
		pie.m_slices = new PieChart.Slice[3];
		pie.m_sliders = new PieChart.Slider[3];
		for (int i = 0; i < 3; i++)
		{
			pie.m_slices[i] = new PieChart.Slice { m_sprite = Add<UISprite>("Slice" + i, go.transform) };
			pie.m_sliders[i] = new PieChart.Slider { m_slider = Add<UISlider>("Slider" + i, go.transform), m_percentageLabel = Add<UILabel>("Label" + i, go.transform) };
		}
		go.SetActive(true);

		pie.Show(0f);
		pie.UseValuesFromSliders = true;
		pie.SmoothDampingTime = 0.05f;
		EngineLoop.Run(1f);
		// With the three sliders untouched, each slice holds a third, shown with one decimal
		// place.
		Assert.Equal("33.3%", pie.m_sliders[2].m_percentageLabel.text);
		// The settling that follows Show does not count as a change, until a slider is moved.
		Assert.False(pie.HasChangedSinceShown);

		// The first slider all the way up: the first slice takes half, the other two a quarter each.
		pie.m_sliders[0].m_slider.value = 1f;
		RunUntil(() => pie.m_sliders[0].m_percentageLabel.text == "50.0%", 3f);
		Assert.True(pie.HasChangedSinceShown);
		Assert.Equal("25.0%", pie.m_sliders[1].m_percentageLabel.text);
		// Unity reports Euler angles in the range 0 to 360, so a rotation of -90 reads as 270 and
		// has 360 taken off. A precision of 0 compares whole degrees.
		Assert.Equal(-90f, pie.m_slices[0].m_sprite.transform.localRotation.eulerAngles.z - 360f, 0);
		// Slice 1 starts 180 degrees after slice 0, which matches slice 0 covering half the
		// circle.
		Assert.Equal(90f, pie.m_slices[1].m_sprite.transform.localRotation.eulerAngles.z, 0);

		PieChartStats stats = Inactive("Stats").AddComponent<PieChartStats>();
		stats.m_titleLabel = Add<UILabel>("Title", stats.transform);
		stats.m_percentageLabel = new UILabel[] { Add<UILabel>("P0", stats.transform), Add<UILabel>("P1", stats.transform) };
		stats.gameObject.SetActive(true);
		stats.Setup("Your land", new float[] { pie.Percentage(0), pie.Percentage(1) });
		Assert.Equal("Your land", stats.m_titleLabel.text);
		Assert.Equal("50.0%", stats.m_percentageLabel[0].text);
		Assert.Equal("25.0%", stats.m_percentageLabel[1].text);
	}

	[Fact]
	public void InputShowsItsHintWhileShortAndItsColourWhileSelected()
	{
		GameObject go = Inactive("Input");
		UIInput input = go.AddComponent<UIInput>();
		input.label = Add<UILabel>("Label", go.transform);
		input.label.width = 80;
		UIInputHintLabel hint = go.AddComponent<UIInputHintLabel>();
		hint.m_hintLabel = Add<UILabel>("Hint", go.transform);
		UIInputSelectionIndicator indicator = go.AddComponent<UIInputSelectionIndicator>();
		indicator.m_target = Add<UISprite>("Frame", go.transform);
		indicator.m_selectedColor = Color.yellow;
		go.SetActive(true);
		EngineLoop.Frame();

		hint.HintLength = 4;
		// The hint shows one dash for each character still missing: 4 while empty, 2 after "ab",
		// and none once the length is reached.
		Assert.Equal("----", hint.m_hintLabel.text);
		input.value = "ab";
		Assert.Equal("--", hint.m_hintLabel.text);
		// The hint is moved to x 80, the label's width, so it follows the typed text.
		Assert.Equal(new Vector3(80f, 10f, 0f), hint.m_hintLabel.transform.localPosition);
		input.value = "abcd";
		Assert.Equal("", hint.m_hintLabel.text);

		UICamera.selectedObject = go;
		Assert.Equal(Color.yellow, indicator.m_target.color);
		UICamera.selectedObject = null;
		// When the input is not selected the frame goes back to white.
		Assert.Equal(Color.white, indicator.m_target.color);
	}

	[Theory]
	[InlineData(OpenURLButton.URLType.LegalTerms, "[OpenURL] http://www.program-home.example/wp-content/uploads/2019/08/FinalLegal_Notice.pdf")]
	[InlineData(OpenURLButton.URLType.None, "")]
	public void LinkButtonOpensTheAddressOfItsType(OpenURLButton.URLType type, string printed)
	{
		OpenURLButton button = Add<OpenURLButton>("Link");
		button.m_urlType = type;
		// Trim drops the newline that the printed line ends with. Type None prints nothing at all.
		Assert.Equal(printed, Printed(() => Click(button)).Trim());
	}
}
