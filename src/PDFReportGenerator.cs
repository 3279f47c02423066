/*
 * Makes a report PDF from saved report data and posts it, with the student's name and teacher
 * code, to the report server. Instance returns the one generator, creating it if there is none.
 * Awake installs a font resolver and keeps the object across scene loads. GenerateReportPage
 * waits, builds the PDF with BuildReportPDF, posts it, and on HTTP 200 marks that page as sent and
 * saves storage. TakeJpgScreenShot stores the screen size that BuildReportPDF later uses to size
 * the Who's Who frame, so it must finish before that page is generated.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

/// <summary>
/// Builds one report page as a PDF from the save's report data and sends it with the student's
/// name and teacher code to the report server.
/// </summary>
public class PDFReportGenerator : Base
{
	static PDFReportGenerator m_instance = null;

	public static PDFReportGenerator Instance
	{
		get
		{
			// The scene is searched only while nothing is cached. A new object is created only
			// when the search also finds none.
			if (m_instance == null)
			{
				m_instance = FindObjectOfType(typeof(PDFReportGenerator)) as PDFReportGenerator;

				if (m_instance == null)
				{
					GameObject generatorObj = new GameObject("PDFReportGenerator");
					m_instance = generatorObj.AddComponent<PDFReportGenerator>();
				}
			}

			return m_instance;
		}
	}

	public enum ReportPage
	{
		None = 0,
		Notes,
		Sustainability,
		WhereInTheWorld,
		WhosWho,
		LandUse
	}

	public delegate void ReportSentDelegate(bool reportSentSuccessfully, string response);

	const string FONT_NAME = "DejaVu Sans";

	// PDFsharp finds no fonts by itself on Linux; every face is the machine's DejaVu Sans.
	class FontResolver : IFontResolver
	{
		public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
		{
			// Every request maps to the one face name, whatever the family, bold or italic flags.
			// GetFont receives that name and answers with the same file.
			return new FontResolverInfo("DejaVuSans");
		}

		public byte[] GetFont(string faceName)
		{
			return File.ReadAllBytes("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf");
		}
	}

	void OnApplicationQuit()
	{
		// Clears the cached reference so the static does not outlive the object.
		m_instance = null;
	}

	public override void Awake()
	{
		base.Awake();

		// The resolver is global to PDFsharp. It is installed only when none is set, so a second
		// generator keeps the first one's resolver.
		if (GlobalFontSettings.FontResolver == null)
		{
			GlobalFontSettings.FontResolver = new FontResolver();
		}

		// Kept across scene loads, so Instance keeps returning this object after a screen change.
		DontDestroyOnLoad(gameObject);
	}

	public override void OnDestroy()
	{
		base.OnDestroy();

		m_instance = null;
	}

	public IEnumerator GenerateReportPage(ReportPage reportPage, float delay, ReportSentDelegate reportSent)
	{
		yield return new WaitForSeconds(delay);

		StorageManager.UserData userData = StorageManager.Instance.GetUserData();

		WWWForm form = new WWWForm();
		form.AddField("API_KEY", Global.SERVER_API_KEY);
		form.AddField("teacher_uid", userData.TeacherUid);
		form.AddField("first_name", userData.FirstName);
		form.AddField("last_name", userData.LastName);
		form.AddField("report_page", reportPage.ToString());
		// The PDF is built after the delay, so it reflects report data as it stands when the wait
		// ends. The attachment is named after the page, for example "Notes.pdf".
		form.AddBinaryData("report", BuildReportPDF(reportPage, userData), reportPage + ".pdf", "application/pdf");

		WWW www = new WWW(Global.GetReportURL(), form);
		yield return www;

		// Only status 200 counts as sent. Any other status or a failed request leaves
		// m_didSendReport unset and storage unsaved.
		bool reportSentSuccessfully = Global.GetHTTPStatusCodeFromWWWResponse(www) == 200;
		if (reportSentSuccessfully)
		{
			StorageManager.ReportData reportData = StorageManager.Instance.GetReportData();
			switch (reportPage)
			{
			case ReportPage.Notes: reportData.m_notesReportData.m_didSendReport = true; break;
			case ReportPage.Sustainability: reportData.m_sustainabilityReportData.m_didSendReport = true; break;
			case ReportPage.WhereInTheWorld: reportData.m_whereInTheWorldReportData.m_didSendReport = true; break;
			case ReportPage.WhosWho: reportData.m_whosWhoReportData.m_didSendReport = true; break;
			case ReportPage.LandUse: reportData.m_landUseReportData.m_didSendReport = true; break;
			}
			// Persists the flag just set, so the page stays marked as sent after a restart.
			StorageManager.Instance.Serialize();
		}

		// The callback runs on success and failure alike. It gets the response body, or the error
		// text when the body is empty.
		reportSent(reportSentSuccessfully, string.IsNullOrEmpty(www.text) ? www.error : www.text);
	}

	/// <summary>
	/// There is no renderer, so the screenshot is a blank image of the screen's size; the Who's Who
	/// report keeps that size and its page shows the blank frame.
	/// </summary>
	public IEnumerator TakeJpgScreenShot(float delay, int quality, Action screenshotTaken)
	{
		yield return new WaitForSeconds(delay);
		// Runs after the frame is drawn, once the delay has passed.
		yield return new WaitForEndOfFrame();

		StorageManager.WhosWhoReportData whosWhoReportData = StorageManager.Instance.GetReportData().m_whosWhoReportData;
		whosWhoReportData.m_screenshotWidth = Screen.width;
		whosWhoReportData.m_screenshotHeight = Screen.height;

		// Called only after the size is stored, so the caller can then generate the Who's Who
		// page.
		screenshotTaken();
	}

	byte[] BuildReportPDF(ReportPage reportPage, StorageManager.UserData userData)
	{
		StorageManager.ReportData reportData = StorageManager.Instance.GetReportData();
		string studentName = userData.FirstName + " " + userData.LastName;
		string body = "Student: " + studentName + "\nTeacher code: " + userData.TeacherUid + "\n\n";
		float screenshotHeight = 0.0f;

		switch (reportPage)
		{
		case ReportPage.Notes:
			body += reportData.m_notesReportData.m_answer;
			break;
		case ReportPage.Sustainability:
			StorageManager.SustainabilityReportData sustainability = reportData.m_sustainabilityReportData;
			body += "Canada: " + sustainability.m_canadaSustainabilityScore + BarrelText(sustainability.m_canadaBarrel);
			body += "\nKenya: " + sustainability.m_kenyaSustainabilityScore + BarrelText(sustainability.m_kenyaBarrel);
			body += "\nIndia: " + sustainability.m_indiaSustainabilityScore + BarrelText(sustainability.m_indiaBarrel);
			break;
		case ReportPage.WhereInTheWorld:
			StorageManager.WhereInTheWorldReportData whereInTheWorld = reportData.m_whereInTheWorldReportData;
			body += "Final score: " + whereInTheWorld.m_finalScore + "\nBest streak: X" + whereInTheWorld.m_maxScoreStreak;
			foreach (KeyValuePair<string, string> kvp in whereInTheWorld.m_openEndedQuestionsAndAnswers)
			{
				body += "\n\n" + kvp.Key + "\n" + kvp.Value;
			}
			break;
		case ReportPage.WhosWho:
			StorageManager.WhosWhoReportData whosWho = reportData.m_whosWhoReportData;
			body += "Career: " + whosWho.m_choseCareerName + "\n\n" + whosWho.m_choseCareerEssay;
			// A zero width means no size was recorded, so no frame is drawn. For example, a 1920
			// by 1080 screen gives 300 * 1080 / 1920 = 168.75 points of frame height at a fixed
			// 300-point width.
			if (whosWho.m_screenshotWidth > 0)
				screenshotHeight = 300.0f * whosWho.m_screenshotHeight / whosWho.m_screenshotWidth;
			break;
		case ReportPage.LandUse:
			StorageManager.LandUseReportData landUse = reportData.m_landUseReportData;
			body += "Natural: " + landUse.m_naturalAnswer + "\nUrban: " + landUse.m_urbanAnswer + "\nAgriculture: " + landUse.m_agricultureAnswer;
			body += "\n\n2012 land, ice, water (guess, actual): " + string.Join(", ", landUse.m_2012LandIceWaterGuessAndActual);
			body += "\n1900 natural, urban, agriculture (guess, actual): " + string.Join(", ", landUse.m_1900NaturalUrbanAgricultureGuessAndActual);
			body += "\n2000 natural, urban, agriculture (guess, actual): " + string.Join(", ", landUse.m_2000NaturalUrbanAgricultureGuessAndActual);
			body += "\n2050 natural, urban, agriculture (guess, actual): " + string.Join(", ", landUse.m_2050NaturalUrbanAgricultureGuessAndActual);
			break;
		}

		PdfDocument document = new PdfDocument();
		document.Info.Title = reportPage.ToString();
		document.Info.Author = studentName;
		PdfPage page = document.AddPage();
		// Layout in points: the title sits at (40, 50) and the frame's top is at 70. The body
		// starts at 80 plus the frame height, so it clears the frame by 10. The body is the page
		// width minus two 40-point margins wide, and the page height minus 120 and the frame
		// height tall.
		using (XGraphics gfx = XGraphics.FromPdfPage(page))
		{
			gfx.DrawString(reportPage.ToString() + " Report", new XFont(FONT_NAME, 18), XBrushes.Black, new XPoint(40, 50));
			if (screenshotHeight > 0.0f)
				gfx.DrawRectangle(XPens.Gray, XBrushes.White, 40, 70, 300, screenshotHeight);
			new XTextFormatter(gfx).DrawString(body, new XFont(FONT_NAME, 11), XBrushes.Black, new XRect(40, 80 + screenshotHeight, page.Width.Point - 80, page.Height.Point - 120 - screenshotHeight));
		}

		MemoryStream stream = new MemoryStream();
		// Save writes the whole document into the stream, and ToArray returns its bytes for the
		// form.
		document.Save(stream);
		return stream.ToArray();
	}

	static string BarrelText(Dictionary<WorldResources.ResourceType, int> barrel)
	{
		string text = string.Empty;
		foreach (KeyValuePair<WorldResources.ResourceType, int> kvp in barrel)
		{
			// Each entry goes on its own indented line as "Key: value%", in the dictionary's
			// enumeration order.
			text += "\n    " + kvp.Key + ": " + kvp.Value + "%";
		}
		return text;
	}
}
