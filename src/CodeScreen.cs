using UnityEngine;

// Shows on the shared display the code that the teacher's remote sent, and reports its state
// back to the remote.
public class CodeScreen : SharedScreenBaseScreen
{
    public UILabel m_codeLabel = null;

    public enum CodeState
    {
        NoCode,
        ShowingCode,
    };

    private NetworkPlayer m_clientThatTriggeredTheCode;
    private CodeState m_codeState = CodeState.NoCode;

    public void Show(NetworkPlayer networkPlayer, string code)
    {
        base.Show();

        m_clientThatTriggeredTheCode = networkPlayer;
        m_codeLabel.text = code;

        m_codeState = CodeState.ShowingCode;
        SharedScreenManager.Instance.StateChangedOnServer(networkPlayer);
    }

    public override void Hide()
    {
        base.Hide();

        m_codeState = CodeState.NoCode;
        SharedScreenManager.Instance.StateChangedOnServer(m_clientThatTriggeredTheCode);
    }

    public CodeState CurrentCodeState
    {
        get { return m_codeState; }
    }
}
