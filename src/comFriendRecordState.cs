using UnityEngine;

/// <summary>
/// The crown objects mark the gold, silver and bronze ranks.
/// </summary>
public class comFriendRecordState : MonoBehaviour {
	public GameObject	goCrownGold;
	public GameObject	goCrownSilver;
	public GameObject	goCrownBronze;
	public GameObject	goEmptyPhoto;
	public UITexture	texPhoto;
	public UILabel		labelRecordTime;
}
