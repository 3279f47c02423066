/*
 * Reset confirmation window. The yes handler hides it, logs, and resets the stored profile. It
 * then marks the landing intro as seen, saves, and opens the intro window only when
 * AppStoreLandingRoot.Instance is not null. The close handler logs the refusal and hides.
 */
using UnityEngine;

public class CommonMenuResetConfirmationWindow : CommonMenuWindow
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
        AnalyticsManager.LogEvent( "common_menu_reset_yes" );

        StorageManager.Instance.ResetProfile();

        StorageManager.UserData userData = StorageManager.Instance.GetUserData();

		userData.m_seenLandingIntroWindow = true;
		StorageManager.Instance.Serialize();

		if (AppStoreLandingRoot.Instance != null)
			AppStoreLandingRoot.Instance.m_introWindow.ShowWindow( true );
			
    }

    private void CloseButtonPressed(GameObject go)
    {
        AnalyticsManager.LogEvent( "common_menu_reset_no" );
        HideWindow();
    }
}
