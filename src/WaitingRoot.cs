/*
 * Root of the waiting screen: it shows the continue button only while the lower-cased input is a
 * valid Rotunda code, and pressing it loads the world map.
 */
using UnityEngine;

public class WaitingRoot : Base
{
    public UIPanel m_mainPanel;
    public UIInput m_codeInput;
    public UIImageButton m_continueButton;

    public override void Awake()
    {
        base.Awake();

        ScreenManager.Instance.SetCurrentScreen(ScreenManager.ScreenType.Waiting);

        m_continueButton.gameObject.SetActive(false);
    }

    public override void Start()
    {
        base.Start();

        AudioManager.Instance.ChangeMusicTrack(null, true, 2.0f,2.0f);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        m_mainPanel = null;
        m_codeInput = null;
        m_continueButton = null;
    }

    public void Update()
    {
        // Checked every frame, so the button appears or disappears as the text changes.
        m_continueButton.gameObject.SetActive(CodeGenerator.IsValidCode(Global.RoomType.Rotunda, m_codeInput.value.ToLower()));
    }

    public void ContinueButtonPressed(GameObject go)
    {
        ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.WorldMap);
    }
}
