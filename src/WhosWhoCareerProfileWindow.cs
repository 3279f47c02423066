/*
 * Popup that shows a career's profile. ShowWindow opens the base window, looks up the profile info
 * for the career and builds the body text from its sections. The close button plays the default
 * click and hides the window.
 */
using UnityEngine;

public class WhosWhoCareerProfileWindow : CommonMenuWindow
{
    public UILabel m_headerLabel;
    public UILabel m_bodyLabel;
    public UISprite m_photoSprite;

    public override void Awake()
    {
        base.Awake();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

	// Use this for initialization
    public override void Start()
    {
        base.Start();
    }

    public void ShowWindow(WhosWhoRoot.CareerType careerType)
    {
        base.ShowWindow(true);

        // The career's integer value is used as the index into m_careerProfileInfo, so the array
        // order must follow the CareerType order.
        WhosWhoRoot.CareerProfileInfo careerProfileInfo = WhosWhoRoot.Instance.m_careerProfileInfo[(int)careerType];
        m_headerLabel.text = WhosWhoRoot.CareerTypeToName(careerType);
        // Each heading is wrapped in NGUI color markup, which makes it black, and [-] returns to
        // the previous color for the value that follows.
        string bodyText = "[000000]NAME:[-]\n" + careerProfileInfo.m_personName +
            "\n\n[000000]EDUCATION:[-]\n" + careerProfileInfo.m_education +
            "\n\n[000000]JOB DESCRIPTION:[-]\n" + careerProfileInfo.m_jobDescription +
            "\n\n[000000]UNIQUE PART OF THE JOB:[-]\n" + careerProfileInfo.m_uniquePartOfTheJob +
            "\n\n[000000]HELP FEED THE WORLD BY:[-]\n" + careerProfileInfo.m_helpFeedTheWorldBy;
        m_bodyLabel.text = bodyText;
        m_photoSprite.spriteName = WhosWhoRoot.CareerTypeToSprite(careerType);
    }

    public void CloseButtonPressed(GameObject go)
    {
        AudioManager.Instance.PlayDefaultButtonClick();
        HideWindow();
    }
}
