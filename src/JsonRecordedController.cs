using UnityEngine;

//Controller 행동 재생 처리
public class JsonRecordedController : Controller
{
    JsonArrayCollection recordJsonObj;
    int currentIdx = 0;
    int keyCnt;

    /// <summary>
    /// Holds the last two replayed positions, with [0] the newest; their difference is the velocity
    /// used to extrapolate.
    /// </summary>
    Vector2[] prevPos = new Vector2[2] { Vector2.zero, Vector2.zero };
    float prevFrame = 1;

    JsonObjectCollection curJsonObj;
    float curKeyFrame;
    RECORD_TYPE curKeyRecordType;
    float curKeyX;
    float curKeyY;
    bool end = false;

    public void ImportRecordedData(JsonArrayCollection jsonObj)
    {
        recordJsonObj = jsonObj;
        keyCnt = recordJsonObj.GetCount();
        currentIdx = 0;
        prevPos[0] = Vector2.zero;
        prevPos[1] = Vector2.zero;
        prevFrame = 1;
        curJsonObj = null;
        end = false;
    }

    void GetCurKeyInfo()
    {
        // JSON numbers arrive as double and are cast through double before narrowing.
        curKeyFrame = (float)(double)curJsonObj.GetObject("F").GetValue();
        curKeyRecordType = (RECORD_TYPE)((int)(double)curJsonObj.GetObject("R").GetValue());
        curKeyX = (float)(double)curJsonObj.GetObject("X").GetValue();
        curKeyY = (float)(double)curJsonObj.GetObject("Y").GetValue();
    }

    public override void ForcedFixedUpdate()
    {
        if (end) return;
        base.ForcedFixedUpdate();

        while (true)
        {
            if (curJsonObj == null)
            {
                if (currentIdx >= keyCnt)
                {
                    end = true;
                    return;
                }
                curJsonObj = recordJsonObj.GetObject(currentIdx) as JsonObjectCollection;
                GetCurKeyInfo();
            }

            int prevIdx = currentIdx;
            // Replays every key that is due. prevFrame records when the last key applied.
            if (recordJsonObj != null && currentIdx < keyCnt && curKeyFrame <= frame)
            {
                Replay(curKeyRecordType, curKeyX, curKeyY);

                currentIdx++;
                prevFrame = frame;
                curJsonObj = null;
            }
            else
            {
                //보간법
                if (prevIdx == currentIdx && frame > prevFrame)
                {
                    Vector2 delta = (prevPos[0] - prevPos[1]);
                    float divideFrame = frame - prevFrame;
                    prevPos[1] = prevPos[0];
                    prevPos[0] = prevPos[0] + delta * divideFrame;

                    character.trs.position = prevPos[0];
                    prevFrame = frame;
                }
                return;
            }
        }
    }

    private void Replay(RECORD_TYPE type, float x, float y)
    {
        // Every key shifts the position history, including types that are not otherwise handled.
        prevPos[1] = prevPos[0];
        prevPos[0] = new Vector2(x, y);

        switch (type)
        {
            case RECORD_TYPE.RISE:
                Rise();
                character.trs.position = prevPos[0];
                break;
            case RECORD_TYPE.FALL:
                Fall();
                character.trs.position = prevPos[0];
                break;
            case RECORD_TYPE.POSITION:
                character.trs.position = prevPos[0];
                break;
        }
    }
}
