/*
 * Modal window that asks for a pass code for a room type. Once the typed code is valid, the user
 * can continue to the screen chosen when the window was opened.
 */
using System;
using UnityEngine;

public class LandingPassCodeWindow : Window
{
	public UIImageButton m_continueButton;

	public UIInput m_codeInput;

	public UILabel m_tempCodeLabel;

	private ScreenManager.ScreenType m_nextScreenType;

	private Global.RoomType m_roomType;

	public LandingPassCodeWindow()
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

	/// <summary>
	/// Any previous entry is cleared, and continue stays hidden until Update sees a valid code.
	/// </summary>
	public void ShowWindow(Global.RoomType roomType, string examplePassCode, ScreenManager.ScreenType nextScreenType)
	{
		base.ShowWindow(true);
		this.m_nextScreenType = nextScreenType;
		this.m_roomType = roomType;
		this.m_codeInput.value = string.Empty;
		this.m_continueButton.gameObject.SetActive(false);
	}

	public override void HideWindow()
	{
		base.HideWindow();
	}

	/// <summary>
	/// This check runs every frame. The continue button is shown only while the lowercased input is
	/// valid for the stored room type, so upper- and lowercase entries are treated alike.
	/// </summary>
	public void Update()
	{
		this.m_continueButton.gameObject.SetActive(CodeGenerator.IsValidCode(this.m_roomType, this.m_codeInput.value.ToLower()));
	}

	private void CloseButtonPressed(GameObject go)
	{
		this.HideWindow();
	}

	private void ContinueButtonPressed(GameObject go)
	{
		this.HideWindow();
		ScreenManager.Instance.LoadAndChangeScreen(this.m_nextScreenType);
	}
}
