using UnityEngine;

using System;

/// <summary>
/// Modal intro pages shown at stage start. The game clock stays frozen until the last page closes,
/// then any tutorial starts.
/// </summary>
public class InGameStageIntroductionWindow : Window 
{
	public GameObject m_pageTemplate;
	private GameObject m_page01;
	private GameObject m_page02;
	
	private GameObject m_lastPageShown;
	private GameObject m_lastPageFlippedOut;
	private GameObject m_lastPageFlippedIn;
	
	private int m_currentPageIndex = -1;
	
	private bool m_flippingPages;
	
	private StageAsset m_stageAsset;
	
	public override void Awake()
	{
		base.Awake();
		
		m_page01 = m_pageTemplate;
		
		// Two page objects alternate so one can flip out while the other flips in.
		m_page02 = (GameObject)Instantiate(m_pageTemplate);
		m_page02.transform.parent = m_page01.transform.parent;
		m_page02.transform.localPosition = Vector3.zero;
		m_page02.transform.localScale = Vector3.one;
		
		// The copy's own UIPanel is removed so it draws under the template's parent panel.
		UIPanel panel = m_page02.GetComponent<UIPanel>();
		if (panel != null)
			Destroy (panel);
	}
	
	public override void OnDestroy ()
	{
		base.OnDestroy ();
	}	

	public override void ShowWindow(bool modal)
    {
		m_stageAsset = InGameRoot.Instance.m_stageAsset;
		
		// With no pages the window never opens, and Finished runs straight away so investments
		// still get enabled.
		if ((m_stageAsset.m_introductionPages == null) ||
			(m_stageAsset.m_introductionPages.Length <= 0))
		{
			Finished();
			return;
		}
		
        base.ShowWindow(modal);
		
		// The world clock is paused while reading; the page tweens use time-scale-independent
		// updates so they still play.
		InGameWorld.TimeScale = 0.0f;
		
		m_currentPageIndex = -1;
		ShowNextPage();
    }
	
	public override void HideWindow ()
	{
		base.HideWindow ();
		
		InGameWorld.TimeScale = 1.0f;
	}
	
	public void ContinueClicked()
	{
		// Clicks during a flip are ignored, or the page index would move ahead of the animation.
		if (m_flippingPages)
			return;
		
		ShowNextPage();
	}
	
	private void ShowNextPage()
	{
		m_currentPageIndex++;

		if (m_currentPageIndex >= m_stageAsset.m_introductionPages.Length)
		{
			HideWindow();
			Finished();
		}
		else if (m_lastPageShown == null)
		{
			// The first page shows at once with no flip animation.
			m_page01.gameObject.SetActive(true);
			m_page02.gameObject.SetActive(false);
			m_lastPageShown = m_page01;
			SetupPage(m_page01);
		}
		else
		{
			GameObject pageA, pageB;
			if (m_lastPageShown == m_page01)
			{
				pageA = m_page02;
				pageB = m_page01;
			}
			else
			{
				pageA = m_page01;
				pageB = m_page02;			
			}
			m_lastPageShown = pageA;
			
			m_lastPageShown.gameObject.SetActive(true);
			SetupPage(m_lastPageShown);
			
			FlipFromPageToPage(pageB, pageA);
		}
	}
	
	/* TWEEN CODE */
	private void FlipFromPageToPage(GameObject fromPage, GameObject toPage)
	{		
		// Each half of the flip takes 0.25 s. The incoming page waits for the outgoing half to
		// finish, so a full flip takes 0.5 s.
		float flipDuration = 0.5f;
		
		m_lastPageFlippedOut = fromPage;
		if (fromPage != null)
		{
			m_flippingPages = true;
			
			// Kill any running tween on the same transform first so two rotations do not fight.
			Holoville.HOTween.HOTween.Kill (fromPage.transform);

			Holoville.HOTween.HOTween.To(fromPage.transform.transform, flipDuration * 0.5f, 
										 new Holoville.HOTween.TweenParms()
										 .Prop("localRotation", Quaternion.Euler(0.0f, 90.0f, 0.0f))
										 .OnComplete(PageFlipOutComplete)
										 .Ease(Holoville.HOTween.EaseType.EaseInSine)
										 .UpdateType(Holoville.HOTween.UpdateType.TimeScaleIndependentUpdate)
				);
		}
		
		if (toPage != null)
		{
			m_lastPageFlippedIn = toPage;
			
			// -270 degrees is the same facing as 90, so the new page starts edge-on where the old
			// one ended and turns to face the viewer.
			toPage.transform.localRotation = Quaternion.Euler(0.0f, -270.0f, 0.0f);
			toPage.gameObject.SetActive(true);
			
			Holoville.HOTween.HOTween.Kill (toPage.transform);
			
			Holoville.HOTween.HOTween.To(toPage.transform.transform, flipDuration * 0.5f, 
										 new Holoville.HOTween.TweenParms()
										 .Prop("localRotation", Quaternion.Euler(0.0f, 0.0f, 0.0f))
										 .Delay(flipDuration * 0.5f)
										 .Ease(Holoville.HOTween.EaseType.EaseOutSine)
				                         .UpdateType(Holoville.HOTween.UpdateType.TimeScaleIndependentUpdate)
			                             .OnComplete(PageFlipInComplete)
				);
		}
	}
	
