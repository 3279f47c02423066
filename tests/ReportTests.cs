/*
 * Checks how finished reports reach a local HTTP server: each test writes a save for a logged-in
 * student with chosen report data, boots the game, then watches the status bar text, the server's
 * received.txt listing and the save. The constructor starts a ServerStandIn and points
 * GAME_SERVER_URL at its port, and Dispose stops it and unsets the variable. Cases cover a
 * successful send, a refused teacher code, an unreachable server, an offline code, the order and
 * spacing of several reports, and a WhosWho report finished by its screenshot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using PdfSharp.Pdf.IO;
using UnityEngine;
using Xunit;

public class ReportTests : EngineTest
{
	/// <summary>
	/// The port is read back from Port rather than fixed; the tests expect AB12 to be accepted and
	/// ZZ99 to get a 404 reply.
	/// </summary>
	readonly ServerStandIn m_server = ServerStandIn.Start(0, new[] { "AB12" });

	public ReportTests()
	{
		// Received() and the PDF check look for the server's files under this folder.
		m_server.ReportsPath = Path.Combine(DataPath, "reports");
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + m_server.Port);
	}

	public override void Dispose()
	{
		// Undoes the constructor's setup before the base teardown runs.
		m_server.Dispose();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
		base.Dispose();
	}

	// Starts the program on a save of a logged-in student with the given report data.
	void StartWith(string teacherCode, bool reportsEnabled, string reportData)
	{
		// The JSON is built by hand: reportsEnabled becomes a bare true or false, and reportData
		// is spliced in as the members of m_reportData, so an empty string gives an empty object.
		File.WriteAllText(SavePath, "{\"m_userData\":{\"m_isLoggedIn\":true,\"m_firstName\":\"anna\",\"m_lastName\":\"SMITH\",\"m_teacherUid\":\"" + teacherCode
			+ "\",\"m_reportsEnabled\":" + (reportsEnabled ? "true" : "false") + "},\"m_reportData\":{" + reportData + "}}");
		FirstScene.Build();
	}

	// Frames with a pause each, so the real HTTP answer arrives within the game time.
	static void Wait(Func<bool> condition, float seconds = 60f)
	{
		// Without the 1 ms sleep, frames would run back to back and could use up the limit before
		// a reply from the network had any wall-clock time to arrive.
		RunUntil(() => { Thread.Sleep(1); return condition(); }, seconds);
	}

	static void Run(float seconds)
	{
		// Waits for a span of real time, not a frame count; the extra second on the limit keeps
		// the wait from failing just as the end is reached.
		float end = Time.realtimeSinceStartup + seconds;
		Wait(() => Time.realtimeSinceStartup >= end, seconds + 1f);
	}

	string[] Received()
	{
		string file = Path.Combine(m_server.ReportsPath, "received.txt");
		// Until the server has stored a report the file does not exist, which counts as nothing
		// received.
		return File.Exists(file) ? File.ReadAllLines(file) : new string[0];
	}

	static string StatusBar { get { return ScreenManager.Instance.m_statusBarLabel.text; } }

	[Fact]
	public void FinishedWhereInTheWorldIsSentOnceNamingTheStudent()
	{
		StartWith("AB12", true, "\"m_whereInTheWorldReportData\":{\"m_isComplete\":true,\"m_finalScore\":120}");
		// Ten more seconds pass after the success text, so a second send of the same report would
		// show up as an extra line.
		Wait(() => StatusBar == "Report Sent");
		Run(10f);
		// Each line reads as file name, teacher code, first name, last name and report name, with
		// the save's mixed-case names capitalised.
		Assert.Equal(new[] { "1.pdf AB12 Anna Smith WhereInTheWorld" }, Received());
		Assert.Equal("Anna Smith", PdfReader.Open(Path.Combine(m_server.ReportsPath, "1.pdf"), PdfDocumentOpenMode.Import).Info.Author);
		// The stored report data must now carry m_didSendReport set to true.
		Assert.Contains("\"m_whereInTheWorldReportData\":{\"m_isComplete\":true,\"m_didSendReport\":true", File.ReadAllText(SavePath));
	}

	[Fact]
	public void RefusedReportShowsTheServersAnswerAndStaysUnsent()
	{
		StartWith("ZZ99", true, "\"m_whereInTheWorldReportData\":{\"m_isComplete\":true}");
		Wait(() => StatusBar.StartsWith("Failed"));
		// The status text joins the fixed failure prefix with the server's reply body.
		Assert.Equal("Failed to send report! : {\"status\":\"404\"}", StatusBar);
		Assert.False(StorageManager.Instance.GetReportData().m_whereInTheWorldReportData.m_didSendReport);
		Assert.Empty(Received());
	}

	[Fact]
	public void UnreachableServerShowsTheErrorAndStaysUnsent()
	{
		// Stopping the server before boot leaves the URL pointing at a port nobody listens on.
		m_server.Dispose();
		StartWith("AB12", true, "\"m_notesReportData\":{\"m_isComplete\":true}");
		Wait(() => StatusBar.StartsWith("Failed"));
		// Only checks that some error text follows the prefix, whatever its wording.
		Assert.True(StatusBar.Length > "Failed to send report! : ".Length);
		Assert.False(StorageManager.Instance.GetReportData().m_notesReportData.m_didSendReport);
	}

	[Fact]
	public void OfflineCodeSendsNothing()
	{
		// Reports are disabled in this save and the code is an offline one; ten seconds pass with
		// no upload and no success text.
		StartWith("O001", false, "\"m_whereInTheWorldReportData\":{\"m_isComplete\":true}");
		Run(10f);
		Assert.Empty(Received());
		Assert.NotEqual("Report Sent", StatusBar);
	}

	// One report at a time, in the order Notes, Sustainability, WhereInTheWorld, WhosWho, LandUse,
	// each after the previous one's banner time.
	[Fact]
	public void EveryCompleteReportIsSentOnceInOrder()
	{
		string complete = "{\"m_isComplete\":true}";
		// The reports are written in the reverse of the expected send order, so the order checked
		// below cannot come from the save's member order.
		StartWith("AB12", true, "\"m_landUseReportData\":" + complete + ",\"m_whosWhoReportData\":" + complete + ",\"m_whereInTheWorldReportData\":" + complete
			+ ",\"m_sustainabilityReportData\":" + complete + ",\"m_notesReportData\":" + complete);
		List<float> sentAt = new List<float>();
		Wait(() =>
		{
			// Records the game time at which the number of received lines grows.
			if (Received().Length > sentAt.Count)
				sentAt.Add(Time.time);
			return sentAt.Count == 5;
		});
		Run(5f);
		string[] pages = Array.ConvertAll(Received(), l => l.Split(' ')[4]);
		Assert.Equal(new[] { "Notes", "Sustainability", "WhereInTheWorld", "WhosWho", "LandUse" }, pages);
		for (int i = 1; i < sentAt.Count; i++)
			Assert.True(sentAt[i] - sentAt[i - 1] >= ReportManager.BANNER_SHOW_TIME);
	}

	[Fact]
	public void WhosWhoScreenshotCompletesTheReportThatIsThenSent()
	{
		// No report data, so the WhosWho report starts incomplete and only the screenshot path
		// below can finish it.
		StartWith("AB12", true, "");
		Wait(() => ScreenManager.Instance.CurrentScreenType == ScreenManager.ScreenType.Landing);
		GameObject root = Inactive("WhosWhoRoot");
		WhosWhoRoot whosWho = root.AddComponent<WhosWhoRoot>();
		// Disabled, so Unity calls neither Start nor Update on it.
		whosWho.enabled = false;
		whosWho.m_questionnaireWindow = Inactive("Questionnaire", root.transform).AddComponent<WhosWhoQuestionnaireWindow>();
		whosWho.m_questionnaireWindow.m_selectedCareerEssay = "I grow food.";
		root.SetActive(true);
		GameObject button = new GameObject("ContinueButton");
		// Pressing Continue on the final career page is what takes the screenshot and completes
		// the report, which the sender then picks up.
		Inactive("CareerFinal").AddComponent<WhosWhoCareerFinal>().ContinueButtonPressed(button);

		Wait(() => StatusBar == "Report Sent");
		StorageManager.WhosWhoReportData report = StorageManager.Instance.GetReportData().m_whosWhoReportData;
		// The stored screenshot size must equal the screen's width and height.
		Assert.Equal(new[] { Screen.width, Screen.height }, new[] { report.m_screenshotWidth, report.m_screenshotHeight });
		Assert.True(report.m_isComplete && report.m_didSendReport);
		Assert.Equal(new[] { "1.pdf AB12 Anna Smith WhosWho" }, Received());
	}
}
