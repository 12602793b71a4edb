using System.Collections;
using System.Collections.Generic;
using System.IO;
using DefineBuddy;
using UnityEngine;
using Xunit;
using static TutorialTests;

// The offline race as the program joins it: the host's start, the login and the menu, stage 60000's
// race loading (comRaceStarter with a bot from the shipped replays), the race to the goal steered by
// touch, the result and the way back to the menu, which saves what the race won; and the rules of the
// offline race end (DefineNetwork.RequestRaceEndMessage).
[Collection("Engine")]
public class RaceFlowTests
{
	// An offline login to the menu, then stage 60000's race loading up to the race scene. The game's
	// statics start as in a new process.
	static comRaceStarter StartStage(string folder)
	{
		DefineNetwork.m_bServerMode = false;
		DefineNetwork.m_bRaceEnded = false;
		DefineNetwork.m_coins = 0;
		DefineNetwork.m_hearts = 0;
		DefineNetwork.m_listStageRecordData = new List<CStageData>();
		EveryPlayManager.Instance = null;
		Program.Start(folder);
		Run("prefs ToyRaceFirstPlay 1");
		return LoginToStage();
	}

	// From the login screen: the login, the menu and stage 60000's race loading.
	static comRaceStarter LoginToStage()
	{
		Run("set InputNickName.UIInput.value Tommy", "call SetupLogin.SetupLogin.OnSubmit",
			"call SetupLogin.SetupLogin.Login", "seconds 1", "call Lobby.GameObject.SetActive true", "seconds 1",
			"call StageInfo.comGetStageInfo.Init 60000", "call GameSceneMng.GameSceneMng.ChangeScene RACE_LOADING", "seconds 0.5",
			"call LoadingUI.comRaceStarter.RaceStart", "seconds 1");
		return Object.FindObjectOfType(typeof(comRaceStarter)) as comRaceStarter;
	}

	static string Folder()
	{
		return Path.Combine(Path.GetTempPath(), "race-" + System.Guid.NewGuid().ToString("N"));
	}

	[Fact]
	public void AWonRaceOnTheFirstStageOpensTheNextWithItsStarAndCoinsAfterARestart()
	{
		string folder = Folder();
		comRaceStarter starter = StartStage(folder);

		// The first race of a stage has one bot, named from DT_BotName, replaying a shipped replay.
		UILabel botNick = starter.listSetRacer[1].listRacerState[1].labelNick;
		Assert.NotNull(DataTableManager.Instance.GetBotName(0));
		Assert.NotEqual("", botNick.text);
		Run("seconds 6");
		Assert.Equal("Game", Application.loadedLevelName);
		PlayMng mng = PlayMng.Instance;
		Assert.Equal(2, mng.players.Length);
		Character bot = mng.nonSortPlayers[1];
		Assert.Equal(botNick.text, bot.playerData.name);

		// Touch raises the heroine, release lets her fall; the bot moves from its replay.
		float botX = bot.trs.position.x;
		Run("touch 0 0", "seconds 1");
		float risen = mng.heroinePlayer.trs.position.y;
		Run("release", "seconds 0.5");
		Assert.True(mng.heroinePlayer.trs.position.y < risen);
		Assert.True(bot.trs.position.x > botX);

		// Steered off the floor the heroine beats the bot: ranks by goal time.
		Run("repeat 40 touch 0 0; seconds 0.3; release; seconds 0.3", "seconds 15");
		Assert.True(mng.heroinePlayer.goalTime < bot.goalTime);
		Assert.Equal(1, mng.heroinePlayer.ranking);
		Assert.Equal(2, bot.ranking);
		Assert.Contains("START_RESULT", GameObject.Find("RewardWindow").GetComponent<PlayMakerFSM>().EventsSent);
		int coin = mng.heroinePlayer.coin;
		int stars = mng.heroinePlayer.starNum;
		Assert.True(coin > 0 && stars > 0);

		// The result's steps, the rewarded video (coins twice over) and the OK button back to the menu.
		Run("call RewardWindow.GameRewardWindow.OnEndShow", "call RewardWindow.GameRewardWindow.OnMissionEnd",
			"call RewardWindow.GameRewardWindow.OnStarEnd", "call RewardWindow.GameRewardWindow.OnCoinEnd",
			"call RewardWindow.GameRewardWindow.ShowAd", "call RewardWindow.GameRewardWindow.OnRetryEnd",
			"call Ok.Retrybutton.OnClick", "seconds 3");
		Assert.Equal("MainUI_v2", Application.loadedLevelName);

		// After a restart the menu has the stage cleared with its stars, 60001 open and the coins.
		Program.Start(folder);
		Run("set InputNickName.UIInput.value Tommy", "call SetupLogin.SetupLogin.OnSubmit", "call SetupLogin.SetupLogin.Login", "seconds 1");
		Assert.Equal(2 * coin, DefineNetwork.m_coins);
		Assert.Equal(2, DefineNetwork.m_listStageRecordData[0].state);
		Assert.Equal(stars, DefineNetwork.m_listStageRecordData[0].starCount);
		Assert.Equal(60001, DefineNetwork.m_listStageRecordData[1].id);
	}

