/*
 * Shows a horizontally scrolling set of pages and reveals the close and continue buttons only once
 * the user has scrolled to the last page. CreatePages must run first: it reuses the template as
 * page 0 and places a clone one page width further right for each later page. SetupPage fills a
 * page by index, and Update watches the scroll position until the end is reached. ResetWindow
 * hides the buttons again and re-arms that check.
 */
using UnityEngine;
using System.Collections.Generic;

public class LandUseTransitionWindow : Base 
{
	public UIImageButton 		m_closeButton;
	public UIImageButton 		m_continueButton;
	public UIScrollView			m_scrollView;

	public UILabel				m_globalHeader;
	public UILabel				m_globalBody;

	public float				m_pageWidth = 450.0f;
	
	public GameObject			m_pageTemplate;

	/// <summary>
	/// Page 0 is the template itself, so the count matches numPages, and stays 1 when numPages is 0
	/// or less.
	/// </summary>
	private List<GameObject>	m_pages = new List<GameObject>();

	public bool					m_showContinueButton = false;

	private bool				m_seenAllPages = false;

	public override void Awake() 
	{
		base.Awake();
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	public override void Start()
	{
		base.Start();
	}

	public void CreatePages(int numPages, string globalHeader, string globalBody)
	{
		m_pages.Clear();
		
		m_pages.Add(m_pageTemplate);
		
		for (int i = 1; i < numPages; i++)
		{
			
			GameObject newPage = (GameObject)Instantiate(m_pageTemplate.gameObject);
			newPage.transform.parent = m_pageTemplate.transform.parent;
			newPage.transform.localScale = Vector3.one;
			// With the default width of 450, page 2 sits at x 900.
			newPage.transform.localPosition = new Vector3(m_pageWidth * i, 0.0f, -5.0f);
			m_pages.Add(newPage);
		}	

		m_globalHeader.text = globalHeader;
		m_globalBody.text = globalBody;
		
		if (m_continueButton != null)
		{
			NGUITools.SetActive(m_continueButton.gameObject, false);
		}
	}

	

	public void SetupPage(int pageIndex, string title, string body, string spriteName, bool showContinue = true)
	{
		GameObject page = m_pages[pageIndex];

		
		// Each named child and its component are optional; a missing Photo, Header or Label is
		// skipped without error.
		Transform child = page.transform.FindChild("Photo");
		if (child != null)
		{
			UISprite sprite = child.gameObject.GetComponent<UISprite>();
			
			if (sprite != null)
			{
				sprite.spriteName = spriteName;
			}
		}
		
		child = page.transform.FindChild("Header");
		if (child != null)
		{
			UILabel label = child.gameObject.GetComponent<UILabel>();
			
			if (label != null)
			{
				label.text = title;
			}
		}
		
		child = page.transform.FindChild("Label");
		if (child != null)
		{
			UILabel label = child.gameObject.GetComponent<UILabel>();
			
			if (label != null)
			{
				label.text = body;
			}
		}


		// The flag is only stored here; Update applies it to the continue button when the last
		// page is reached.
		m_showContinueButton = showContinue;

		if (m_continueButton != null)
		{
			NGUITools.SetActive(m_continueButton.gameObject, false);
		}
	}


	public void ResetWindow()
	{
		if (m_closeButton != null)
		{
			NGUITools.SetActive(m_closeButton.gameObject, false);
		}

		if (m_continueButton != null)
		{
			NGUITools.SetActive(m_continueButton.gameObject, false);
		}

		m_seenAllPages = false;
	}

	public void Update()
	{
		if (!m_seenAllPages && m_scrollView != null)
		{
			float scrollMaxX = m_pageWidth * (m_pages.Count - 1);
			// Scrolling right moves the scroll view's x negative, so -x is the distance scrolled.
			// Example with 3 pages: the maximum is 900, and the buttons appear once -x is between
			// 850 and 950.
			float currentScroll = (float)System.Math.Abs(-m_scrollView.transform.localPosition.x - scrollMaxX);
			if (currentScroll < 50.0f)
			{

				if (m_closeButton != null)
				{
					NGUITools.SetActive(m_closeButton.gameObject, true);
				}
				
				if (m_continueButton != null)
				{
					NGUITools.SetActive(m_continueButton.gameObject, m_showContinueButton);
				}

				// Setting the flag once keeps the buttons from being re-shown every frame;
				// ResetWindow clears it.
				m_seenAllPages = true;

			}
		}
	}

	public void CloseButtonPressed(GameObject go)
	{
		AudioManager.Instance.PlayDefaultButtonClick();
		Window window = this.gameObject.GetComponent<Window>();
		if (window != null)
		{
			window.HideWindow();
		}
	}
	
	public void ContinueButtonPressed (GameObject go)
	{
		AudioManager.Instance.PlayDefaultButtonClick();
		LandUseRoot.Instance.m_questionnaire.ForwardButtonPressed(go);
	}

	public bool SeenAllPages
	{
		get { return m_seenAllPages; }
	}
}
