/*
 * Drives Everyplay gameplay recording and sharing, with an optional face-camera path, gated by a
 * saved player preference. Each public entry point checks that preference first. The face-cam path
 * asks for microphone permission and begins recording only once the face-cam session starts, while
 * the plain path records at once and turns on the thumbnail pool. Share stops recording, keeps the
 * lap time and opens the sharing dialog. When an upload completes, the video id and that kept lap
 * time are sent to the game server.
 */
using UnityEngine;

using DefineBuddy;

public class EveryPlayManager : SingletonMonoBehaviour<EveryPlayManager>
{
	/// <summary>
	/// If this key is absent or holds 1, recording and sharing go ahead; any other stored value
	/// turns them off.
	/// </summary>
	const string KEY_RECORDING_PLAYER 							= "ToyRaceEveryPlayRecording";
	private string urlUploaded;
	private int m_lapTime;
	public EveryplayThumbnailPool poolThumbnail;

	/// <summary>
	/// Removes every handler that the start methods and the permission callback add to the static
	/// Everyplay events.
	/// </summary>
	void OnDestroy () 
	{
		Everyplay.UploadDidComplete -= ReplayUploaded;
		Everyplay.FaceCamRecordingPermission -= CheckRecordingPermission;
		Everyplay.FaceCamSessionStarted -= FaceCamStarted;
	}

	void StartCamRecording()
	{
		// Handlers are removed first so that a second start does not add them twice.
		Everyplay.UploadDidComplete -= ReplayUploaded;
		Everyplay.UploadDidComplete += ReplayUploaded;
		Everyplay.FaceCamRecordingPermission -= CheckRecordingPermission;
		Everyplay.FaceCamRecordingPermission += CheckRecordingPermission; 
		
		Everyplay.FaceCamSetPreviewVisible(true);
		Everyplay.FaceCamSetPreviewOrigin(Everyplay.FaceCamPreviewOrigin.BottomLeft);
		Everyplay.FaceCamSetPreviewScaleRetina(true);
		Everyplay.FaceCamRequestRecordingPermission(); 
	}

	void StartRecording()
	{
		Everyplay.UploadDidComplete -= ReplayUploaded;
		Everyplay.UploadDidComplete += ReplayUploaded;
		
		Everyplay.StartRecording();
		poolThumbnail.enabled = true;
	}
	
	public void EveryPlayRecodingFaceCamStart()
	{
		if(PlayerPrefs.HasKey(EveryPlayManager.KEY_RECORDING_PLAYER))
		{
			int iValue = PlayerPrefs.GetInt(EveryPlayManager.KEY_RECORDING_PLAYER);
			if(iValue == 1)
			{
				StartCamRecording();
			}
		}
		else
			StartCamRecording();
	}
	
	public void EveryPlayRecordingStart()
	{
		if(PlayerPrefs.HasKey(EveryPlayManager.KEY_RECORDING_PLAYER))
		{
			int iValue = PlayerPrefs.GetInt(EveryPlayManager.KEY_RECORDING_PLAYER);
			if(iValue == 1)
			{
				StartRecording();
			}
		}
		else
			StartRecording();
	}

	void CheckRecordingPermission(bool granted)
	{
		if(granted)
		{
			Debug.Log("Microphone access was granted");
			Everyplay.FaceCamSessionStarted -= FaceCamStarted;
			Everyplay.FaceCamSessionStarted += FaceCamStarted;
			// Recording begins later in FaceCamStarted, once the session has started, not here.
			Everyplay.FaceCamStartSession();
		}
		else
		{	
			Debug.Log("Microphone access was DENIED");
		}
	}

	void FaceCamStarted()
	{
		Debug.Log("FaceCam Started");
		Everyplay.StartRecording();
	}

	public void StopRecording()
	{
		Everyplay.FaceCamStopSession();
		Everyplay.StopRecording();

		// Only StartRecording enables the pool, so only the plain path puts the first thumbnail on
		// the game scene's preview texture; turning the pool off keeps a second stop from doing it
		// again.
		if(poolThumbnail.enabled)
		{
			GameScene.instance.everyPlayPreviewTexture.mainTexture = GetTextureThumbnail(0);
			poolThumbnail.enabled = false;
		}
		
		
	}
	
	public void EveryPlayShare(int lapTime)
	{
		if(PlayerPrefs.HasKey(EveryPlayManager.KEY_RECORDING_PLAYER))
		{
			int iValue = PlayerPrefs.GetInt(EveryPlayManager.KEY_RECORDING_PLAYER);
			if(iValue == 1)
			{
				Share(lapTime);
			}
		}
		else
			Share(lapTime);
	}
	
	/// <summary>
	/// Logs each pooled texture name, then returns the one at indx; with no pool or no texture
	/// array it returns null.
	/// </summary>
	public Texture2D GetTextureThumbnail(int indx)
	{
		if(poolThumbnail != null && poolThumbnail.thumbnailTextures != null)
		{
			Debug.Log("Thumbnail texture count : "+poolThumbnail.thumbnailTextures.Length);
			
			for(int i=0;i<poolThumbnail.thumbnailTextures.Length;i++)
			{
				Debug.Log("Thumbnail texture : "+poolThumbnail.thumbnailTextures[i].name);
			}
			
			return poolThumbnail.thumbnailTextures[indx];
		}
		return null;
	}

	void Share(int lapTime)
	{
		StopRecording();
		
		// Kept for ReplayUploaded, which sends it to the server when the upload finishes later.
		m_lapTime = lapTime;

		Everyplay.SetMetadata("LapTime", DefineNetwork.GetStageLaptimeText(lapTime));
		Everyplay.ShowSharingModal();
	}

	void ReplayUploaded(int videoID)
	{
		Debug.Log("Uploaded replay ID : " + videoID);
		urlUploaded = "https://api.everyplay.com/videos/" + videoID;
		
		StartCoroutine(DefineNetwork.RequestUpdateEveryPlay(videoID.ToString(),m_lapTime,ConnectedUpload,CancelledUpload));
	}
	
	private void ConnectedUpload(BuddyRunPacket.Response.CResponeCommon respone)
	{
		// The shared StringBuilder is emptied after logging so the next user of DefineNetwork.sb
		// starts from an empty buffer.
		DefineNetwork.sb.AppendFormat("Complete upload and reward of everyplay to : {0}", urlUploaded);
		Debug.Log(DefineNetwork.sb.ToString());
		DefineNetwork.sb.Remove(0, DefineNetwork.sb.Length);
	}
	
	private void CancelledUpload()
	{
	}
}
