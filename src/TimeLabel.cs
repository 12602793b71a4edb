using UnityEngine;

/// <summary>
/// Race clock shown as mm:ss; hidden when the heroine finishes or retires.
/// </summary>
public class TimeLabel : ObserverComponent
{
    public UILabel[] labels;

    private float time;
    private int minute;
    private int second;

    private void Awake()
    {
        if (labels != null)
        {
            for (int i = 0; i < labels.Length; i++)
            {
                labels[i].text = "00:00";
            }
        }
    }

    private void Update()
    {
        if (PlayMng.Instance.startedGame && !PlayMng.Instance.isPause)
        {
            time += Time.deltaTime;
            // Example: time 125.7 gives 02:05.
            int currMinute = (int)(time / 60f);
            int currSecond = (int)(time % 60f);
            // Labels are rewritten only when the second changes, not every frame.
            if (second != currSecond)
            {
                minute = currMinute;
                second = currSecond;
                string timeStr = string.Format("{0:D2}:{1:D2}", minute, second);
                if (labels != null)
                {
                    for (int i = 0; i < labels.Length; i++)
                    {
                        labels[i].text = timeStr;
                    }
                }
            }
        }
    }

    #region implementation of ObserverComponent

    protected override void RegistToObserver()
    {
        PlayMng.Instance.RegistObserver(this, OnHeroineGoal, PlayMng.Event.HeroineGoal);
        // Retiring is handled the same way as finishing: the clock is hidden.
        PlayMng.Instance.RegistObserver(this, OnHeroineGoal, PlayMng.Event.RetireHeroine);
    }

    protected override void DeregistFromObserver()
    {
        if (PlayMng.Instance != null)
        {
            PlayMng.Instance.DeregistObserver(this, PlayMng.Event.HeroineGoal);
            PlayMng.Instance.DeregistObserver(this, PlayMng.Event.RetireHeroine);
        }
    }

    #endregion

    private void OnHeroineGoal(object result)
    {
        gameObject.SetActive(false);
    }
}
