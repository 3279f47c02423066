/*
 * A singleton that, while a user is logged in with reports enabled, sends completed report pages
 * one at a time. From Idle, it picks the first complete, unsent page and starts
 * PDFReportGenerator's coroutine, then moves to Sending. The finish callback shows a status banner
 * and moves to ShowingBanner. After BANNER_SHOW_TIME seconds it returns to Idle and checks again.
 */
using UnityEngine;

public class ReportManager : Base
{
	static ReportManager m_instance = null;

	public static ReportManager Instance
	{
		get 
		{
			// On first access, an instance already in the scene is used; if there is none, a new
			// GameObject is created to host one.
			if (m_instance == null)
			{
				m_instance = FindObjectOfType(typeof(ReportManager)) as ReportManager;
				
				if (m_instance == null)
				{
					GameObject rotoundObj = new GameObject("ReportManager");
					m_instance = rotoundObj.AddComponent<ReportManager>();
				}
			}			

			return m_instance;
		}
	}

	void OnApplicationQuit() 
	{
		m_instance = null;
	}
	
	public override void Awake() 
	{
		base.Awake();

		m_reportState = ReportState.Idle;
		m_currentReportPage = PDFReportGenerator.ReportPage.None;

		// DontDestroyOnLoad applies only to root objects, so a parented manager stays with its
		// scene.
		if (transform.parent == null)
		{
			DontDestroyOnLoad(gameObject);
		}
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
		
		m_instance = null;
	}

	public enum ReportState
	{
		Idle = 0,
		Sending,
		ShowingBanner
	}

	ReportState m_reportState = ReportState.Idle;

	public const float BANNER_SHOW_TIME = 3.0f;
	float m_timer = 0.0f;

	PDFReportGenerator.ReportPage m_currentReportPage = PDFReportGenerator.ReportPage.None;

	void Update()
	{
		switch (m_reportState) 
		{
		case ReportState.Idle:
			UpdateStateIdle();
			break;
		// Nothing runs while Sending; only ReportGenerationFinished leaves this state.
		case ReportState.Sending:
			break;
		case ReportState.ShowingBanner:
			UpdateStateShowingBanner();
			break;
		}
	}

	void UpdateStateIdle()
	{
		StorageManager.UserData userData = StorageManager.Instance.GetUserData();
		
		if (!userData.IsLoggedIn)
			return;
		
		if (!userData.ReportsEnabled)
			return;

		PDFReportGenerator.ReportPage readyReportPage = PDFReportGenerator.ReportPage.None;

		bool m_didSendNotesReport = false;
		bool m_didSendSustainabilityReport = false;
		bool m_didSendWhereInTheWorldReport = false;
		bool m_didSendWhosWhoReport = false;

		StorageManager.ReportData reportData = StorageManager.Instance.GetReportData();

		// Priority order is Notes, Sustainability, WhereInTheWorld, WhosWho, then LandUse; only the
		// first ready report is sent per pass.
		if (reportData.m_notesReportData.m_isComplete && (!reportData.m_notesReportData.m_didSendReport || m_didSendNotesReport))
		{
			readyReportPage = PDFReportGenerator.ReportPage.Notes;
		}
		else if (reportData.m_sustainabilityReportData.m_isComplete && (!reportData.m_sustainabilityReportData.m_didSendReport || m_didSendSustainabilityReport))
		{
			readyReportPage = PDFReportGenerator.ReportPage.Sustainability;
		}
		else if (reportData.m_whereInTheWorldReportData.m_isComplete && (!reportData.m_whereInTheWorldReportData.m_didSendReport || m_didSendWhereInTheWorldReport))
		{
			readyReportPage = PDFReportGenerator.ReportPage.WhereInTheWorld;
		}
		else if (reportData.m_whosWhoReportData.m_isComplete && (!reportData.m_whosWhoReportData.m_didSendReport || m_didSendWhosWhoReport))
		{
			readyReportPage = PDFReportGenerator.ReportPage.WhosWho;
		}
		else if (reportData.m_landUseReportData.m_isComplete && !reportData.m_landUseReportData.m_didSendReport)
		{
			readyReportPage = PDFReportGenerator.ReportPage.LandUse;
		}

		if (readyReportPage != PDFReportGenerator.ReportPage.None)
		{
			m_currentReportPage = readyReportPage;
			// The state changes before the coroutine starts, so later frames cannot start a second
			// report.
			m_reportState = ReportState.Sending;
			PDFReportGenerator.Instance.StartCoroutine(PDFReportGenerator.Instance.GenerateReportPage(m_currentReportPage, 0.0f, ReportGenerationFinished));
		}
	}

	void ReportGenerationFinished(bool reportSentSuccessfully, string response)
	{
		string reportMessage = string.Empty;
		ScreenManager.StatusBarType statusBarType = ScreenManager.StatusBarType.Info;

		// Success and failure both lead to ShowingBanner; on failure, the generator's response is
		// added to the message.
		if (reportSentSuccessfully)
		{
			reportMessage = "Report Sent";
			statusBarType = ScreenManager.StatusBarType.Info;
		}
		else
		{
			reportMessage = "Failed to send report! : " + response;
			statusBarType = ScreenManager.StatusBarType.Error;
		}

		ScreenManager.Instance.ShowStatusBar(reportMessage, statusBarType, BANNER_SHOW_TIME);

		m_reportState = ReportState.ShowingBanner;
		m_currentReportPage = PDFReportGenerator.ReportPage.None;

		// Idle checks resume after the same 3 seconds that were passed to ShowStatusBar.
		m_timer = BANNER_SHOW_TIME;
	}

	void UpdateStateShowingBanner()
	{
		m_timer -= Time.deltaTime;

		if (m_timer <= 0.0f)
		{
			// Back in Idle, the readiness check runs again, so any page that is still complete and
			// not marked as sent is picked again.
			m_reportState = ReportState.Idle;
		}
	}
}
