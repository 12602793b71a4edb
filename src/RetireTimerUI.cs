using UnityEngine;

/// <summary>
/// Countdown shown while the heroine is about to retire; also sends the FSM "MOVE" event once,
/// after the heroine has finished and someone else has too.
/// </summary>
public class RetireTimerUI : ObserverComponent
{
    public UILabel[] counterLabels;
    public GameObject goSecLeft;

    private bool startedRetire = false;
    private int retireTime;

    // for count animation
    private Animation ani;

    // for FSM event
    private PlayMakerFSM fsm;
    private bool heroineGoal;
    private bool otherGoal;
    private bool fsmEvent;

    private void Awake()
    {
        ani = animation;
        fsm = GetComponent<PlayMakerFSM>();
    }

    /// <summary>
    /// Labels start at the full retire time so they match the first RetireCount value before any
    /// count event arrives.
    /// </summary>
    protected override void RegistToObserver()
    {
        // get initial retire time
        retireTime = PlayMng.Instance.retireTime;
        if (counterLabels != null)
        {
            for (int i = 0; i < counterLabels.Length; i++)
            {
                counterLabels[i].text = retireTime.ToString();
            }
        }

        PlayMng.Instance.RegistObserver(this, OnRetireCount, PlayMng.Event.RetireCount);
        PlayMng.Instance.RegistObserver(this, OnHeroineGoalIn, PlayMng.Event.HeroineGoal);
        PlayMng.Instance.RegistObserver(this, OnGoalIn, PlayMng.Event.Goal);
    }

    /// <summary>
    /// PlayMng may already be destroyed during scene teardown, so deregistration is skipped in that
    /// case.
    /// </summary>
    protected override void DeregistFromObserver()
    {
        if (PlayMng.Instance != null)
        {
            PlayMng.Instance.DeregistObserver(this, PlayMng.Event.RetireCount);
            PlayMng.Instance.DeregistObserver(this, PlayMng.Event.HeroineGoal);
            PlayMng.Instance.DeregistObserver(this, PlayMng.Event.Goal);
        }
    }

    private void OnRetireCount(object result)
    {
        // The RetireCount payload must be a boxed int, or this cast throws.
        int retireCount = (int)result;

        if (counterLabels != null)
        {
            for (int i = 0; i < counterLabels.Length; i++)
            {
                counterLabels[i].text = retireCount.ToString();
            }
        }

        // turn off "sec left" button from the second retire count
        if (!startedRetire)
        {
            startedRetire = true;
            goSecLeft.SetActive(true);

            if (counterLabels != null)
            {
                for (int i = 0; i < counterLabels.Length; i++)
                {
                    counterLabels[i].enabled = true;
                }
            }
        }
        else
        {
            if (goSecLeft.activeSelf)
            {
                goSecLeft.SetActive(false);
            }
        }

        // Fires "MOVE" once, only after the heroine has finished and the count has dropped below
        // the starting retire time.
        if (!fsmEvent && heroineGoal && retireCount < PlayMng.Instance.retireTime)
        {
            fsmEvent = true;
            fsm.SendEvent("MOVE");
        }

        // turn off timer ui if heroine is retired
        if (retireCount <= 0)
        {
            enabled = false;
            gameObject.SetActive(false);
            goSecLeft.SetActive(false);
        }

        // count animation
        if (ani != null)
        {
            ani.Stop();
            ani.Play();
        }
    }

    private void OnHeroineGoalIn(object result)
    {
        heroineGoal = true;
        // The FSM event fires here only when another character has already finished; fsmEvent
        // keeps it to a single send.
        if (otherGoal && !fsmEvent 
            && fsm != null)
        {
            fsmEvent = true;
            fsm.SendEvent("MOVE");
        }
    }

    private void OnGoalIn(object result)
    {
        // Only the first finish by a non-heroine counts; later Goal events are ignored.
        if (otherGoal)
        {
            return;
        }

        var ch = result as Character;
        if (!PlayMng.Instance.IsHeroine(ch))
        {
            otherGoal = true;
        }
    }

    private void OnDestroy()
    {
        ani = null;
        fsm = null;
    }
}
