/*
 * Tests small engine utilities: a state machine driven through a logging state, clamped and timed
 * properties, the QuadBez, CubicBez and CRSpline curves, string and list helpers, the JSON and
 * BSON sample scripts, and a debug option that flips a static world-map flag. The last test
 * changes static state and restores it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DustinHorne.Json.Examples;
using Holoville.HOTween;
using UnityEngine;
using Xunit;

public class UtilityTests : EngineTest
{
	// A state that logs its calls and refuses to change to the state named in m_refuse.
	class LogState : State
	{
		public List<string> m_log;
		public string m_refuse;

		public LogState(string name, StateMachine machine, List<string> log) : base(name, machine)
		{
			m_log = log;
		}

		/// <summary>
		/// A null first parameter concatenates as an empty string, which is why the global state's
		/// entry logs as "Global.Enter " with a trailing space.
		/// </summary>
		public override void Enter(object param1, object param2) { m_log.Add(m_name + ".Enter " + param1); }
		public override void Exit() { m_log.Add(m_name + ".Exit"); }
		public override void Update() { m_log.Add(m_name + ".Update"); }
		/// <summary>
		/// The machine asks the current state, so Idle's m_refuse blocks a move to Walk while Idle
		/// is current.
		/// </summary>
		public override bool OkToChangeToState(State newState) { return newState.Name != m_refuse; }
	}

	[Fact]
	public void StateMachineEntersUpdatesRefusesAndRemembersThePreviousState()
	{
		List<string> log = new List<string>();
		StateMachine machine = new StateMachine(this);
		LogState idle = new LogState("Idle", machine, log);
		LogState walk = new LogState("Walk", machine, log);
		LogState global = new LogState("Global", machine, log);
		idle.m_refuse = "Walk";

		// The global state is entered before any current state, and on UpdateStateMachine it
		// updates before the current state, as the expected log order shows.
		machine.SetGlobalState(global, null, null);
		machine.ChangeState("Idle", 1, null);
		machine.UpdateStateMachine();
		// Refused: nothing is logged, no Exit or Enter runs, and Idle stays current.
		machine.ChangeState("Walk", 2, null);
		Assert.Same(idle, machine.CurrentState);

		idle.m_refuse = null;
		machine.ChangeState("Walk", 3, null);
		// An unknown state name leaves the current state, the previous state and the log
		// unchanged.
		machine.ChangeState("Nowhere", 4, null);
		Assert.Same(walk, machine.CurrentState);
		Assert.Same(idle, machine.PreviousState);
		Assert.Equal(new[] { "Global.Enter ", "Idle.Enter 1", "Global.Update", "Idle.Update", "Idle.Exit", "Walk.Enter 3" }, log);
	}

	[Fact]
	public void PropertiesClampAndTimedPropertyMovesOverTime()
	{
		Property money = new Property();
		money.SetMinMax(0f, 100f);
		// The value clamps to the range: 150 becomes 100, and 100 - 250 = -150 becomes 0.
		money.SetValue(150f);
		Assert.Equal(100f, money.GetValue());
		money.Modify(-250f);
		Assert.Equal(0f, money.GetValue());

		TimedProperty water = new TimedProperty();
		// The value starts at 10 and falls to 0 within the 300 ms sleep, so just after the call it
		// is still above zero; Modify with 0 as its second argument lands on 5 at once.
		water.SetValue(10f, 0f, 0.2f);
		Assert.InRange(water.GetValue(), 0.01f, 10f);
		Thread.Sleep(300);
		Assert.Equal(0f, water.GetValue());
		water.Modify(5f, 0f);
		Assert.Equal(5f, water.GetValue());
	}

	[Fact]
	public void CurvesPassThroughTheirEndsAndTheSmallHelpersKeepTheirItems()
	{
		Vector3 a = new Vector3(0f, 0f, 0f), b = new Vector3(1f, 2f, 0f), c = new Vector3(3f, 2f, 1f), d = new Vector3(4f, 0f, 0f);
		QuadBez quad = new QuadBez(a, d, b);
		CubicBez cubic = new CubicBez(a, d, b, c);
		CRSpline spline = new CRSpline(a, b, c, d, a);
		Assert.Equal(a, quad.Interp(0f));
		Assert.Equal(d, quad.Interp(1f));
		// With control point b, the midpoint is 0.25·a + 0.5·b + 0.25·d = (0,0,0) + (0.5,1,0) +
		// (1,0,0) = (1.5,1,0), so QuadBez takes start, end, then control.
		Assert.Equal(new Vector3(1.5f, 1f, 0f), quad.Interp(0.5f));
		Assert.Equal(a, cubic.Interp(0f));
		Assert.Equal(d, cubic.Interp(1f));
		// The curve runs through the inner points b, c and d at 0, 0.5 and 1; the two outer a
		// points are not reached.
		Assert.Equal(b, spline.Interp(0f));
		Assert.Equal(c, spline.Interp(0.5f));
		Assert.Equal(d, spline.Interp(1f));

		Assert.Equal("olleh", StringUtil.Reverse("hello"));

		List<int> list = Enumerable.Range(0, 50).ToList();
		list.Shuffle();
		// Sorting the shuffled list gives back 0 to 49, so every item is kept exactly once.
		Assert.Equal(Enumerable.Range(0, 50), list.OrderBy(i => i));
	}

	[Fact]
	public void JsonSampleRoundTripsPlainJsonAndBson()
	{
		Assert.Equal("4", WidgetTests.Printed(() => new JNSimpleObjectSample().Sample()).Trim());

		string[] lines = WidgetTests.Printed(() => new JNBsonSample().Sample()).Trim().Split('\n');
		Assert.Equal("Simple Object", lines[1].Trim());
		byte[] bson = Convert.FromBase64String(lines[0].Trim());
		// A BSON document opens with its total byte length as a little-endian int32, so the first
		// four bytes must equal the array length.
		Assert.Equal(bson.Length, BitConverter.ToInt32(bson, 0));
	}

	[Fact]
	public void DebugOptionTogglesTheWorldMapFlagAndTellsListeners()
	{
		bool before = RotundaSharedScreenWorldMap.debugRender;
		List<string> heard = new List<string>();
		SROptionsPropertyChanged listener = (sender, name) => heard.Add(name);
		SROptions.Current.PropertyChanged += listener;
		try
		{
			SROptions.Current.ToggleRotundaSharedScreenWorldMapDebug();
			Assert.Equal(!before, RotundaSharedScreenWorldMap.debugRender);
			SROptions.Current.OnPropertyChanged("debugRender");
			// The single entry also shows that the toggle raised no event of its own.
			Assert.Equal(new[] { "debugRender" }, heard);
		}
		finally
		{
			SROptions.Current.PropertyChanged -= listener;
			// The flag is static, so it is put back for later tests.
			RotundaSharedScreenWorldMap.debugRender = before;
		}
	}
}
