// Stand-in for the Everyplay video-recording SDK (Everyplay, EveryplayThumbnailPool): nothing is
// captured. It keeps what it is asked and logs it: a recording runs from StartRecording to
// StopRecording and then is a video; the face-cam permission is granted and its session starts at
// once (FaceCamRecordingPermission, FaceCamSessionStarted); the sharing modal uploads the last video
// (UploadDidComplete with its number). No thumbnails are taken.
using System.Collections.Generic;
using UnityEngine;

public class Everyplay : MonoBehaviour
{
    public enum FaceCamPreviewOrigin
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }

    public delegate void UploadDidCompleteDelegate(int videoId);
    public delegate void FaceCamRecordingPermissionDelegate(bool granted);
    public delegate void FaceCamSessionStartedDelegate();

    public static event UploadDidCompleteDelegate UploadDidComplete;
    public static event FaceCamRecordingPermissionDelegate FaceCamRecordingPermission;
    public static event FaceCamSessionStartedDelegate FaceCamSessionStarted;

    private static bool recording;
    private static int videos;
    private static readonly Dictionary<string, object> metadata = new Dictionary<string, object>();

    public static void StartRecording()
    {
        recording = true;
        Debug.Log("Everyplay: recording");
    }

    public static void StopRecording()
    {
        if (!recording) return;
        recording = false;
        videos++;
        Debug.Log("Everyplay: video " + videos + " recorded");
    }

    public static void ShowSharingModal()
    {
        if (videos == 0) return;
        Debug.Log("Everyplay: video " + videos + " shared (" + string.Join(", ", metadata) + ")");
        if (UploadDidComplete != null) UploadDidComplete(videos);
    }

    public static void SetMetadata(string key, object val) { metadata[key] = val; }
    public static void PlayVideoWithURL(string url) { }

    public static void FaceCamStartSession()
    {
        Debug.Log("Everyplay: face cam on");
        if (FaceCamSessionStarted != null) FaceCamSessionStarted();
    }

    public static void FaceCamStopSession() { }
    public static void FaceCamSetPreviewVisible(bool visible) { }
    public static void FaceCamSetPreviewOrigin(FaceCamPreviewOrigin origin) { }
    public static void FaceCamSetPreviewScaleRetina(bool autoScale) { }

    public static void FaceCamRequestRecordingPermission()
    {
        if (FaceCamRecordingPermission != null) FaceCamRecordingPermission(true);
    }
}

public class EveryplayThumbnailPool : MonoBehaviour
{
    /// <summary>No thumbnails are taken here.</summary>
    public Texture2D[] thumbnailTextures;
}
