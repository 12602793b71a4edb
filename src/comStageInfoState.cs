using UnityEngine;

public class comStageInfoState : MonoBehaviour {
	
	public PlayMakerFSM fsm;
	public GameObject goDeactive;
	public GameObject goActive;
	public GameObject goFriends;

	public UITexture texFriendPhoto;
	public UILabel[] labelStageNum;
	public GameObject[] arDeactiveStars;
	public GameObject[] arActiveStars;

	/// <summary>
	/// The first count stars are shown as active and the rest as inactive. Both arrays must be at
	/// least as long as arActiveStars.
	/// </summary>
	public void InitStar(int count){
		for(int i=0; i< arActiveStars.Length;i++){
			if(i< count){
				arActiveStars[i].SetActive(true);
				arDeactiveStars[i].SetActive(false);
			}else{
				arActiveStars[i].SetActive(false);
				arDeactiveStars[i].SetActive(true);
			}
		}
	}


}
