/*
 * Tabbed information window in which each Page pairs a content root with its tab button, and one
 * page is shown at a time. Opening the window always shows the first page. The page-button handler
 * matches the pressed object against each tab and passes the match to ShowPage. ShowPage activates
 * that page's root and locks its tab in the selected look, and resets every other page's root and
 * tab to idle.
 */
using UnityEngine;
using System;

public class CommonMenuInformationWindow : CommonMenuWindow
{
    /// <summary>
    /// Serializable so that the root and button pairs can be filled in the Unity inspector.
    /// </summary>
    [Serializable]
    public class Page
    {
        public GameObject m_pageRoot;
        public UIImageButton m_pageButton;
    };

    public Page[] m_pages;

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
    }

    public override void ShowWindow(bool modal)
    {
        base.ShowWindow(modal);

        // Requires at least one entry in m_pages; an empty array throws here.
        ShowPage(m_pages[0]);
    }

    private void CloseButtonPressed( GameObject go )
    {
        HideWindow();
    }

    private void PageButtonPressed( GameObject go )
    {
        foreach ( Page page in m_pages )
        {
            // A press from an object that is not one of the tab buttons matches no page, so
            // nothing changes.
            if ( page.m_pageButton.gameObject == go )
            {
                ShowPage( page );
                break;
            }
        }
    }

    private void ShowPage( Page newPage )
    {
        foreach ( Page page in m_pages )
        {
            if ( page == newPage )
            {
                // The logged parameter is the lowercased name of the shown page's root object.
                AnalyticsManager.LogEventWithParameter( "common_menu_info_page", "page", page.m_pageRoot.gameObject.name.ToLower() );

                NGUITools.SetActive( page.m_pageRoot.gameObject, true );

                // Disabling the selected tab's collider means it can't be pressed again while its
                // page is showing.
                page.m_pageButton.GetComponent<Collider>().enabled = false;
                page.m_pageButton.target.spriteName = "button_tab_selected";
                page.m_pageButton.pressedSprite = "button_tab_selected";
                page.m_pageButton.normalSprite = "button_tab_selected";
            }
            else
            {
                NGUITools.SetActive( page.m_pageRoot.gameObject, false );

                page.m_pageButton.GetComponent<Collider>().enabled = true;
                page.m_pageButton.target.spriteName = "button_tab_idle";
                // Idle tabs keep the selected sprite as their pressed sprite, so they flash the
                // selected look while being held.
                page.m_pageButton.pressedSprite = "button_tab_selected";
                page.m_pageButton.normalSprite = "button_tab_idle";
            }
        }
    }

}
