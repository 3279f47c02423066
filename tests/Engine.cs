using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts with an empty world, a fresh clock and its own data folder.
public abstract class EngineTest : IDisposable
{
	protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
	// What the engine logs during the test.
	protected readonly StringWriter Log = new StringWriter();
	readonly TextWriter m_console = Console.Out;
	readonly bool m_failOnException;

	// failOnException: the test fails if a message the engine delivered threw.
	protected EngineTest(bool failOnException = false)
	{
		m_failOnException = failOnException;
		Console.SetOut(Log);
		EngineLoop.Reset();
		Directory.CreateDirectory(DataPath);
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
	}

	public virtual void Dispose()
	{
		// What the scene's unload logs is read too.
		EngineLoop.Reset();
		Console.SetOut(m_console);
		Directory.Delete(DataPath, true);
		if (m_failOnException)
			Assert.DoesNotContain("Exception:", Log.ToString());
	}

	protected string SavePath { get { return Path.Combine(DataPath, "data.txt"); } }

	// An inactive object, so the test can set fields before Awake, as a scene would.
	protected static GameObject Inactive(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		if (parent != null)
			go.transform.parent = parent;
		return go;
	}

	protected static T Add<T>(string name, Transform parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent;
		return go.AddComponent<T>();
	}

	// Runs frames until the condition holds, or fails after the given game seconds.
	protected static void RunUntil(Func<bool> condition, float seconds = 10f)
	{
		float end = Time.realtimeSinceStartup + seconds;
		while (!condition())
		{
			Assert.True(Time.realtimeSinceStartup < end, "condition not reached in " + seconds + " s");
			EngineLoop.Frame();
		}
	}

	protected static void Click(Component c) { c.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver); }
}
