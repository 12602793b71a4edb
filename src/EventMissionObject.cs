using UnityEngine;

/// <summary>
/// 이벤트 미션
/// </summary>	
public class EventMissionObject : MissionObject
{
    /// <summary>
    /// 이벤트 이름
    /// </summary>
    public string eventName;
    /// <summary>
    /// 이벤트 발생 횟수
    /// </summary>
    public int eventNum;
    /// <summary>
    /// 이벤트 현재 발생 횟수
    /// </summary>
    private int curEventNum;

    // ---------------------------------------------------
    // name:visibleProgress
    // desc:진행상황 표시 여부
    // ---------------------------------------------------
    public override bool visibleProgress { get { return true; } }
    // ---------------------------------------------------
    // name:curNum
    // desc:미션의 진행률
    // ---------------------------------------------------
    public override int		curNum			{ get { return curEventNum; } }
    // ---------------------------------------------------
    // name:maxNum
    // desc:미션의 최대 양
    // ---------------------------------------------------
    public override int		maxNum			{ get { return eventNum; } }

	public override float GetCompletePercent ()
	{
		float percent = 0.0f;
		if (eventNum > 0)
		{
			// E.g. 2 of 4 events gives 0.5. The value can pass 1 because the count keeps rising
			// after completion.
			percent = (float)curEventNum / (float)eventNum;
		}
		else
		{
			// With no events required, the mission reads as done only while none have occurred.
			percent = curEventNum == 0 ? 1.0f : 0.0f;
		}
		return percent;
	}

    /// <summary>
    /// 관찰자 등록
    /// </summary>
    protected override void RegistToObserver()
    {
        base.RegistToObserver();

        PlayMng.Instance.RegistObserver(this, OnEventOccurred, PlayMng.Event.OccurredEvent);
    }

    /// <summary>
    /// 관찰자 등록 해제
    /// </summary>
    protected override void DeregistFromObserver()
    {
        base.DeregistFromObserver();

        if (PlayMng.Instance != null)
        {
            PlayMng.Instance.DeregistObserver(this, PlayMng.Event.OccurredEvent);
        }
    }

    /// <summary>
    /// [관찰] 이벤트가 발생
    /// </summary>
    private void OnEventOccurred(object result)
    {
        string occurredEventName = (string)result;

        if (string.Compare(occurredEventName, eventName) == 0)
        {	// 이벤트가 일치하면
            Increase();
        }
    }

    /// <summary>
    /// 이벤트 발생 횟수 증가.
    /// </summary>
    private void Increase()
    {
        curEventNum++;

        // A target of zero or less completes on the first matching event.
        if (curEventNum >= eventNum)
        {
            Complete();
        }
    }
}
