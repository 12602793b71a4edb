using UnityEngine;

public class StoryModeAlertLabelObj : MonoBehaviour
{
	public enum AlertEffect
	{
		None,
		ColorToggle,
	}
	private AlertEffect effectType;
	public UILabel label;

	private Color[] toggleColor;
	private float toggleTime;
	private float curTime;
	private int toggleIdx;

	/// <summary>
	/// Starts alternating between two colours; the label shows col1 at once, and the next swap
	/// after `time` seconds shows col2.
	/// </summary>
	public void ToggleEffect(string text, Color col1, Color col2, float time)
	{
		effectType = AlertEffect.ColorToggle;

		if(toggleColor == null)
		{
			toggleColor = new Color[2];
		}
		toggleColor[0] = col1;
		toggleColor[1] = col2;
		toggleTime = time;

		// Index 1 because colour 0 is already shown; the next swap picks colour 1, then wraps back
		// to 0.
		toggleIdx = 1;
		label.color = toggleColor[0];
		label.text = text;
		label.gameObject.SetActive(true);
	}

	public void Hide()
	{
		label.gameObject.SetActive(false);
	}

	private void Update()
	{
		switch(effectType)
		{
			case AlertEffect.ColorToggle:
				ColorToggle();
				break;
		}
	}

	private void ColorToggle()
	{
		curTime += Time.deltaTime;
		if(curTime >= toggleTime)
		{
			// Subtracting instead of resetting to zero keeps the leftover time, so the rhythm does
			// not drift with frame times.
			curTime -= toggleTime;
			label.color = toggleColor[toggleIdx];
			// With two colours this alternates 1, 0, 1, 0...
			toggleIdx = (toggleIdx + 1) % toggleColor.Length;
		}
	}
}
