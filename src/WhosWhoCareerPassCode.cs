/*
 * Starts with an empty code field and a hidden continue button. Each frame, it shows the button
 * only while the lowercased input passes CodeGenerator's classroom-code check.
 */
using UnityEngine;

public class WhosWhoCareerPassCode : WhosWhoCareerBase
{
    public UIImageButton m_continueButton;
    public UIInput m_codeInput;
    
    public override void Awake()
    {
        base.Awake();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void StartCareerScreen()
    {
        m_codeInput.value = string.Empty;

        m_continueButton.gameObject.SetActive(false);
    }

    public void Update()
    {
        // The input is lowercased before the check, so capitals typed by the player are compared
        // in lowercase.
        m_continueButton.gameObject.SetActive(CodeGenerator.IsValidCode(Global.RoomType.Classroom, m_codeInput.value.ToLower()));
    }
}