	[Fact]
	public void APlayerWhoNeverRisesIsRetiredByTheCountdownAndOpensNothing()
	{
		StartStage(Folder());
		Run("seconds 6");
		PlayMng mng = PlayMng.Instance;
		Character bot = mng.nonSortPlayers[1];

		// Scraping the floor, the heroine is still running when the countdown from the bot's goal ends.
		Run("seconds 45");
		Assert.True(bot.isGoalin && !bot.isRetire);
		Assert.True(mng.heroinePlayer.isRetire);
		Assert.InRange(mng.heroinePlayer.goalTime, bot.goalTime + mng.retireTime - 0.1f, bot.goalTime + mng.retireTime + 0.1f);
		Assert.True(GameObject.Find("RetiredPopup").GetComponent<RetiredPopup>().root.activeSelf);
		Assert.Equal(1, DefineNetwork.m_listStageRecordData[0].state);
		Assert.Single(DefineNetwork.m_listStageRecordData);
	}

	[Fact]
	public void ALogoutInARaceGoesToTheLoginWhereTheNextLoginRacesAndRecords()
	{
		StartStage(Folder());
		Run("seconds 6", "action GameScene ToyRaceLogout destroyPlayMap=true", "frames 1");
		Assert.Equal(0, Application.loadedLevel);

		// The login's managers are made anew, each the game's one instance.
		LoginToStage();
		Run("seconds 6");
		Assert.True(PlayMng.Instance.startedGame);
		Assert.Same(Object.FindObjectOfType(typeof(EveryPlayManager)), EveryPlayManager.Instance);
	}

	[Fact]
	public void ThePausePopupHoldsTheClockUntilItCloses()
	{
		StartStage(Folder());
		Run("seconds 7.5");
		UILabel clock = GameObject.Find("LabelTime").GetComponent<UILabel>();
		string held = clock.text;
		Run("key Escape", "seconds 10");
		Assert.True(PlayMng.Instance.isPause);
		Assert.Equal(held, clock.text);
		Run("call BackButton.BackButton.OnClick", "seconds 3");
		Assert.NotEqual(held, clock.text);
	}

	static void End(int mapId, int cleared, int[] stars, int gold)
	{
		IEnumerator end = DefineNetwork.RequestRaceEndMessage(cleared == 1 ? 0 : 3, mapId, gold, null, cleared, stars, 20f, 20f);
		while (end.MoveNext()) { }
	}

	[Fact]
	public void OfflineRaceEndKeepsStarsUnlocksOnceAndGivesTheThreeStarRewardOnce()
	{
		EngineHost.Reset();
		new GameObject("DataTableManager").AddComponent<DataTableManager>();
		DefineNetwork.m_bServerMode = false;
		DefineNetwork.m_coins = 0;
		DefineNetwork.m_hearts = 0;
		DefineNetwork.m_listStageRecordData = new List<CStageData> { new CStageData { id = 60000 } };

		// A lost race: stars kept, the stage raced, nothing opened.
		End(60000, 0, new[] { 1, 0, 0 }, 4);
		Assert.Equal(1, DefineNetwork.m_listStageRecordData[0].state);
		Assert.Equal(1, DefineNetwork.m_listStageRecordData[0].starCount);
		Assert.Single(DefineNetwork.m_listStageRecordData);
		Assert.Equal(4, DefineNetwork.m_coins);
		Assert.True(DefineNetwork.m_bRaceEnded);

		// Cleared with all stars: cleared, 60001 opened, the stage's 3-star reward (5 hearts) given.
		End(60000, 1, new[] { 1, 1, 1 }, 6);
		Assert.Equal(2, DefineNetwork.m_listStageRecordData[0].state);
		Assert.Equal(new[] { 60000, 60001 }, DefineNetwork.m_listStageRecordData.ConvertAll(s => s.id).ToArray());
		Assert.Equal(5, DefineNetwork.m_hearts);
		Assert.Equal(10, DefineNetwork.m_coins);

		// Again: no second reward, no second stage opened, and a worse race keeps the stage cleared.
		End(60000, 1, new[] { 1, 1, 1 }, 0);
		End(60000, 0, new[] { 0, 0, 0 }, 0);
		Assert.Equal(5, DefineNetwork.m_hearts);
		Assert.Equal(2, DefineNetwork.m_listStageRecordData.Count);
		Assert.Equal(2, DefineNetwork.m_listStageRecordData[0].state);
	}
}
