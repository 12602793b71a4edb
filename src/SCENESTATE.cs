/// <summary>
/// The scenes GameSceneMng.ChangeScene can go to.
/// </summary>
public enum SCENESTATE {
	PATCH,
	LOBBY,
	GAME,
	MAIN,
	EDIT_SPEED,
	GAME_RECORD,
	STORY_MODE,
	RACE_LOADING,
	TUTORIAL,
}
