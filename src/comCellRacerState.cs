using UnityEngine;

/// <summary>
/// Holds the UI references for one racer cell.
/// </summary>
public class comCellRacerState : MonoBehaviour {
	public GameObject	emptyPhoto;
	public GameObject	userPhoto;
	public GameObject	rootCharacter;
	public UILabel		labelLoading;
	public UILabel		labelNick;
}