	private void PageFlipOutComplete()
	{
		if (m_lastPageFlippedOut != null)
		{
			m_lastPageFlippedOut.gameObject.SetActive(false);
		}
		
		m_flippingPages = false;
	}
	
	private void PageFlipInComplete()
	{
		// Reset the page rotation to 0 every time, whether the tween got there or not
		if (m_lastPageFlippedIn)
		{
			m_lastPageFlippedOut.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
			m_lastPageFlippedIn = null;
		}
		
		// Mark the Dialog as 'DIRTY'
		UIPanel panel = this.gameObject.GetComponent<UIPanel>();
		
		if (panel != null)
		{
			panel.SetDirty();
		}
	}
	
	private void SetupPage(GameObject page)
	{
		GameObject child;
		
		PageInfo pageInfo = m_stageAsset.m_introductionPages[m_currentPageIndex];		
		
		child = page.transform.FindChild("HeaderLabel").gameObject;
		if (child != null)
		{
			UILabel label = child.GetComponent<UILabel>();
			if (label != null)
			{
				label.text = pageInfo.m_headerString;
			}
		}
		child = page.transform.FindChild("BodyLabel01").gameObject;
		if (child != null)
		{
			UILabel label = child.GetComponent<UILabel>();
			if (label != null)
			{
				label.text = pageInfo.m_body01String;
			}
		}
		child = page.transform.FindChild("BodyLabel02").gameObject;
		if (child != null)
		{
			UILabel label = child.GetComponent<UILabel>();
			if (label != null)
			{
				label.text = pageInfo.m_body02String;
			}
		}	
		child = page.transform.FindChild("Icon").gameObject;
		if (child != null)
		{
			UISprite sprite = child.GetComponent<UISprite>();
			if (sprite != null)
			{
				sprite.spriteName = pageInfo.m_iconFrame;
				sprite.MakePixelPerfect();
			}
		}		
	}
	
	[Serializable]
	public class PageInfo
	{
		public string m_headerString = "Example Header Text";
		public string m_body01String = "Example Body Text 01";
		public string m_body02String = "Example Body Text 01";
		public string m_iconFrame = String.Empty;
	}
	
	/// <summary>
	/// The Kenya first stage offers the main tutorial. Other stages offer the water tutorial only
	/// where water is enabled. Investments unlock here only if no tutorial started.
	/// </summary>
	private void Finished()
	{
		bool displayedWelcome = false;	
		if ((Game.Instance.RotundaLocation == Global.RotundaLocation.Kenya) && (Game.Instance.RotundaStage == 0))
		{
			// Fake out for testing
#if FAKE_TUTORIAL_TESTING
			StorageManager.Instance.GetTutorialData().SetSeenTutorial( InGameTutorialManager.TutorialType.Tutorial01_MainTutorial.ToString(), false );
#endif
			
			if (!StorageManager.Instance.GetTutorialData().GetSeenTutorial( InGameTutorialManager.TutorialType.Tutorial01_MainTutorial.ToString() ) &&
				(InGameRoot.Instance.m_tutorialManager.OkToStartTutorial()))
			{
				displayedWelcome = InGameRoot.Instance.m_tutorialManager.StartTutorial( InGameTutorialManager.TutorialType.Tutorial01_MainTutorial );
			}
		}
		else
		{
			if (m_stageAsset.m_waterEnabled)
			{
				// Water Tutorial
				if (!StorageManager.Instance.GetTutorialData().GetSeenTutorial( InGameTutorialManager.TutorialType.Tutorial11_WaterQuantity.ToString() ) &&
					(InGameRoot.Instance.m_tutorialManager.OkToStartTutorial()))
				{
					displayedWelcome = InGameRoot.Instance.m_tutorialManager.StartTutorial( InGameTutorialManager.TutorialType.Tutorial11_WaterQuantity );				
				}
			}
		}
		
		if (!displayedWelcome)
		{
			InGameRoot.Instance.m_investmentToolBar.InvestmentsEnabled = true;
		}
	}
}
