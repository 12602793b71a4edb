using UnityEngine;
using System.Collections.Generic;

//Controller 행동 재생 처리
public class JsonEventRecordedController : Controller
{
    List<JsonEventKey> lstKey;

    /// <summary>
    /// Start state comes from the recording and is applied in CopyAttribute, so ImportRecordedData
    /// must run first.
    /// </summary>
    bool startRise;
    float startSpeed;
    float startRiseSpeed;
    Vector2 startPos;
    int currentIdx = 0;
    int keyCnt;

    JsonEventKey curKey;
    bool end = false;

    bool firstUpdate = true;

    public void ImportRecordedData(JsonEventRecorderData data)
    {
        startRise = data.startRise;
        startSpeed = data.startSpeed;
        startRiseSpeed = data.startRiseSpeed;

        startPos = new Vector2(data.startX, data.startY);
        lstKey = data.lstKey;
        // A null list counts as zero keys.
        keyCnt = lstKey == null ? 0 : lstKey.Count;
        curKey = null;
        end = (lstKey == null || lstKey.Count == 0);
    }

    public override void CopyAttribute(Controller baseController)
    {
        base.CopyAttribute(baseController);

        isRising = startRise;
        curMoveSpeed = startSpeed;
        curRiseSpeed = startRiseSpeed;

        character.trs.position = startPos;
    }

    public override void ForcedFixedUpdate()
    {
        if (end) return;

        // Frame advances by calcFrameSpeed here rather than through the base update.
        frame += calcFrameSpeed;

        if (firstUpdate)
        {
            firstUpdate = false;
        }

        while (true)
        {
            if (curKey == null)
            {
                if (currentIdx >= keyCnt)
                {
                    end = true;
                    return;
                }

                curKey = lstKey[currentIdx];
            }

            // Keys are consumed in order while their frame is at or below the current frame; end
            // is set once all keys are used.
            if (currentIdx < keyCnt && curKey.frame <= frame)
            {
                Replay(curKey);

                currentIdx++;
                curKey = null;
            }
            else
            {
                return;
            }
        }
    }

    private void Replay(JsonEventKey key)
    {
    }
}
