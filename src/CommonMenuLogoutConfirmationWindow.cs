/*
 * Logout confirmation window. The parameterless ShowWindow always opens it modal. The yes handler
 * hides it, resets the stored profile, logs the user data out, saves, and loads the Login screen.
 */
using UnityEngine;

public class CommonMenuLogoutConfirmationWindow : CommonMenuWindow
{
    public override void Awake()
    {
        base.Awake();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public void ShowWindow()
    {
        base.ShowWindow( true );
    }

    public override void HideWindow()
    {
        base.HideWindow();
    }

    private void CloseButtonPressed( GameObject go )
    {
        HideWindow();
    }

    private void YesButtonPressed( GameObject go )
    {
        HideWindow();

        StorageManager.Instance.ResetProfile();

        StorageManager.UserData userData = StorageManager.Instance.GetUserData();
        userData.Logout();
        // Serialize runs after Logout, so the logged-out state is the one written to storage.
        StorageManager.Instance.Serialize();
        
        ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.Login);
    }
}
