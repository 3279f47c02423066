/*
 * Root of the login screen. It holds the alert window, the connecting window and the online panel,
 * exposes itself through a lazily found static instance, and activates the online panel on Awake.
 */
using System;
using UnityEngine;

public class LoginRoot : Base
{
	private static LoginRoot m_instance;

	public LoginAlertWindow m_alertWindow;

	public Window m_connectingWindow;

	public LoginOnlinePanel m_onlinePanel;

	public UILabel m_optionalTeacherCodeLabel;

	public UILabel m_versionNumberLabel;

	/// <summary>
	/// The instance is found with FindObjectOfType on first access and cached. It is cleared in
	/// OnDestroy and on quit, so a later scene doesn't get a destroyed instance.
	/// </summary>
	public static LoginRoot Instance
	{
		get {
			if (LoginRoot.m_instance == null)
			{
				LoginRoot.m_instance = UnityEngine.Object.FindObjectOfType(typeof(LoginRoot)) as LoginRoot;
			}
			return LoginRoot.m_instance;
		}
	}

	public LoginRoot()
	{
	}

	public override void Awake()
	{
		base.Awake();
		NGUITools.SetActive(this.m_onlinePanel.gameObject, true);
		// The version label is optional and is filled only when it has been assigned.
		if (this.m_versionNumberLabel != null)
		{
			this.m_versionNumberLabel.text = "v1.10.0";
		}
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		this.m_alertWindow = null;
		this.m_connectingWindow = null;
		this.m_onlinePanel = null;
		LoginRoot.m_instance = null;
	}

	private void OnApplicationQuit()
	{
		LoginRoot.m_instance = null;
	}
}
