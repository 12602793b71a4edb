using System.Collections.Generic;
using System.IO;
using DefineBuddy;
using UnityEngine;
using Xunit;

// The login's nickname rule (SetupLogin.OnSubmit) and the offline save of the menu data
// (comGetMyInfo.SaveLocal/LoadLocal, comGetCharacter's part purchase), across a restart on the same
// data folder.
[Collection("Engine")]
public class LoginAndMenuTests
{
	/// <summary>
	/// Components are added while the object is inactive, so their Awake waits for the activation
	/// below, when every field is set.
	/// </summary>
	static SetupLogin Login()
	{
		GameObject go = new GameObject("SetupLogin");
		go.SetActive(false);
		SetupLogin login = go.AddComponent<SetupLogin>();
		login.m_fsm = go.AddComponent<PlayMakerFSM>();
		login.m_labelUrl = go.AddComponent<UILabel>();
		login.m_labelPatchUrl = new GameObject("LabelPatchUrl").AddComponent<UILabel>();
		login.m_inputNickName = go.AddComponent<UIInput>();
		login.m_labelInputNick = new GameObject("LabelInputNick").AddComponent<UILabel>();
		login.m_sprTitle = go.AddComponent<UISprite>();
		go.SetActive(true);
		return login;
	}

	// A fresh engine on the data folder with the tables loaded and the player's data cleared, as at
	// a start of the game.
	static comGetMyInfo Start(string dataFolder)
	{
		// PlayerPrefs and saves live under the given folder, so a second Start on the same folder
		// sees the first one's saves.
		EngineHost.Reset(persistentDataPath: dataFolder);
		new GameObject("DataTableManager").AddComponent<DataTableManager>();
		// Static fields outlive the reset. They are cleared so every value after LoadLocal can
		// only have come from the save.
		DefineNetwork.m_bServerMode = false;
		DefineNetwork.m_coins = 0;
		DefineNetwork.m_hearts = 0;
		DefineNetwork.m_selCharacterID = 0;
		DefineNetwork.m_listStageRecordData = new List<CStageData>();
		return new GameObject("MyInfo").AddComponent<comGetMyInfo>();
	}

	static string Folder()
	{
		return Path.Combine(Path.GetTempPath(), "login-menu-" + System.Guid.NewGuid().ToString("N"));
	}

	[Fact]
	public void NicknameOfFourToTwelveLettersSendsSetupElseTheLabelTurnsRed()
	{
		EngineHost.Reset();
		SetupLogin login = Login();

		// Three letters are too short: the label turns red, the input is cleared and no event is
		// sent.
		login.m_inputNickName.value = "abc";
		login.OnSubmit();
		Assert.Equal(Color.red, login.m_labelInputNick.color);
		Assert.Equal("", login.m_inputNickName.value);
		Assert.Empty(login.m_fsm.EventsSent);

		// Thirteen letters are too long.
		login.m_inputNickName.value = "abcdefghijklm";
		login.OnSubmit();
		Assert.Empty(login.m_fsm.EventsSent);

		// Set back to white so the assertion at the end shows that a valid name leaves the colour
		// alone.
		login.m_labelInputNick.color = Color.white;
		login.m_inputNickName.value = "Tommy";
		login.OnSubmit();
		Assert.Equal("Tommy", login.m_id);
		Assert.Equal(new[] { "Event_Setup" }, login.m_fsm.EventsSent);
		Assert.Equal(Color.white, login.m_labelInputNick.color);
	}

