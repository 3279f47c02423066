/*
 * Confirmation dialog for leaving the current activity. Its yes handler hides the window, logs an
 * analytics event, calls Window.ForceCloseAllWindows and loads the Landing screen. Its close
 * handler only hides the window and logs the refusal.
 */
using UnityEngine;

public class CommonMenuExitConfirmationWindow : CommonMenuWindow
{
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
    }

    private void YesButtonClicked(GameObject go)
    {
        HideWindow();
        AnalyticsManager.LogEvent( "common_menu_exit_yes" );
        // Windows are force-closed before the screen change begins, so none is left open over the
        // Landing screen.
        Window.ForceCloseAllWindows();
        ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.Landing);
    }

    private void CloseButtonPressed( GameObject go )
    {
        HideWindow();
        AnalyticsManager.LogEvent( "common_menu_exit_no" );
    }
}
