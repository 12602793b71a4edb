using UnityEngine;

/// <summary>
/// Cycles through the warning texts on the label, moving to the next one every updateTime seconds.
/// </summary>
public class PartsEditorWarningLabel : MonoBehaviour
{
	public UILabel label;

	public string[] arWarningText = new string[]
	{
		"경고! 편집 도중에 svn 업데이트하면 작업내용이 날아갈 수 있습니다~!",
	};

	public float updateTime = 10f;

	private float curTime = 0;
	private int curIdx = 0;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		// Set default warning text.
		label.text = arWarningText[0];
	}

	/// <summary>
	/// This function is called every frame, if the MonoBehaviour is enabled.
	/// </summary>
	private void Update()
	{
		curTime += Time.deltaTime;
		if (curTime >= updateTime)
		{
			// Resetting to zero instead of subtracting drops the overshoot, so each step takes
			// slightly more than updateTime.
			curTime = 0;
			curIdx++;
			if (curIdx >= arWarningText.Length)
			{
				curIdx = 0;
			}

			label.text = arWarningText[curIdx];
		}
	}
}
