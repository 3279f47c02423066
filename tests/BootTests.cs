/*
 * Boots the first scene and checks where it lands for a fresh start, a logged-in save and a save
 * that is not JSON. It also checks the game and audio pause counters, screen changes with their
 * fade, user data kept across a new start and the status banner's timing. Each test starts from
 * Boot, which builds the first scene and waits out Loading. The tests then act through
 * ScreenManager, StorageManager and Game, and move time with the engine loop's Frame and Run
 * calls.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class BootTests : EngineTest
{
	/// <summary>
	/// Waits first for Loading and then for the next real screen, so CurrentScreenType afterwards
	/// is where boot went and not Loading or None on the way.
	/// </summary>
	static void Boot()
	{
		FirstScene.Build();
		RunUntil(() => ScreenManager.Instance.CurrentScreenType == ScreenManager.ScreenType.Loading);
		RunUntil(() => ScreenManager.Instance.CurrentScreenType != ScreenManager.ScreenType.Loading
			&& ScreenManager.Instance.CurrentScreenType != ScreenManager.ScreenType.None);
	}

	[Fact]
	public void FirstStartGoesThroughLoadingToLogin()
	{
		Boot();
		Assert.Equal(ScreenManager.ScreenType.Login, ScreenManager.Instance.CurrentScreenType);
		// The save is checked only once the background fade has cleared and boot has settled;
		// Serialize must then have created the file at SavePath.
		RunUntil(() => ScreenManager.Instance.m_backgroundFadePanel.alpha == 0f);
		StorageManager.Instance.Serialize();
		Assert.True(File.Exists(SavePath));
	}

	[Fact]
	public void LoggedInSaveGoesToLanding()
	{
		// A minimal save holding only the login flag and a first name; every other field is left
		// out of the JSON.
		File.WriteAllText(SavePath, "{\"m_userData\":{\"m_isLoggedIn\":true,\"m_firstName\":\"Ada\"}}");
		Boot();
		Assert.Equal(ScreenManager.ScreenType.Landing, ScreenManager.Instance.CurrentScreenType);
	}

	[Fact]
	public void SaveThatIsNotJsonFallsBackToAFreshSave()
	{
		File.WriteAllText(SavePath, "not json {");
		Boot();
		Assert.Equal(ScreenManager.ScreenType.Login, ScreenManager.Instance.CurrentScreenType);
		Assert.False(StorageManager.Instance.GetUserData().m_isLoggedIn);
	}

	[Fact]
	public void PauseStackNestsClampsAndForceResumes()
	{
		Boot();
		// Two pauses and one resume leave one pause outstanding, so time stays stopped. The two
		// resumes after that must stop at zero and not go negative, since the single pause that
		// follows stops time again.
		Game.PauseGame();
		Game.PauseGame();
		Game.ResumeGame();
		// Each timeScale check comes after a frame, so the change only needs to show by the next
		// frame.
		EngineLoop.Frame();
		Assert.True(Time.timeScale < 0.001f);
		Game.ResumeGame();
		Game.ResumeGame();
		EngineLoop.Frame();
		Assert.Equal(1f, Time.timeScale);
		Game.PauseGame();
		EngineLoop.Frame();
		Assert.True(Time.timeScale < 0.001f);
		// ForceResumeGame must clear the whole count: a pause on top of another still gets
		// timeScale back to 1 with one force resume.
		Game.PauseGame();
		Game.ForceResumeGame();
		EngineLoop.Frame();
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void AudioPauseStackNestsClampsAndForceResumes()
	{
		Boot();
		// Resuming audio while nothing is paused must leave no credit: one pause still pauses the
		// listener, and a pause plus resume on top keeps it paused until ForceResumeAudio.
		Game.ResumeAudio();
		Game.PauseAudio();
		EngineLoop.Frame();
		Assert.True(AudioListener.pause);
		Game.PauseAudio();
		Game.ResumeAudio();
		EngineLoop.Frame();
		Assert.True(AudioListener.pause);
		Game.ForceResumeAudio();
		EngineLoop.Frame();
		Assert.False(AudioListener.pause);
	}

	[Fact]
	public void ScreenChangeFadesOutAndInAndRefusesLoadingAndTheCurrentScreen()
	{
		Boot();
		ScreenManager screens = ScreenManager.Instance;
		RunUntil(() => screens.m_backgroundFadePanel.alpha == 0f);
		// Asking for the current screen (Login) or for Loading must be ignored, so NextScreenType
		// stays None.
		screens.LoadAndChangeScreen(ScreenManager.ScreenType.Login);
		screens.LoadAndChangeScreen(ScreenManager.ScreenType.Loading);
		Assert.Equal(ScreenManager.ScreenType.None, screens.NextScreenType);

		screens.LoadAndChangeScreen(ScreenManager.ScreenType.Waiting);
		// An accepted change routes through Loading first. While the fade is partway in, time is
		// stopped. Once Waiting shows and the fade clears, timeScale is back at 1.
		Assert.Equal(ScreenManager.ScreenType.Loading, screens.NextScreenType);
		RunUntil(() => screens.m_backgroundFadePanel.alpha > 0f);
		Assert.True(Time.timeScale < 0.001f);
		Assert.True(screens.m_backgroundFadePanel.alpha < 1f);
		RunUntil(() => screens.CurrentScreenType == ScreenManager.ScreenType.Waiting);
		RunUntil(() => screens.m_backgroundFadePanel.alpha == 0f);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void UserDataSurvivesASaveAndANewStart()
	{
		Boot();
		StorageManager.UserData user = StorageManager.Instance.GetUserData();
		user.m_firstName = "Ada";
		user.m_teacherUid = "AB12";
		user.m_isLoggedIn = true;
		StorageManager.Instance.Serialize();

		// Reset drops the running scene, so the second Boot rebuilds from the save file alone;
		// reaching Landing shows that m_isLoggedIn was read back.
		EngineLoop.Reset();
		Boot();
		Assert.Equal(ScreenManager.ScreenType.Landing, ScreenManager.Instance.CurrentScreenType);
		Assert.Equal("Ada", StorageManager.Instance.GetUserData().m_firstName);
		Assert.Equal("AB12", StorageManager.Instance.GetUserData().m_teacherUid);
	}

	// The banner's sequence: fade in, hold, fade out and hide; a new message restarts it.
	[Fact]
	public void StatusBarFadesInHoldsFadesOutAndANewMessageRestartsIt()
	{
		Boot();
		ScreenManager screens = ScreenManager.Instance;
		screens.ShowStatusBar("Report Sent", ScreenManager.StatusBarType.Info, 2f);
		Assert.Equal("Report Sent", screens.m_statusBarLabel.text);
		Assert.True(screens.m_statusBarPanel.gameObject.activeSelf);
		// One second into the 2-second message the banner is fully shown. The error message sent
		// then restarts the sequence: 2.4 s later it is still at alpha 1, and by 3.2 s it is faded
		// out and hidden. The error type gives the background the colour 176, 0, 0.
		EngineLoop.Run(1f);
		Assert.Equal(1f, screens.m_statusBarPanel.alpha);

		screens.ShowStatusBar("Failed to send report! : 404", ScreenManager.StatusBarType.Error, 2f);
		Assert.Equal(new Color32(176, 0, 0, 255), (Color32)screens.m_statusBarBackground.color);
		EngineLoop.Run(2.4f);
		Assert.Equal(1f, screens.m_statusBarPanel.alpha);
		Assert.True(screens.m_statusBarPanel.gameObject.activeSelf);
		EngineLoop.Run(0.8f);
		Assert.Equal(0f, screens.m_statusBarPanel.alpha);
		Assert.False(screens.m_statusBarPanel.gameObject.activeSelf);
	}
}
