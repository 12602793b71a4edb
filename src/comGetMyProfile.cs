using UnityEngine;
using DefineBuddy;

public class comGetMyProfile : MonoBehaviour {

	#region Parameters
	public GameObject emptyPhotoProfile;
	public GameObject PhotoProfile;

	public UILabel labelNameProfile;
	public UILabel labelLevProfile;

	public UILabel labelCoins;
	public UILabel labelHearts;
	#endregion

	/// <summary>
	/// The exception handler keeps a missing reference from stopping the label setup that comes
	/// after it.
	/// </summary>
	void Start () {
		try
		{
			if(DefineNetwork.m_userFacebookID != 0)
			{
				emptyPhotoProfile.SetActive(false);
				PhotoProfile.SetActive(true);
				SingletonMonoBehaviour<SNSMng>.Instance.GetProfilePicture(SNSMng.SNS.Facebook, SNSInterface.PictureSize.Large, DefineNetwork.m_userFacebookID.ToString(), PhotoProfile.renderer.material, callGetPicture);
			}
			else
			{
				emptyPhotoProfile.SetActive(true);
				PhotoProfile.SetActive(false);
			}
			
			// The displayed level always follows the experience from the last race end.
			if(DefineNetwork.m_userExp != DefineNetwork.m_raceEndExp) {
				DefineNetwork.m_userExp = DefineNetwork.m_raceEndExp;
			}
			
			labelNameProfile.text = DefineNetwork.m_userID;
			labelLevProfile.text = DefineRank.GetExpToLevel(DefineNetwork.m_userExp).ToString();
		}
		catch(System.Exception e) 
		{
			Debug.LogError(e.ToString());
		}
	}
	
	void Update () {
		try
		{
			labelCoins.text = DefineNetwork.m_coins.ToString();
			labelHearts.text = DefineNetwork.m_hearts.ToString();
		}
		catch(System.Exception e) 
		{
			Debug.LogError(e.ToString());
		}
	}
	
	/// <summary>
	/// The picture is assigned as the material's main texture.
	/// </summary>
	void callGetPicture(Texture2D picture, Material mat)
	{
		try
		{
			mat.SetTexture("_MainTex", picture);
		}
		catch(System.Exception e) 
		{
			Debug.LogError(e.ToString());
		}
	}
}
