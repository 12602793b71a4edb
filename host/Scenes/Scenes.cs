// The scenes the code loads, each with its builder.
using UnityEngine;

public static class Scenes
{
    public static void Register()
    {
        EngineHost.RegisterScene(LoginScene.NAME, 0, LoginScene.Build);
        EngineHost.RegisterScene(MainScene.NAME, 1, MainScene.Build);
        EngineHost.RegisterScene(RaceLoadingScene.NAME, 2, RaceLoadingScene.Build);
        EngineHost.RegisterScene(GameSceneBuilder.NAME, 3, GameSceneBuilder.Build);
        EngineHost.RegisterScene(StoryModeSceneBuilder.NAME, 4, StoryModeSceneBuilder.Build);
        EngineHost.RegisterScene(TutorialGameSceneBuilder.NAME, 5, TutorialGameSceneBuilder.Build);
        EngineHost.RegisterScene(CreditsScene.NAME, 20, CreditsScene.Build);
        // The server-mode screens that no code loads by name get plain names (`load NAME`).
        EngineHost.RegisterScene(RoundRecordScene.NAME, 9, RoundRecordScene.Build);
        EngineHost.RegisterScene(LeagueScene.NAME, 10, LeagueScene.Build);
        EngineHost.RegisterScene(RoundScene.NAME, 11, RoundScene.Build);
        // The game's test scenes (`load NAME`); those that no code loads by name get plain names.
        EngineHost.RegisterScene(InAppTestScene.NAME, 30, InAppTestScene.Build);
        EngineHost.RegisterScene(RecordTestScene.NAME, 31, RecordTestScene.Build);
        EngineHost.RegisterScene(LoginTestScene.NAME, 32, LoginTestScene.Build);
        EngineHost.RegisterScene(TempSelectScene.NAME, 33, TempSelectScene.Build);
        EngineHost.RegisterScene(MapTestScene.NAME, 34, MapTestScene.Build);
        EngineHost.RegisterScene(StoryTestScene.NAME, 35, StoryTestScene.Build);
    }
}
