using UnityEngine;

/// <summary>
/// One replay key: what happened and where, at a recorded frame.
/// </summary>
[System.Serializable]
public class AllRecordKey : RecordKey
{
	public RECORD_TYPE type;
	public float x;
	public float y;

	public AllRecordKey(float _frame, RECORD_TYPE _t, float _x, float _y)
		: base(_frame)
	{
		type = _t;
		x = _x;
		y = _y;
	}
}
