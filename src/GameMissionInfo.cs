/// <summary>
/// The mission of a round: the mission object id (below 0 means none) and its description.
/// </summary>
public class GameMissionInfo {
	public int missionObjectId;
	public string missionText;

	public GameMissionInfo(int missionId, string _missionText) {
		missionObjectId = missionId;
		missionText = _missionText;
	}
}
