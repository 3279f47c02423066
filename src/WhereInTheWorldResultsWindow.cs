/*
 * Runs the end-of-game results panel. Show fades the panel in while sliding it up, starts the
 * total-score tally from zero and starts a looping tally sound. Update stops that sound once the
 * tally reports it is finished. Each frame this component runs, Update also keeps the
 * questionnaire's submit button hidden. ContinueButtonPressed copies the score, the streak and the
 * open-ended answers into the stored report data, serializes it and loads the landing screen.
 * OnDestroy also removes the looping sound if it is still playing.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class WhereInTheWorldResultsWindow : Base
{
    public UILabel m_maxScoreStreakLabel;

    public NumberTally m_totalScoreTally;
    
    public AudioClip m_tallyAudioClip;
    /// <summary>
    /// Holds the looping source from AudioManager.Play. Null means no tally sound is playing, which
    /// lets Show avoid starting a second loop.
    /// </summary>
    AudioSource m_loopingTallyAudioSource = null;
    
    int m_totalScore = 0;
    int m_maxScoreStreak = 0;

    public override void Awake()
    {
        base.Awake();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        if(m_loopingTallyAudioSource != null)
        {
            Destroy(m_loopingTallyAudioSource.gameObject);
            m_loopingTallyAudioSource = null;
        }
    }

    public override void Start()
    {
        base.Start();
    }

    public void Show(int totalScore, int maxScoreStreak)
    {
        UICamera.selectedObject = null;

        m_totalScore = totalScore;
        m_maxScoreStreak = maxScoreStreak;

        NGUITools.SetActive(gameObject, true);
        UIPanel panel = gameObject.GetComponent<UIPanel>();
        panel.alpha = 0.0f;
        HOTween.To(panel, 2.0f, new TweenParms().Prop("alpha", 1.0f));
        // The panel starts 50 units below its default position and tweens back over the same 2
        // seconds as the alpha fade, so it rises while it appears.
        panel.transform.localPosition = DefaultLocalPosition + new Vector3(0.0f, -50.0f, 0.0f);
        HOTween.To(panel.transform, 2.0f, new TweenParms().Prop("localPosition", DefaultLocalPosition));

        m_totalScoreTally.m_postfix = " pts";
        // Sets zero with the true flag first, then the real total with false. Update watches
        // IsFinished on this tally to know when to silence the loop.
        m_totalScoreTally.SetValue(0, true);
        m_totalScoreTally.SetValue(totalScore, false);
        // For example, a streak of 4 shows as "X4".
        m_maxScoreStreakLabel.text = "X" + maxScoreStreak;

        // Show also hides the submit button once. Update repeats this every frame in case
        // something turns it back on.
        UIImageButton submitButton = WhereInTheWorldRoot.Instance.m_questionnaire.m_submitButton;
        if(submitButton.gameObject.activeSelf)
        {
            NGUITools.SetActive(submitButton.gameObject, false);
        }

        if(m_loopingTallyAudioSource == null)
        {
            m_loopingTallyAudioSource = AudioManager.Instance.Play(m_tallyAudioClip, null, true, 1.0f, 1.0f);
        }
    }

    public void ContinueButtonPressed(GameObject go)
    {
        //Save the data
        StorageManager.ReportData reportData = StorageManager.Instance.GetReportData();
        reportData.m_whereInTheWorldReportData.m_isComplete = true;
        reportData.m_whereInTheWorldReportData.m_didSendReport = false;
        reportData.m_whereInTheWorldReportData.m_finalScore = m_totalScore;
        reportData.m_whereInTheWorldReportData.m_maxScoreStreak = m_maxScoreStreak;

        List<KeyValuePair<string, string>> list = WhereInTheWorldRoot.Instance.m_questionnaire.AnsweredOpenEndedQuestions;
        // The answers are cleared before copying, so pressing Continue again replaces the list
        // instead of adding duplicates.
        reportData.m_whereInTheWorldReportData.m_openEndedQuestionsAndAnswers.Clear();
        foreach(KeyValuePair<string, string> kvp in list)
        {
            reportData.m_whereInTheWorldReportData.m_openEndedQuestionsAndAnswers.Add(kvp);
        }

        // Written to storage before the screen change, so the data is saved before this window
        // goes away.
        StorageManager.Instance.Serialize();

        AudioManager.Instance.PlayDefaultButtonClick();

        ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.Landing);
    }

    public void Update()
    {
        UIImageButton submitButton = WhereInTheWorldRoot.Instance.m_questionnaire.m_submitButton;
        if(submitButton.gameObject.activeSelf)
        {
            NGUITools.SetActive(submitButton.gameObject, false);
        }

        // When the tally finishes, the audio object is destroyed and the field is cleared, so
        // OnDestroy will not destroy it a second time.
        if(m_totalScoreTally.IsFinished)
        {
            if(m_loopingTallyAudioSource != null)
            {
                Destroy(m_loopingTallyAudioSource.gameObject);
                m_loopingTallyAudioSource = null;
            }
        }
    }
}