	[Fact]
	public void NewSaveStartsWithHeartsAndFirstStageAndAChangeComesBackAfterARestart()
	{
		string folder = Folder();
		comGetMyInfo info = Start(folder);

		// No save yet: +1000 hearts, toy 10000 with its default parts, stage 60000 open.
		info.LoadLocal();
		Assert.Equal(1000, DefineNetwork.m_hearts);
		Assert.Equal(10000, DefineNetwork.m_selCharacterID);
		Assert.Equal(new[] { 50000, 50001, 50002 }, new[] { DefineNetwork.m_SelCharacterPart1, DefineNetwork.m_SelCharacterPart2, DefineNetwork.m_SelCharacterPart3 });
		Assert.Equal(60000, Assert.Single(DefineNetwork.m_listStageRecordData).id);
		Assert.True(PlayerPrefs.HasKey("SaveDataMyInfo"));

		DefineNetwork.m_coins = 250;
		DefineNetwork.m_hearts = 970;
		DefineNetwork.m_selCharacterID = 10001;
		DefineNetwork.m_SelCharacterPart1 = 50009;
		DefineNetwork.m_listStageRecordData[0].state = 2;
		DefineNetwork.m_listStageRecordData[0].starCount = 3;
		DefineNetwork.m_listStageRecordData.Add(new CStageData { id = 60001 });
		info.SaveLocal();

		info = Start(folder);
		info.LoadLocal();
		Assert.Equal(250, DefineNetwork.m_coins);
		Assert.Equal(970, DefineNetwork.m_hearts);
		Assert.Equal(10001, DefineNetwork.m_selCharacterID);
		// The index follows the saved toy ID, 10001 giving 1.
		Assert.Equal(1, DefineCharacter.m_selCharacterIndex);
		Assert.Equal(50009, DefineNetwork.m_SelCharacterPart1);
		Assert.Equal(2, DefineNetwork.m_listStageRecordData.Count);
		Assert.Equal(3, DefineNetwork.m_listStageRecordData[0].starCount);
		Assert.Equal(2, DefineNetwork.m_listStageRecordData[0].state);
		Assert.Equal(60001, DefineNetwork.m_listStageRecordData[1].id);
	}

	static comGetCharacter Characters(comGetMyInfo info)
	{
		comGetCharacter characters = new GameObject("Character").AddComponent<comGetCharacter>();
		characters.mngMyInfo = info;
		characters.camUIDialog = new GameObject("Camera").AddComponent<UICamera>();
		characters.fsmToyShopDialog = new GameObject("ToyShopDialog").AddComponent<PlayMakerFSM>();
		return characters;
	}

	[Fact]
	public void PartBoughtOfflineIsOwnedAndPaidAfterARestart()
	{
		string folder = Folder();
		comGetMyInfo info = Start(folder);
		info.LoadLocal();
		comGetCharacter characters = Characters(info);
		characters.LoadLoacal();
		// 150 coins less the price of 100 leaves 50.
		DefineNetwork.m_coins = 150;

		GameObject go = new GameObject("PartsBox");
		comPartsBoxState box = go.AddComponent<comPartsBoxState>();
		box.manager = characters;
		box.characterID = 10000;
		box.partsID = 50003;
		// The price is read from this label's text.
		box.labelPrice = new[] { new GameObject("LabelPrice").AddComponent<UILabel>() };
		box.labelPrice[0].text = "100";
		box.widgetDefault = go.AddComponent<UIWidget>();
		box.widgetWide = box.widgetDefault;
		box.goHave = new GameObject("Have");
		box.goHaveDefault = new GameObject("HaveDefault");
		box.goHaveOnTap = new GameObject("HaveOnTap");
		box.goDontHave = new GameObject("DontHave");
		box.BuyParts();
		Assert.Equal(50, DefineNetwork.m_coins);
		Assert.True(box.bHave);

		info = Start(folder);
		info.LoadLocal();
		Assert.Equal(50, DefineNetwork.m_coins);
		// Owned parts are restored by comGetCharacter, not by LoadLocal. Part 50003 sits at index
		// 3.
		Assert.False(DefineCharacter.m_listParts[3].earned);
		Characters(info).LoadLoacal();
		Assert.Contains(50003, DefineNetwork.m_listEarnIDs);
		Assert.True(DefineCharacter.m_listParts[3].earned);
	}
}
