using System.Collections;
using UnityEngine;

public class StoryTest_LoadingUI : MonoBehaviour 
{
    public UISlider slider;

    private void Awake()
    {
        // Kept across the scene load so it can watch GameScene appear in the new scene.
        DontDestroyOnLoad(gameObject);
        StartCoroutine(LoadingProgress());
    }

    private IEnumerator LoadingProgress()
    {
        // Polls until GameScene exists, since it is created by the scene being loaded.
        while (GameScene.instance == null)
        {
            yield return new WaitForSeconds(0.05f);
        }
        Debug.Log("start loading...");

        while (true)
        {
            // A totalProgress of zero would make this rate NaN or infinite.
            float rate = GameScene.instance.curProgress / GameScene.instance.totalProgress;
            if (rate >= 1f)
            {
                Debug.Log("Loading complete");
                break;
            }

            slider.value = rate;
            Debug.Log("loading rate: " + rate);
            yield return new WaitForSeconds(0.5f);
        }
        // The gauge is destroyed before the game starts.
        DestroyImmediate(gameObject);
        GameScene.instance.StartGame();
    }
}
