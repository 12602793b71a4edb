using UnityEngine;
using System.Collections.Generic;

public class CutSceneViewer : MonoBehaviour
{
	public Material viewerMtrl;
	public Texture2D[] cutScenes;
	
	/// <summary>
	/// Only handles an empty or null list; it has no other effect.
	/// </summary>
	public void Initiate(List<int> lstIndex)
	{
		if (lstIndex == null || lstIndex.Count == 0) {
			return;
		}
	}
	
	public void ShowCutScene(uint cutSceneIndex)
	{
		// The index is unsigned, so only the upper bound is checked.
		if (cutScenes == null || cutSceneIndex >= cutScenes.Length)
		{
			Debug.LogError("Invalid cut scene index: " + cutSceneIndex + ", length: " + (cutScenes != null ? cutScenes.Length.ToString() : "0"));
			return;
		}
		
		// Changes the shared material's texture, so every renderer using viewerMtrl shows it.
		viewerMtrl.mainTexture = cutScenes[cutSceneIndex];
		gameObject.SetActive(true);
	}
	public void HideCutScene()
	{
		gameObject.SetActive(false);
	}
	
	void OnClick() {
		StoryModeSceneMng.GetInstance().OnClickCutScene();
	}
	
	void OnDestroy() {
		if (cutScenes != null) {
			for (int i = 0; i < cutScenes.Length; i++) {
				cutScenes[i] = null;
			}
			cutScenes = null;
		}
	}
}
