using UnityEngine;

public class TempPathLabel : MonoBehaviour {
	public UILabel label;

	// Use this for initialization
	void Start () {
		// Shows the application's data path on screen.
		label.text = Application.dataPath;
	}
}
