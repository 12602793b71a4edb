using UnityEngine;

public class StoryTest_StartButton : MonoBehaviour 
{
    public UIInput themeInput;
    public UIInput sceneInput;
    public bool isClearButton;

    private void Start()
    {
        // The clear-button variant skips the data download and does nothing when clicked.
        if (!isClearButton)
        {
            CharacterSourceMng.Instance.Initiate();
            PoolManager.Instance.DownloadAll("Datas", "Datas", AssetbundleType.Data, OnDownloadDatas, null);
        }
	}

	/// <summary>
	/// The button becomes usable only once the "Datas" bundle has been downloaded.
	/// </summary>
	private void OnDownloadDatas(string abName, object param)
    {
        Debug.Log("downloaded: " + abName);
        UIButton btn = GetComponent<UIButton>();
        btn.isEnabled = true;
    }

	private void OnClick()
    {
        if (!isClearButton)
        {
            int theme;
            // Input that does not parse as a number becomes 0 through TryParse.
            int.TryParse(themeInput.value, out theme);
            int scene;
            int.TryParse(sceneInput.value, out scene);
            StoryModeSceneMng.themeIdx = theme;
            StoryModeSceneMng.sceneIdx = scene;
            GameSceneMng.Instance.ChangeScene(SCENESTATE.STORY_MODE, false);
        }
    }
}
