using UnityEngine;
using System.Collections;

namespace NetworkBuddy
{
    /// <summary>
    /// Uploads replay files to the replay server and downloads them. downUrl is the folder that
    /// replay file names are relative to. GetReplayData gives the bytes of the last download, or
    /// null when it failed.
    /// </summary>
    public class Networking : MonoBehaviour
    {
        public string downUrl = string.Empty;

        private byte[] m_replayData = null;

        public IEnumerator replayUpload(string url, byte[] data, string file, string folder)
        {
            WWWForm postForm = new WWWForm();
            postForm.AddField("folder", folder);
            postForm.AddBinaryData("file", data, file);

            WWW wwwUpload = new WWW(url, postForm);
            yield return wwwUpload;

            if (string.IsNullOrEmpty(wwwUpload.error) == false)
            {
                Debug.LogWarning("Failed to upload replay file: " + wwwUpload.error);
            }

            wwwUpload.Dispose(); wwwUpload = null;
        }

        public IEnumerator replayDownload(string url)
        {
            m_replayData = null;

            WWW wwwDown = new WWW(url);
            yield return wwwDown;

            if (string.IsNullOrEmpty(wwwDown.error))
            {
                m_replayData = wwwDown.bytes;
            }
            else
            {
                Debug.LogWarning("Failed to download replay file: " + wwwDown.error);
            }

            wwwDown.Dispose(); wwwDown = null;
        }

        public byte[] GetReplayData()
        {
            return m_replayData;
        }
    }
}
