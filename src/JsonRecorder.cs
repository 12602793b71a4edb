using UnityEngine;
using System.Collections.Generic;
using System.IO;

//Controller 행동 저장 처리
public class JsonRecorder : Recorder
{
    bool prevRise = false;
    int prevFrame;
    public string totalJson = string.Empty;
    public string keyJson = string.Empty;
    Vector2 prevPos = Vector2.zero;

    public override void Initiate(Controller _ctrl, int _idx, PlayerData playerData)
    {
        base.Initiate(_ctrl, _idx, playerData);

        // Output looks like {"P":{"I":id,"N":"name"},"K":[{...},...]}. It is finished only in
        // OnArrivedGoal.
        totalJson = "{\"P\":";
        keyJson = "\"K\":[";
    }

    //매 프레임 실행
    public override void ForcedFixedUpdate()
    {
        float frame = controller.curFrame;

        if (prevRise != controller.isRising)
        {
            prevPos = controller.transform.position;

            prevRise = controller.isRising;
            RecordJson((int)frame, prevRise ? RECORD_TYPE.RISE : RECORD_TYPE.FALL, prevPos.x, prevPos.y);
                
            prevFrame = (int)frame;
        }
        else
        {
            int currentFrame = (int)frame;
            int loopIdx;
            Vector2 pos = controller.transform.position;
            Vector2 nextPos;
            // Interpolates positions from prevPos to the current position one frame at a time.
            // Frames with no movement are skipped, though prevFrame still advances.
            float divideFrame = frame - prevFrame;
            Vector2 delta = (pos - prevPos) * (1f / divideFrame);

            while (currentFrame - prevFrame > 0)
            {
                loopIdx = prevFrame + 1;
                nextPos = prevPos + delta;
                if (nextPos != prevPos)
                {
                    RecordJson(loopIdx, RECORD_TYPE.POSITION, nextPos.x, nextPos.y);
                    prevPos = nextPos;
                }
                prevFrame = loopIdx;
            }
        }
    }

    private void RecordJson(int frame, RECORD_TYPE recordType, float x, float y)
    {
        // Braces are passed as arguments because literal braces in string.Format must be escaped.
        // Coordinates are rounded to 2 decimals.
        string target = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}\"F\":{1},\"R\":{2},\"X\":{3:F2},\"Y\":{4:F2}{5},",
            '{',
            frame,
            (int)recordType,
            x,
            y,
            '}');

        keyJson += target;
    }

    public override void OnArrivedGoal(PlayerData playerData)
    {
        // The name is inserted without escaping, so a quote in it breaks the JSON.
        totalJson += string.Format("{0}\"I\":{1},\"N\":\"{2}\"{3},",
            '{',
            playerData.characterId,
            playerData.name,
            '}');

        // Removes the final comma from the key list before closing the array.
        totalJson += keyJson.Remove(keyJson.Length - 1);
        totalJson += "]}";
    }

    public override byte[] GetBytes()
    {
        return System.Text.Encoding.UTF8.GetBytes(totalJson);
    }

    public override bool Import(string strName)
    {
        string path = Application.dataPath + "/Resources/" + strName;

        if (System.IO.File.Exists(path))
        {
            byte[] bytes = System.IO.File.ReadAllBytes(path);
            return Import(bytes);
        }

        return false;
    }

    public override bool Import(byte[] data)
    {
        // Only stores the text; parsing into keys happens elsewhere.
        totalJson = System.Text.Encoding.UTF8.GetString(data);
        return true;
    }
}
