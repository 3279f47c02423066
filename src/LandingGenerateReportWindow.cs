/*
 * Modal status window for sending a report page. It shows a sending message, hides the continue
 * button and asks PDFReportGenerator to generate and send the page. The callback shows the outcome
 * and brings the button back.
 */
using UnityEngine;

public class LandingGenerateReportWindow : Window
{
	public UIImageButton m_continueButton;

	public UILabel m_bodyLabel;

	public LandingGenerateReportWindow()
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

	public void ShowWindow(PDFReportGenerator.ReportPage reportPage)
	{
		base.ShowWindow(true);
		this.m_bodyLabel.text = "Sending report...";
		NGUITools.SetActive(this.m_continueButton.gameObject, false);
		// The coroutine runs on the generator's own MonoBehaviour, not on this window; 0.5f is
		// passed through to GenerateReportPage.
		PDFReportGenerator.Instance.StartCoroutine(PDFReportGenerator.Instance.GenerateReportPage(reportPage, 0.5f, new PDFReportGenerator.ReportSentDelegate(this.ReportGenerationFinished)));
	}

	public override void HideWindow()
	{
		base.HideWindow();
	}

	private void ReportGenerationFinished(bool reportSentSuccessfully, string response)
	{
		if (reportSentSuccessfully)
		{
			this.m_bodyLabel.text = "Report Sent";
		}
		else
		{
			// On failure the response string is shown under the error line.
			this.m_bodyLabel.text = string.Concat("Failed to send report!\n", response);
		}
		NGUITools.SetActive(this.m_continueButton.gameObject, true);
	}

	private void ContinueButtonPressed(GameObject go)
	{
		NGUITools.SetActive(this.m_continueButton.gameObject, false);
		this.HideWindow();
	}
}
