using UnityEngine;

/// <summary>
/// Result area placed at the end of the map. Each player who reaches the goal is put on the next
/// dummy slot, and a Facebook profile picture is shown when the player has an SNS id.
/// </summary>
public class GameResultWindow : ObserverComponent {
	
	//=====================================================================================
	// Variables
	//=====================================================================================

	public Transform[] arDummy;
	public Camera resultCamera;
	public float distance= 100f;
	public float deacreaseSpeedDistance = 50f;
	public float uirootPixel = 1080f;

	public UITexture[] arProfile = new UITexture[4];

	private PlayMakerFSM fsm;
	private int goalCnt;
	
	


	
	//=====================================================================================
	// Method
	//=====================================================================================

	//-------------------------------------------------------------------------------------
	//
	// Event handler
	//
	//-------------------------------------------------------------------------------------

	protected override void RegistToObserver() {
		SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.RegistObserver(this, OnMapInitiated, PlayMng.Event.GameStart);
		SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.RegistObserver(this, OnGoalInSetting, PlayMng.Event.GoalInSetting);
	}
	
	protected override void DeregistFromObserver() {
		if(SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance != null) {
			SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.DeregistObserver(this, PlayMng.Event.GameStart);
			SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.DeregistObserver(this, PlayMng.Event.GoalInSetting);
		}
	}
	
	private void OnMapInitiated(object result) {
		// move GameResultWindow to end of map
		transform.localPosition = new Vector3((SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.mapDistance+ distance) * uirootPixel / 2, 0f,0f);

		fsm = GetComponent<PlayMakerFSM>();
	}

	private void OnGoalInSetting(object result) {

		// goalCnt is the arrival order and indexes both arDummy and arProfile, so both need at
		// least as many entries as there are players reaching the goal.
		Vector3 pos = arDummy[goalCnt].position;
		
		GoalInController controller = result as GoalInController;
		
		controller.GoalInSetting(pos, deacreaseSpeedDistance, fsm);



		// Only players with a positive SNS id get a picture; the others keep their profile texture
		// hidden.
		if(controller.character.snsId > 0) {
			SingletonMonoBehaviour<SNSMng>.Instance.GetProfilePicture(SNSMng.SNS.Facebook, SNSInterface.PictureSize.Large, controller.character.snsId.ToString(), arProfile[goalCnt], OnGetProfilePicture);
		}
		
		goalCnt++;
	}

	/// <summary>
	/// Called back with the UITexture that was passed to the request, so a late reply still lands
	/// in the right slot.
	/// </summary>
	private void OnGetProfilePicture(Texture2D picture, UITexture source) {
		source.mainTexture = picture;
		source.gameObject.SetActive(true);
	}

	private void OnShareButtonClick() {
		float clearTime = SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.heroinePlayer != null ? SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.heroinePlayer.goalTime : 0f;
	}

	private void OnStopEveryPlay() {
	}
	
	void OnDestroy() {
		fsm = null;
	}
}
