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
        EngineHost.RegisterScene(TutorialGameSceneBuilder.NAME, 5, TutorialGameSceneBuilder.Build);
        EngineHost.RegisterScene(CreditsScene.NAME, 20, CreditsScene.Build);
    }
}
