/*
 * Transition screen that loads the scenes needed by the screen waiting in
 * ScreenManager.AfterLoadScreenType, then switches to that screen. Awake picks the scene list from
 * the target type and starts the coroutine. The coroutine loads the scenes one after another,
 * additively, so earlier scenes stay loaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingScreen : BaseScreen
{
	public LoadingScreen()
	{
	}

	public override void Awake()
	{
		base.Awake();
		// Dropping CommonMenuRoot from this screen's shutdown list keeps the common menu alive
		// when the loading screen goes away.
		base.m_nodesToDestroyOnShutdown.Remove("CommonMenuRoot");
		List<string> strs = new List<string>();
		List<string> strs1 = new List<string>();
		// Types not listed here load no scenes, so the coroutine finishes at once and changes
		// straight to the target.
		switch (ScreenManager.Instance.AfterLoadScreenType)
		{
			case ScreenManager.ScreenType.Login:
			{
				strs.Add("Login");
				break;
			}
			case ScreenManager.ScreenType.Waiting:
			{
				strs.Add("Waiting");
				break;
			}
			case ScreenManager.ScreenType.Landing:
			{
				strs.Add("StandAloneLanding");
				strs.Add("CommonMenu");
				break;
			}
			case ScreenManager.ScreenType.WorldMap:
			{
				strs.Add("WorldMap");
				strs.Add("CommonMenu");
				break;
			}
			case ScreenManager.ScreenType.InGame:
			{
				strs.Add("InGame");
				strs.Add("InGameWorld");
				strs.Add("CommonMenu");
				// The in-game screen also loads the rotunda scene for the current location; any
				// other location adds none.
				switch (Game.Instance.RotundaLocation)
				{
					case Global.RotundaLocation.Canada:
					{
						strs.Add("RotundaCanada");
						break;
					}
					case Global.RotundaLocation.Kenya:
					{
						strs.Add("RotundaKenya");
						break;
					}
					case Global.RotundaLocation.India:
					{
						strs.Add("RotundaIndia");
						break;
					}
				}
				break;
			}
			case ScreenManager.ScreenType.Results:
			{
				strs.Add("Results");
				break;
			}
			case ScreenManager.ScreenType.RotundaSharedScreen:
			{
				strs.Add("RotundaSharedScreen");
				break;
			}
			case ScreenManager.ScreenType.ClassroomSharedScreen:
			{
				strs.Add("ClassroomSharedScreen");
				break;
			}
			case ScreenManager.ScreenType.Walkthrough:
			{
				strs.Add("Walkthrough");
				break;
			}
			case ScreenManager.ScreenType.WhosWho:
			{
				strs.Add("WhosWho");
				strs.Add("CommonMenu");
				break;
			}
			case ScreenManager.ScreenType.WhereInTheWorld:
			{
				strs.Add("WhereInTheWorld");
				strs.Add("CommonMenu");
				strs1.Add("WhereInTheWorldHints");
				break;
			}
			case ScreenManager.ScreenType.LandUse:
			{
				strs.Add("LandUse");
				strs.Add("CommonMenu");
				break;
			}
			case ScreenManager.ScreenType.Notes:
			{
				strs.Add("Notes");
				strs.Add("CommonMenu");
				break;
			}
			case ScreenManager.ScreenType.TeacherRemote:
			{
				strs.Add("TeacherRemote");
				break;
			}
			case ScreenManager.ScreenType.ExplainExternalVideos:
			{
				strs.Add("ExplainExternalVideos");
				strs1.Add("ExplainExternalVideos");
				break;
			}
		}
		// StartCoroutine runs the coroutine up to its first yield right away. With an empty scene
		// list, the screen change therefore happens before the two nodes below are registered.
		base.StartCoroutine(this.LoadAssets(strs, strs1));
		base.m_nodesToDestroyOnShutdown.Add("_grid");
		base.m_nodesToDestroyOnShutdown.Add("LoadingRoot");
	}

	public IEnumerator LoadAssets(List<string> scenesToLoad, List<string> bundlesToLoad)
	{
		foreach (string scene in scenesToLoad)
		{
			// Each scene is awaited before the next starts, one frame at a time. The do-while
			// always yields at least one frame per scene, even if loading finishes immediately.
			AsyncOperation asyncOperation = SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
			do
			{
				yield return 0;
			}
			while (!asyncOperation.isDone);
		}
		this.LoadScenesFinished();
	}

	private void LoadScenesFinished()
	{
		ScreenManager.Instance.ChangeScreen(ScreenManager.Instance.AfterLoadScreenType);
	}

	public override void Start()
	{
		base.Start();
	}
}
