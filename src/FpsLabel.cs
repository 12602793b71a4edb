using UnityEngine;

/// <summary>
/// Shows frames counted over each full second of game time.
/// </summary>
public class FpsLabel : MonoBehaviour {

	public UILabel fpsLabel;
	
	private float fps;
	private int fcnt;

	void Awake() {
		if(fpsLabel != null) {
			fpsLabel.text = "FPS: 0";
		}
	}

	void Update() {
		fps += Time.deltaTime;
		fcnt++;
		
		if(fps >= 1.0f) {
			if(fpsLabel != null) {
				fpsLabel.text = "FPS: " + fcnt;
			}
			
			// Subtracting one second keeps the leftover time, so the one-second windows do not
			// drift. For example, 1.02 s leaves 0.02 s counted toward the next window.
			fps -= 1.0f;
			fcnt  = 0;
		}
	}
}
