/*
 * Alert popup for the login screen that shows a title and a message; the OK and close buttons both
 * just hide it.
 */
using UnityEngine;

public class LoginAlertWindow : Window
{
	public UILabel m_headerLabel;

	public UILabel m_messageLabel;

	public LoginAlertWindow()
	{
	}

	public override void Awake()
	{
		base.Awake();
	}

	private void CloseButtonPressed(GameObject go)
	{
		this.HideWindow();
	}

	public override void HideWindow()
	{
		base.HideWindow();
	}

	private void OkButtonPressed(GameObject go)
	{
		this.HideWindow();
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
	}

	/// <summary>
	/// The labels are set after the base show, so the text is replaced every time the window opens.
	/// </summary>
	public void ShowWindow(bool modal, string title, string message)
	{
		base.ShowWindow(modal);
		this.m_headerLabel.text = title;
		this.m_messageLabel.text = message;
	}
}
