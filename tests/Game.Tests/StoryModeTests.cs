using UnityEngine;
using Xunit;

// A story stage from the test launcher's start button to its result window, on the host's scenes: the
// stage's info, scene prefab, replays and cut scenes loaded by name, the scripted racers, the map
// triggers answered by the stage's graph with the game's story actions.
[Collection("Engine")]
public class StoryModeTests
{
	static GameObject Find(string name)
	{
		return System.Array.Find(EngineHost.AllObjects(), go => go.name == name);
	}

	// Stage 1_1 from the launcher's start button, up to the race's start.
	static void StartStage()
	{
		Program.Start(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "story-test"));
		EngineHost.LoadLevel("StoryTest");
		EngineHost.RunFrames(2);
		StoryTest_StartButton start = Find("StartButton").GetComponent<StoryTest_StartButton>();
		Assert.True(start.GetComponent<UIButton>().isEnabled);
		start.themeInput.value = "1";
		start.sceneInput.value = "1";
		start.SendMessage("OnClick");
		Assert.True(EngineHost.RunUntil(() => Find("Fadeout")?.activeSelf == true, 600));
		Assert.True(EngineHost.RunUntil(() => PlayMng.Instance != null && PlayMng.Instance.startedGame, 600));
	}

	[Fact]
	public void StoryStagePlaysFromTheStartButtonToItsResult()
	{
		StartStage();
		Assert.Equal("StoryMode", Application.loadedLevelName);
		Assert.Equal(3, StoryModeMng.GetInstance().playerNum);
		GameObject viewer = Find("CutSceneViewer");
		Assert.True(viewer.activeSelf);
		viewer.SendMessage("OnClick");
		viewer.SendMessage("OnClick");
		Assert.False(viewer.activeSelf);

		GameObject window = Find("StoryResultWindow");
		StoryModeResultWindow result = window.GetComponent<StoryModeResultWindow>();
		Assert.True(EngineHost.RunUntil(() => Find("BubbleLeft").activeSelf, 1200));
		Assert.Equal(DataTableManager.Instance.GetStoryDialogInfo("Story1_1_01").m_DialogText, Find("BubbleLeft").GetComponent<StoryModeScriptBubbleObject>().labelScript.text);
		Assert.True(EngineHost.RunUntil(() => result.rootObj.activeSelf, 1800));
		Assert.Equal(190f, PlayMng.Instance.heroinePlayer.GetFlightDistance(), 1);
		Assert.True(result.missionLabel.text == "Stage clear!" || result.retryButton.activeSelf);

		window.SendMessage("OnClick");
		Assert.False(result.rootObj.activeSelf);
		Assert.True(EngineHost.RunUntil(() => PlayMng.Instance.players == null, 120));
	}

	[Fact]
	public void TheStoryStagesStartFadeInEnds()
	{
		StartStage();
		Assert.True(EngineHost.RunUntil(() => !Find("Fadeout").activeSelf, 120));
	}
}
