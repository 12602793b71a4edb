using UnityEngine;

/// <summary>
/// Holds the stage record widgets; the arrays are indexed per racer row in parallel.
/// </summary>
public class comStageRecordState : MonoBehaviour {

	public GameObject noraml;
	public GameObject warn;

	public UILabel labelRank;
	public UILabel[] labelLevel;
	public UILabel[] labelName;
	public UILabel[] labelRecord;
	public GameObject[] activeEverplay;
	public GameObject[] deactiveEveryplay;
	public GameObject[] emptyPhoto;
	public UITexture[] userPhoto;

}
