/*
 * Holder for the common menu's windows, reached through a lazily found Instance by the menu panel
 * and the windows. It also keeps a static TimeScale, which CommonMenuMenuPanel sets to 0 while the
 * menu is open and back to 1 on closing.
 */
using UnityEngine;
using System.Xml.Serialization;

public class CommonMenuRoot : Base
{
    public CommonMenuSettingsWindow m_settingsWindow;
    public CommonMenuResetConfirmationWindow m_resetConfirmationWindow;
    public CommonMenuInformationWindow m_informationWindow;
    public CommonMenuExitConfirmationWindow m_exitConfirmationWindow;
    public CommonMenuGetInvolvedWindow m_getInvolvedWindow;
    public CommonMenuVideoWindow m_videoWindow;
    public CommonMenuLogoutConfirmationWindow m_logoutConfirmationWindow;

    private static CommonMenuRoot m_instance;
    /// <summary>
    /// The scene is searched with FindObjectOfType only while the cached reference is null. If no
    /// CommonMenuRoot exists, this returns null and searches again on the next access.
    /// </summary>
    public static CommonMenuRoot Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = FindObjectOfType(typeof(CommonMenuRoot)) as CommonMenuRoot;
            }
            return m_instance;
        }
    }

    void OnApplicationQuit()
    {
        // release reference on exit
        m_instance = null;
    }

    public override void Awake()
    {
        base.Awake();
        // TimeScale is static and outlives this object, so it is reset to 1 here and in OnDestroy;
        // a 0 left by an open menu would otherwise carry over into the next scene.
        m_timeScale = 1.0f;
    }

    public override void Start()
    {
        base.Start();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        m_timeScale = 1.0f;
    }

    private static float m_timeScale = 1;
    public static float TimeScale
    {
        get { return m_timeScale; }
        set { m_timeScale = value; }
    }
}
