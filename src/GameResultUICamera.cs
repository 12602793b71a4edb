using UnityEngine;

public class GameResultUICamera : ObserverComponent {
	
	//=====================================================================================
	// Variables
	//=====================================================================================

	public Camera uiEffectCamera;

	private Transform trs;
	private Transform targetTrs;
	
	private bool initiated;



	
	//=====================================================================================
	// Method
	//=====================================================================================

	void Awake() {
		// set special case aspect ratio
		if(float.Epsilon >= ((float)Screen.width / (float)Screen.height) - (4.0f / 3.0f)) {
			float rate = (float)Screen.height / ((float)Screen.width * (2.0f / 3.0f));
			float value = 1f / rate;
			float stand = (1f - value) / 2f;
			
			camera.orthographicSize = camera.orthographicSize * rate;
			camera.rect = new Rect(0f, stand, 1.0f, value);

			// The effect camera copies the adjusted size and rect so effects stay lined up with
			// the UI.
			if(uiEffectCamera != null) {
				uiEffectCamera.orthographicSize = camera.orthographicSize;
				uiEffectCamera.rect = camera.rect;
			}
		}
	}


	//-------------------------------------------------------------------------------------
	//
	// Event handler
	//
	//-------------------------------------------------------------------------------------
	
	protected override void RegistToObserver() {
		SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.RegistObserver(this, OnMapInitiated, PlayMng.Event.StartReady);
	}
	
	protected override void DeregistFromObserver() {
		if(SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance != null) {
			SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.DeregistObserver(this, PlayMng.Event.StartReady);
		}
	}
	
	/// <summary>
	/// The follow target is only available once the map is ready, so FixedUpdate does nothing until
	/// this runs.
	/// </summary>
	private void OnMapInitiated(object result) {
		trs = transform;
		targetTrs = SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.groupCamera.transform;

		initiated = true;
	}

	void FixedUpdate() {
		if(initiated == false) {
			return;
		}

		// Follows the group camera in x and y; z is kept at 0 so this camera stays on the UI
		// plane.
		Vector3 pos = targetTrs.position;
		pos.z = 0f;
		trs.position = pos;
	}

	void OnDestroy() {
		trs = null;
		targetTrs = null;
	}
}
