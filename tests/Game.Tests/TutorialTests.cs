using System.IO;
using UnityEngine;
using Xunit;

// The first offline login plays the tutorial ("TutorialGame") and its end shows the main menu, which
// marks the tutorial played: the host's start and the README's commands, on a fresh data folder.
[Collection("Engine")]
public class TutorialTests
{
	static readonly string[] LOGIN = { "set InputNickName.UIInput.value Tommy", "call SetupLogin.SetupLogin.OnSubmit", "call SetupLogin.SetupLogin.Login", "seconds 1" };

	// The host's commands, as typed; none may fail.
	internal static void Run(params string[] commands)
	{
		StringWriter output = new StringWriter();
		Commands.Run(new StringReader(string.Join("\n", commands)), output);
		Assert.DoesNotContain("\n! ", "\n" + output);
	}

	[Fact]
	public void FirstOfflineLoginRacesTheTutorialAloneToTheGoalThenTheMenuMarksItPlayed()
	{
		DefineBuddy.DefineNetwork.m_bServerMode = false;
		string folder = Path.Combine(Path.GetTempPath(), "tutorial-" + System.Guid.NewGuid().ToString("N"));
		Program.Start(folder);
		Run(LOGIN);

		Assert.Equal("TutorialGame", Application.loadedLevelName);
		Assert.Equal(1000, GameObject.Find("SprLoadingGauge").GetComponent<UISprite>().width);
		Assert.True(GameObject.Find("LabelTouch").activeInHierarchy);
		TutorialPlayMng mng = (TutorialPlayMng)PlayMng.Instance;

		Run("call GameScene.TutorialGameScene.OnTouchedScreen", "frames 1");
		Assert.Single(mng.players);
		Assert.Equal(MapMng.Instance.transform.FindChild("start_pos_dummy").position, mng.heroinePlayer.trs.position);

		Run("seconds 4", "touch 0 0", "seconds 1");
		float risen = mng.heroinePlayer.trs.position.y;
		Run("release", "seconds 1");
		Assert.True(mng.heroinePlayer.trs.position.y < risen);

		// Steered off the floor, which slows a racer that scrapes it, to the goal.
		for (int i = 0; i < 45; i++)
			Run("touch 0 0", "seconds 0.3", "release", "seconds 0.3");
		Run("seconds 15");
		Assert.Contains("START_RESULT", GameObject.Find("RewardWindow").GetComponent<PlayMakerFSM>().EventsSent);
		Assert.True(mng.heroinePlayer.isGoalin && !mng.heroinePlayer.isRetire);
		Assert.False(PlayerPrefs.HasKey("ToyRaceFirstPlay"));

		Run("call RewardWindow.GameRewardWindow.OnEndShow", "call RewardWindow.GameRewardWindow.OnMissionEnd",
			"call RewardWindow.GameRewardWindow.OnCoinEnd", "call Ok.Retrybutton.OnClick", "seconds 3");
		Assert.Equal("MainUI_v2", Application.loadedLevelName);
		Assert.Equal(1, PlayerPrefs.GetInt("ToyRaceFirstPlay"));
		Assert.Equal(typeof(PlayMng), PlayMng.Instance.GetType());

		// The next login goes straight to the menu.
		Program.Start(folder);
		Run(LOGIN);
		Assert.Equal("MainUI_v2", Application.loadedLevelName);
	}
}
