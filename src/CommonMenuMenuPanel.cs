/*
 * Slide-out common menu. Opening it picks the buttons the current screen needs, stacks them
 * vertically, and tweens the panel to its open position while setting the InGameWorld and
 * CommonMenuRoot time scales to 0. Closing or sharing tweens it back and sets both scales to 1.
 * m_panelState gates the moves: open starts only from Closed and close only from Open, and the
 * tween completion callbacks finish each move. Most other handlers log an analytics event and open
 * the matching window held by CommonMenuRoot.Instance, while the extended timer handler instead
 * toggles and saves a user setting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public class CommonMenuMenuPanel : Base
{
    /// <summary>
    /// Opening and Closing span the 0.25-second tweens; during them the open and close handlers
    /// ignore clicks.
    /// </summary>
    public enum PanelState
    {
        Closed,
        Opening,
        Open,
        Closing
    };

    /// <summary>
    /// Target localPosition values of the panel for the close and open tweens.
    /// </summary>
    public Vector3 m_closedPosition;
    public Vector3 m_openPosition;

    /// <summary>
    /// Distance in local units between consecutive active buttons; each next button is placed this
    /// far lower.
    /// </summary>
    public float m_buttonVerticalSpacing = 80;

    public UIButton m_openButton;
    public UIImageButton m_settingsButton;
    public UIImageButton m_resetButton;
    public UIImageButton m_extendedTimerButton;
    public UIImageButton m_informationButton;
    public UIImageButton m_shareButton;
    public UIImageButton m_exitButton;
    public UIImageButton m_getInvolvedButton;
    public UIImageButton m_videosButton;
    public UIImageButton m_logoutButton;

    /// <summary>
    /// Every button the panel may show. SetupActiveButtons hides all of these before enabling the
    /// chosen subset, and a button left out of this array is never hidden by it.
    /// </summary>
    public UIImageButton[] m_buttons;

    public UILabel m_extendedTimerLabel;

    /// <summary>
    /// Rebuilt on every opening; its order is the top-to-bottom order on screen.
    /// </summary>
    private List<UIImageButton> m_activeButtons = new List<UIImageButton>();
    private PanelState m_panelState = PanelState.Closed;
    private Vector3 m_defaultButtonPosition;

    private const string m_extendedTimerOnText = "Extended Timer: On";
    private const string m_extendedTimerOffText = "Extended Timer: Off";

    public override void Awake()
    {
        base.Awake();

        // store the position of the settings button, it is the first on the list and 
        // will determine where all of the is other buttons will get positioned
        m_defaultButtonPosition = m_settingsButton.transform.localPosition;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void Start()
    {
    }

    /// <summary>
    /// Example: on the Landing screen the list becomes settings, information, extended timer,
    /// videos and logout. With spacing 80 they sit at y offsets 0, -80, -160, -240 and -320 from
    /// the settings button's original position. On InGame and the other listed screens the list is
    /// settings, information and exit. Reset, share and get-involved are never added, so they stay
    /// hidden.
    /// </summary>
    private void SetupActiveButtons()
    {
        // One by one we disable all of the buttons
        // Then enable and position the ones that are needed
        // in the current screen

        // disable all buttons
        foreach (UIImageButton button in m_buttons)
        {
            button.gameObject.SetActive(false);
        }

        // clear the list of active buttons
        m_activeButtons.Clear();

        // Settings and information are added on every screen, with settings first so that it lands
        // on the stored default position.
        m_activeButtons.Add(m_settingsButton);

        m_activeButtons.Add(m_informationButton);
        
        if ( ScreenManager.Instance.CurrentScreenType == ScreenManager.ScreenType.Landing )
        {
            StorageManager.UserData userData = StorageManager.Instance.GetUserData();
            // The label is set from the stored user data each time the panel opens on Landing.
            m_extendedTimerLabel.text = userData.m_extendedTimer ? m_extendedTimerOnText : m_extendedTimerOffText;
            m_activeButtons.Add(m_extendedTimerButton);
        }

        if (ScreenManager.Instance.CurrentScreenType == ScreenManager.ScreenType.Landing )
        {
            m_activeButtons.Add(m_videosButton);
        }
        
        // Exit appears only on these screens, never on Landing, while logout appears only on
        // Landing.
        if ( ScreenManager.Instance.CurrentScreenType == ScreenManager.ScreenType.InGame
             || ScreenManager.Instance.CurrentScreenType == ScreenManager.ScreenType.WorldMap
             || ScreenManager.Instance.CurrentScreenType == ScreenManager.ScreenType.WhosWho 
             || ScreenManager.Instance.CurrentScreenType == ScreenManager.ScreenType.WhereInTheWorld 
                || ScreenManager.Instance.CurrentScreenType == ScreenManager.ScreenType.LandUse
                || ScreenManager.Instance.CurrentScreenType == ScreenManager.ScreenType.Notes)
        {
            m_activeButtons.Add(m_exitButton);
        }
        
        // can show Logout button only on the main landing screen
        if ( ScreenManager.Instance.CurrentScreenType == ScreenManager.ScreenType.Landing )
        {
            m_activeButtons.Add( m_logoutButton );
        }

        // now we position each of the active buttons what will start at the default position
        // of the first button (ie. settings) and split any subsequent buttons vertically by m_buttonVerticalSpacing
        Vector3 position = m_defaultButtonPosition;
        foreach (UIImageButton button in m_activeButtons)
        {
            button.gameObject.SetActive(true);
            button.transform.localPosition = position;
            position.y -= m_buttonVerticalSpacing;
        }
    }

    public void OpenButtonClicked(GameObject go)
    {
        // Clicks are ignored unless the panel is fully closed, so repeated taps during a tween
        // don't restart it.
        if (m_panelState == PanelState.Closed)
        {
            m_panelState = PanelState.Opening;

            AnalyticsManager.LogEvent( "common_menu_open" );

            // The open button stays hidden until ClosingFinished shows it again.
            NGUITools.SetActive(m_openButton.gameObject, false);
            SetupActiveButtons();

            // Any running tween on this transform is killed first, so two position tweens don't
            // run at once.
            HOTween.Kill(transform);
            HOTween.To(transform,
                0.25f,
                new TweenParms()
                    .Prop("localPosition", m_openPosition)
                    .Ease(EaseType.EaseOutSine)
                    .OnComplete(OpeningFinished));

            // Both static scales stay at 0 while the menu is open. Closing and sharing set them
            // back to 1 as soon as the close tween starts, not when it ends.
            InGameWorld.TimeScale = 0;
            CommonMenuRoot.TimeScale = 0;
        }
    }

    public void CloseButtonClicked(GameObject go)
    {
        // A click while still Opening is dropped, so the user must click again after
        // OpeningFinished has set Open.
        if (m_panelState == PanelState.Open)
        {
            m_panelState = PanelState.Closing;

            AnalyticsManager.LogEvent( "common_menu_close" );

            InGameWorld.TimeScale = 1;
            CommonMenuRoot.TimeScale = 1;

            HOTween.Kill(transform);
            HOTween.To(transform,
                0.25f,
                new TweenParms()
                    .Prop("localPosition", m_closedPosition)
                    .Ease(EaseType.EaseOutSine)
                    .OnComplete(ClosingFinished));
        }
    }

    public void SettingsButtonClicked(GameObject go)
    {
        AnalyticsManager.LogEvent( "common_menu_settings" );
        CommonMenuRoot.Instance.m_settingsWindow.ShowWindow(true);
    }

    public void ResetButtonClicked(GameObject go)
    {
        AnalyticsManager.LogEvent( "common_menu_reset" );
        CommonMenuRoot.Instance.m_resetConfirmationWindow.ShowWindow(true);
    }

    public void InformationButtonClicked(GameObject go)
    {
        AnalyticsManager.LogEvent( "common_menu_information" );
        CommonMenuRoot.Instance.m_informationWindow.ShowWindow(true);
    }

    public void VideosButtonClicked(GameObject go)
    {
		AnalyticsManager.LogEvent( "common_menu_videos" );
		CommonMenuRoot.Instance.m_videoWindow.ShowWindow(true);
    }

    public void ShareButtonClicked(GameObject go)
    {
        // The event carries the lowercased string of the current screen as its parameter.
        AnalyticsManager.LogEventWithParameter( "common_menu_share", "screen", ScreenManager.Instance.CurrentScreen.ToString().ToLower() );

        InGameWorld.TimeScale = 1;
        CommonMenuRoot.TimeScale = 1;

        // Sets Closing and starts the close tween without the Open check used by
        // CloseButtonClicked.
        m_panelState = PanelState.Closing;

        HOTween.Kill(transform);
        HOTween.To(transform,
            0.25f,
            new TweenParms()
                .Prop("localPosition", m_closedPosition)
                .Ease(EaseType.EaseOutSine)
                .OnComplete(ClosingFinished));

        // iOS will barf if the screen shot attempts to occur as the window
        // is getting closed (things get put back in the wrong order).
        // solution, wait a little bit and then allow the screenshot to
        // occur

		StartCoroutine(ShowSocialActivityViewControllerAfterDelay(0.3f, "How will we sustainably feed 10 billion people by 2050? www.feedingthefuture.example", string.Empty));
    }

    public void ExitButtonClicked(GameObject go)
    {
        AnalyticsManager.LogEvent( "common_menu_exit" );
        CommonMenuRoot.Instance.m_exitConfirmationWindow.ShowWindow(true);
    }

    /// <summary>
    /// Opens its window without logging an analytics event, unlike the other window buttons.
    /// </summary>
    public void LogoutButtonClicked( GameObject go )
    {
        CommonMenuRoot.Instance.m_logoutConfirmationWindow.ShowWindow( true );
    }

    public void GetInvolvedButtonClicked(GameObject go)
    {
        AnalyticsManager.LogEvent( "common_menu_get_involved" );
        CommonMenuRoot.Instance.m_getInvolvedWindow.ShowWindow(true);
    }

    /// <summary>
    /// The toggle is saved right away, and the event name is built from the new value; turning it
    /// on logs common_menu_extended_timer_on.
    /// </summary>
    public void ExtendedTimerButtonClicked(GameObject go)
    {
        StorageManager.UserData userData = StorageManager.Instance.GetUserData();
        userData.m_extendedTimer = !userData.m_extendedTimer;
        StorageManager.Instance.Serialize();

        string analytic = userData.m_extendedTimer ? "on" : "off";
        AnalyticsManager.LogEvent("common_menu_extended_timer_" + analytic);

        m_extendedTimerLabel.text = userData.m_extendedTimer ? m_extendedTimerOnText : m_extendedTimerOffText;
    }

    /// <summary>
    /// WaitForSeconds waits the given time before calling the share sheet; ShareButtonClicked
    /// passes 0.3 seconds and an empty url.
    /// </summary>
    public IEnumerator ShowSocialActivityViewControllerAfterDelay( float delay, string text, string url )
    {
        yield return new WaitForSeconds( delay );

        SocialManager.ShowUIActivityViewController( text, url );
    }

    /// <summary>
    /// Callback at the end of the open tween; only after it runs does the close handler respond.
    /// </summary>
    private void OpeningFinished()
    {
        m_panelState = PanelState.Open;
    }

    /// <summary>
    /// Callback at the end of the close tween. It shows the open button again and returns the state
    /// to Closed, so the panel can be reopened.
    /// </summary>
    private void ClosingFinished()
    {
        NGUITools.SetActive(m_openButton.gameObject, true);
        m_panelState = PanelState.Closed;
    }

}
