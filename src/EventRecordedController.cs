using UnityEngine;

//Controller 행동 재생 처리
public class EventRecordedController : Controller
{
    /// <summary>
    /// Replays rise and fall keys recorded by EventRecorder.
    /// </summary>
    RecordPlayerData record;
    int currentIdx = 0;

    public void ImportRecordedData(RecordPlayerData data)
    {
        record = data;
    }

    public override void ForcedFixedUpdate()
    {
        base.ForcedFixedUpdate();

        // Replays every key whose frame has been reached, so several keys can fire in one step if
        // the frame jumps. Keys must be sorted by frame.
        while (record.keys != null
            && currentIdx < record.keys.Length
            && record.keys[currentIdx].frame <= frame)
        {
            EventRecordKey key = record.keys[currentIdx] as EventRecordKey;
            Replay(key.recordType);
            currentIdx++;
        }
    }

    private void Replay(RECORD_TYPE type)
    {
        switch (type)
        {
            case RECORD_TYPE.RISE:
                Rise();
                break;
            case RECORD_TYPE.FALL:
                Fall();
                break;
        }
    }
}
