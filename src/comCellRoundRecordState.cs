using UnityEngine;

/// <summary>
/// The best and last arrays hold the labels for each record.
/// </summary>
public class comCellRoundRecordState : MonoBehaviour {
	public GameObject	goEmptyPhoto;
	public UITexture	UserPhoto;
	public UILabel		labelLevel;
	public UILabel		labelName;
	public GameObject	goStatusPromotion;
	public GameObject	goStatusDemotion;
	public GameObject	goBestActive;
	public GameObject	goBestDeactive;
	public UILabel[]	arLabelBestCount;
	public GameObject	goLastActive;
	public GameObject	goLastDeactive;
	public UILabel[]	arLabelLastCount;
}
