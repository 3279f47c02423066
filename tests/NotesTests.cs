/*
 * Runs the Notes screen from boot: it waits for Login, changes to Notes, wires an open-ended
 * question page onto a fresh inactive root, types an answer, presses Submit and then checks the
 * notes report in the save file.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class NotesTests : EngineTest
{
	[Fact]
	public void SubmitAppearsForAnAnswerAndStoresItInTheNotesReport()
	{
		FirstScene.Build();
		RunUntil(() => ScreenManager.Instance.CurrentScreenType == ScreenManager.ScreenType.Login);
		ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.Notes);
		RunUntil(() => ScreenManager.Instance.CurrentScreenType == ScreenManager.ScreenType.Notes);

		// Every field is set while the root is inactive, so the components' Awake runs only when
		// root.SetActive(true) wakes them all together.
		GameObject root = Inactive("NotesRoot");
		NotesRoot notes = root.AddComponent<NotesRoot>();
		notes.m_userName = Add<UILabel>("UserName", root.transform);
		NotesOpenEndedQuestionPage page = notes.m_openEndedQuestionPage = Add<NotesOpenEndedQuestionPage>("Page", root.transform);
		page.m_submitButton = Add<UIImageButton>("Submit", root.transform);
		page.m_input = Add<UIInput>("Input", root.transform);
		page.m_charactersRemainingLabel = Add<UILabel>("Remaining", root.transform);
		root.SetActive(true);
		EngineLoop.Frame();
		// With nothing typed, Submit is hidden and the remaining-characters label shows a prompt
		// instead of a count.
		Assert.False(page.m_submitButton.gameObject.activeSelf);
		Assert.Equal("Input required", page.m_charactersRemainingLabel.text);

		page.m_input.value = "We planted beans.";
		EngineLoop.Frame();
		Assert.True(page.m_submitButton.gameObject.activeSelf);
		Assert.False(page.m_charactersRemainingLabel.gameObject.activeSelf);
		page.SubmitButtonPressed(page.m_submitButton.gameObject);
		RunUntil(() => ScreenManager.Instance.CurrentScreenType == ScreenManager.ScreenType.Landing);

		// The save is read only after the screen has reached Landing; the answer must be stored
		// exactly as typed, with the completion flag set.
		JToken report = JObject.Parse(File.ReadAllText(SavePath))["m_reportData"]["m_notesReportData"];
		Assert.True((bool)report["m_isComplete"]);
		Assert.Equal("We planted beans.", (string)report["m_answer"]);
	}
}
