/*
 * Modal yes/no window that logs the user out once confirmed.
 */
using UnityEngine;

public class LandingLogoutConfirmationWindow : Window
{
	public LandingLogoutConfirmationWindow()
	{
	}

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
		base.ShowWindow(true);
	}

	public override void HideWindow()
	{
		base.HideWindow();
	}

	private void CloseButtonPressed(GameObject go)
	{
		this.HideWindow();
	}

	/// <summary>
	/// The profile is reset and the user marked logged out before Serialize, so the cleared state
	/// is what gets saved before the login screen loads.
	/// </summary>
	private void YesButtonPressed(GameObject go)
	{
		this.HideWindow();
		StorageManager.Instance.ResetProfile();
		StorageManager.UserData userDatum = StorageManager.Instance.GetUserData();
		userDatum.Logout();
		StorageManager.Instance.Serialize();
		ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.Login);
	}
}
