/*
 * Online sign-in form taking an optional teacher code and the student's names. SignInButtonPressed
 * validates the fields and starts the Login coroutine, which locks input, shows the connecting
 * window and takes one of four paths: two fixed codes handled locally, no code, or a web lookup of
 * the code. Each successful path writes and saves the user data. It then either opens the teacher
 * remote screen or calls LoginSuccessful to choose the next screen.
 */
using System;
using System.Collections;
using UnityEngine;

public class LoginOnlinePanel : Base
{
	public UIInput m_teachersCodeInput;

	public UIInput m_firstNameInput;

	public UIInput m_lastNameInput;

	public UIImageButton m_signInButton;

	public LoginOnlinePanel()
	{
	}

	public override void Awake()
	{
		base.Awake();
		this.m_signInButton.gameObject.SetActive(true);
	}

	/// <summary>
	/// Both names are required. The teacher code may be empty or exactly four characters, so "ab1"
	/// fails while "" and "ab12" pass.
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
		if (this.m_teachersCodeInput.value.Length > 0 && this.m_teachersCodeInput.value.Length != 4)
		{
			errorMessage = "The teacher code must be exactly four characters.\n\nIf you have no teacher code leave this field blank.";
			return false;
		}
		return true;
	}

	/// <summary>
	/// Input is disabled and the sign-in button hidden for the whole attempt; only a failed web
	/// lookup turns them back on.
	/// </summary>
	private IEnumerator Login(string teacherCode, string firstName, string lastName)
	{
		InputManager.Instance.IsEnabled = false;
		this.m_signInButton.gameObject.SetActive(false);
		LoginRoot.Instance.m_connectingWindow.ShowWindow(true);
		// Codes are compared case-insensitively. "t001" stores the user as not logged in and opens
		// the teacher remote screen instead of the student flow.
		if (teacherCode.ToLower() == "t001")
		{
			yield return new WaitForSeconds(1f);
			LoginRoot.Instance.m_connectingWindow.HideWindow();
			yield return new WaitForSeconds(0.5f);
			StorageManager.UserData userDatum = StorageManager.Instance.GetUserData();
			userDatum.FirstName = this.m_firstNameInput.value;
			userDatum.LastName = this.m_lastNameInput.value;
			userDatum.TeacherUid = this.m_teachersCodeInput.value.ToUpper();
			userDatum.ReportsEnabled = false;
			userDatum.LoggedInWithValidTeacherCode = false;
			userDatum.IsLoggedIn = false;
			StorageManager.Instance.Serialize();
			ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.TeacherRemote);
		}
		else if (teacherCode.ToLower() == "o001")
		{
			// "o001" is accepted as a valid teacher code without any web request, but reports stay
			// disabled.
			yield return new WaitForSeconds(1f);
			LoginRoot.Instance.m_connectingWindow.HideWindow();
			yield return new WaitForSeconds(0.5f);
			StorageManager.UserData userDatum1 = StorageManager.Instance.GetUserData();
			userDatum1.FirstName = this.m_firstNameInput.value;
			userDatum1.LastName = this.m_lastNameInput.value;
			userDatum1.TeacherUid = this.m_teachersCodeInput.value.ToUpper();
			userDatum1.ReportsEnabled = false;
			userDatum1.LoggedInWithValidTeacherCode = true;
			userDatum1.IsLoggedIn = true;
			StorageManager.Instance.Serialize();
			this.LoginSuccessful();
		}
		else if (teacherCode.Length <= 0)
		{
			// With no code, the connecting window closes without the delays. The user is logged in
			// with no teacher and with reports off.
			LoginRoot.Instance.m_connectingWindow.HideWindow();
			StorageManager.UserData userDatum2 = StorageManager.Instance.GetUserData();
			userDatum2.FirstName = this.m_firstNameInput.value;
			userDatum2.LastName = this.m_lastNameInput.value;
			userDatum2.TeacherUid = string.Empty;
			userDatum2.ReportsEnabled = false;
			userDatum2.LoggedInWithValidTeacherCode = false;
			userDatum2.IsLoggedIn = true;
			StorageManager.Instance.Serialize();
			this.LoginSuccessful();
		}
		else
		{
			// The URL is the login URL followed by the uppercased code and a query string. For
			// example, "ab12" is sent as AB12.
			string str = string.Concat(new string[] { Global.GetLoginURL(), teacherCode.ToUpper(), "?", string.Format("{0}={1}", "API_KEY", "YOUR_API_KEY") });
			// 404 is only the starting value; the status read from the finished request replaces
			// it.
			int hTTPStatusCodeFromWWWResponse = 404;
			WWW wWW = new WWW(str);
			yield return wWW;
			hTTPStatusCodeFromWWWResponse = Global.GetHTTPStatusCodeFromWWWResponse(wWW);
			yield return new WaitForSeconds(1f);
			LoginRoot.Instance.m_connectingWindow.HideWindow();
			yield return new WaitForSeconds(0.5f);
			// Only 200 and 304 count as success. Any other status re-enables input and sign-in and
			// shows the error alert so the user can try again.
			if (hTTPStatusCodeFromWWWResponse != 200 && hTTPStatusCodeFromWWWResponse != 304)
			{
				InputManager.Instance.IsEnabled = true;
				string str1 = "Login failed!\n\nPlease check your teacher code.";
				LoginRoot.Instance.m_alertWindow.ShowWindow(true, "Error!", str1);
				this.m_signInButton.gameObject.SetActive(true);
			}
			else
			{
				StorageManager.UserData userDatum3 = StorageManager.Instance.GetUserData();
				userDatum3.FirstName = this.m_firstNameInput.value;
				userDatum3.LastName = this.m_lastNameInput.value;
				userDatum3.TeacherUid = this.m_teachersCodeInput.value.ToUpper();
				// This is the only path that turns reports on.
				userDatum3.ReportsEnabled = true;
				userDatum3.LoggedInWithValidTeacherCode = true;
				userDatum3.IsLoggedIn = true;
				StorageManager.Instance.Serialize();
				this.LoginSuccessful();
			}
		}
	}

	/// <summary>
	/// Users without a valid teacher code (the no-code path) go to the external videos explanation.
	/// "o001" and codes accepted by the lookup go through the introduction walkthrough, then the
	/// landing screen.
	/// </summary>
	private void LoginSuccessful()
	{
		bool flag = false;
		if (!StorageManager.Instance.GetUserData().LoggedInWithValidTeacherCode)
		{
			flag = true;
		}
		if (flag)
		{
			ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.ExplainExternalVideos);
		}
		else
		{
			WalkthroughRoot.m_nextWalkthroughType = WalkthroughRoot.WalkthroughType.Introduction;
			WalkthroughRoot.m_screenTypeAfterWalkthrough = ScreenManager.ScreenType.Landing;
			ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.Walkthrough);
		}
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
	}

	public void RotundaButtonClicked()
	{
		base.OnDestroy();
		ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.WorldMap);
	}

	/// <summary>
	/// The raw input values are passed; the stored TeacherUid is uppercased later.
	/// </summary>
	public void SignInButtonPressed(GameObject go)
	{
		string str;
		if (this.FieldsValid(out str))
		{
			base.StartCoroutine(this.Login(this.m_teachersCodeInput.value, this.m_firstNameInput.value, this.m_lastNameInput.value));
			return;
		}
		LoginRoot.Instance.m_alertWindow.ShowWindow(true, "Oops!", str);
	}

	public void Update()
	{
	}
}
