using UnityEngine;

public class StoryModeMapTriggerObj : MonoBehaviour
{
    public int triggerIndex;

    void OnTriggerEnter2D(Collider2D coll)
    {
        // 스토리 모드를 통한 진입이면,
        if (StoryModeMng.GetInstance() != null)
        {
            StoryModeMng.GetInstance().OnMapTriggerEnter(triggerIndex);
        }
    }
}
