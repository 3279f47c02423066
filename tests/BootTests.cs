using System.IO;
using UnityEngine;
using Xunit;

public class BootTests : EngineTest
{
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
		RunUntil(() => ScreenManager.Instance.m_backgroundFadePanel.alpha == 0f);
		StorageManager.Instance.Serialize();
		Assert.True(File.Exists(SavePath));
	}

	[Fact]
	public void LoggedInSaveGoesToLanding()
	{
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
}
