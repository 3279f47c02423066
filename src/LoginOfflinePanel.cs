/*
 * Offline sign-in form that takes a first and last name and saves them as a logged-in user with no
 * teacher, then opens the landing screen. Missing names bring up the login alert window instead.
 */
using UnityEngine;

public class LoginOfflinePanel : Base
{
	public UIInput m_firstNameInput;

	public UIInput m_lastNameInput;

	public UIImageButton m_continueButton;

	public LoginOfflinePanel()
	{
	}

	public override void Awake()
	{
		base.Awake();
		this.m_continueButton.gameObject.SetActive(true);
	}

	public void ContinueButtonPressed(GameObject go)
	{
		string str;
		if (this.FieldsValid(out str))
		{
			StorageManager.UserData userDatum = StorageManager.Instance.GetUserData();
			userDatum.FirstName = this.m_firstNameInput.value;
			userDatum.LastName = this.m_lastNameInput.value;
			// The teacher uid is cleared so no value from an earlier session is kept.
			userDatum.TeacherUid = string.Empty;
			userDatum.IsLoggedIn = true;
			StorageManager.Instance.Serialize();
			ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.Landing);
			return;
		}
		LoginRoot.Instance.m_alertWindow.ShowWindow(true, "Oops!", str);
	}

	/// <summary>
	/// Fails when either name is empty; any non-empty text, even a single character, passes.
	/// </summary>
	private bool FieldsValid(out string errorMessage)
	{
		errorMessage = string.Empty;
		string value = this.m_firstNameInput.value;
		string str = this.m_lastNameInput.value;
		if (value.Length <= 0 || str.Length <= 0)
		{
			errorMessage = "One or more of the required items has not been entered.\n\nPlease ensure you have filled out all of the text boxes.";
			return false;
		}
		return true;
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
	}

	public void Update()
	{
	}
}
