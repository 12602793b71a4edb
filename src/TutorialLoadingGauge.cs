using UnityEngine;

public class TutorialLoadingGauge : MonoBehaviour 
{
    /// <summary>
    /// Widget width grows linearly from minGauge to maxGauge with load progress.
    /// </summary>
    public UIWidget gauge;
    public int minGauge = 20;
    public int maxGauge = 1000;

    private int curGauge;

    private void Awake()
    {
        curGauge = minGauge;
        gauge.width = curGauge;
    }

	void Update () 
    {
        // The totalProgress check prevents a division by zero.
        if (GameScene.instance != null && GameScene.instance.totalProgress > 0f)
        {
            float rate = GameScene.instance.curProgress / GameScene.instance.totalProgress;
            // Example: 20 + 980 × 0.5 = 510 pixels.
            curGauge = (int)(minGauge + (maxGauge - minGauge) * rate);
            gauge.width = curGauge;
        }
	}
}
