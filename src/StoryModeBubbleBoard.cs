using UnityEngine;

public class StoryModeBubbleBoard : MonoBehaviour
{
	private void OnClick()
	{
		StoryModeScriptBubbleMng.Instance.OnClickStoryBoard();
	}

	/// <summary>
	/// Writes the collider only when the state actually changes.
	/// </summary>
	public void SetEnable(bool enabled)
    {
        if (collider.enabled != enabled)
        {
            collider.enabled = enabled;
        }
    }
}
