// Stand-in for the Everyplay video-recording SDK (Everyplay, EveryplayThumbnailPool): inert; no
// recording, upload or face-cam event is ever raised.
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

    public static void StartRecording() { }
    public static void StopRecording() { }
    public static void ShowSharingModal() { }
    public static void SetMetadata(string key, object val) { }
    public static void PlayVideoWithURL(string url) { }
    public static void FaceCamStartSession() { }
    public static void FaceCamStopSession() { }
    public static void FaceCamSetPreviewVisible(bool visible) { }
    public static void FaceCamSetPreviewOrigin(FaceCamPreviewOrigin origin) { }
    public static void FaceCamSetPreviewScaleRetina(bool autoScale) { }
    public static void FaceCamRequestRecordingPermission() { }
}

public class EveryplayThumbnailPool : MonoBehaviour
{
    /// <summary>No thumbnails are taken here.</summary>
    public Texture2D[] thumbnailTextures;
}
