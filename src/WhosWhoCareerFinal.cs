/*
 * Runs the closing career screen. It fades the logo in and shows either the inside or the outside
 * portrait, based on the first answer, filled with the selected career. Continue saves the report
 * marked incomplete and starts a JPG screenshot coroutine on PDFReportGenerator. When that
 * finishes, ScreenshotFinished marks the report complete, saves again and loads the landing
 * screen.
 */
using UnityEngine;
using Holoville.HOTween;

public class WhosWhoCareerFinal : WhosWhoCareerBase
{
    public WhosWhoVariableCareerLabel[] m_careerLabels;
    public UISprite m_careerSprite;
    public WhosWhoQuestionnaireWindow m_questionnaire;
    public UISprite m_logo;

    [System.Serializable]
    public class Portrait
    {
        public UISprite m_frameSprite;
        public UISprite m_pictureSprite;
        public UILabel m_careerLabel;

        /// <summary>
        /// Activates or deactivates all three parts. When showing, it resets each part to
        /// transparent, fades it in over half a second, and plays the reveal effect and the appear
        /// sound. Hiding deactivates the parts at once, without a fade.
        /// </summary>
        public void Show(bool value)
        {
            NGUITools.SetActive(m_frameSprite.gameObject, value);
            NGUITools.SetActive(m_pictureSprite.gameObject, value);
            NGUITools.SetActive(m_careerLabel.gameObject, value);
            if(value)
            {
                m_frameSprite.alpha = 0.0f;
                m_pictureSprite.alpha = 0.0f;
                m_careerLabel.alpha = 0.0f;
                HOTween.To(m_frameSprite, 0.5f, new TweenParms().Prop("alpha", 1.0f));
                HOTween.To(m_pictureSprite, 0.5f, new TweenParms().Prop("alpha", 1.0f));
                HOTween.To(m_careerLabel, 0.5f, new TweenParms().Prop("alpha", 1.0f));

                WhosWhoRoot.Instance.ShowRevealEffect(m_pictureSprite.gameObject, Vector4.zero);
                AudioManager.Instance.Play(WhosWhoRoot.Instance.m_objectAppearAudioClip, null, false, 1.0f, 1.0f);
            }
        }

        public void SetCareer(WhosWhoRoot.CareerType career)
        {
            m_pictureSprite.spriteName = WhosWhoRoot.CareerTypeToSprite(career);
            m_careerLabel.text = WhosWhoRoot.CareerTypeToName(career);
        }
    }
    public Portrait m_insidePortrait;
    public Portrait m_outsidePortrait;
    

    public override void StartCareerScreen()
    {
        NGUITools.SetActive(m_logo.gameObject, true);
        HOTween.To(m_logo, 0.5f, new TweenParms().Prop("alpha", 1.0f));
            
        // A nonzero first answer selects the inside portrait, and zero selects the outside one, so
        // exactly one portrait is shown.
        bool insideSelected = (WhosWhoRoot.Instance.m_questionnaireWindow.PlayerAnswers[0] != 0) ? true : false;
        m_insidePortrait.Show(insideSelected);
        m_outsidePortrait.Show(!insideSelected);

        if(insideSelected)
        {
            m_insidePortrait.SetCareer(WhosWhoRoot.Instance.m_questionnaireWindow.m_selectedCareer);
        }
        else
        {
            m_outsidePortrait.SetCareer(WhosWhoRoot.Instance.m_questionnaireWindow.m_selectedCareer);
        }
    }

    public void ContinueButtonPressed(GameObject go)
    {
        // The pressed button is hidden so it cannot start a second save and screenshot.
        NGUITools.SetActive(go, false);
        
        //Save the data
        StorageManager.ReportData reportData = StorageManager.Instance.GetReportData();
        // The report stays marked incomplete until the screenshot callback sets it complete and
        // saves again.
        reportData.m_whosWhoReportData.m_isComplete = false;
        reportData.m_whosWhoReportData.m_didSendReport = false;
        reportData.m_whosWhoReportData.m_choseCareerName = WhosWhoRoot.CareerTypeToName(WhosWhoRoot.Instance.m_questionnaireWindow.m_selectedCareer);
        reportData.m_whosWhoReportData.m_choseCareerEssay = WhosWhoRoot.Instance.m_questionnaireWindow.m_selectedCareerEssay;
        StorageManager.Instance.Serialize();

        // ScreenshotFinished is passed as the callback, so the completion save and the screen
        // change wait for the coroutine.
        PDFReportGenerator.Instance.StartCoroutine(PDFReportGenerator.Instance.TakeJpgScreenShot(1.0f, 95, ScreenshotFinished));
    }

    void ScreenshotFinished()
    {
        StorageManager.ReportData reportData = StorageManager.Instance.GetReportData();
        reportData.m_whosWhoReportData.m_isComplete = true;
        StorageManager.Instance.Serialize();

        ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.Landing);
    }
}
