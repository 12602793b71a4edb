using UnityEngine;

public class StartSpringObject : MonoBehaviour
{
	public Transform handDummy;
	public string aniName = "StartPush";

	/// <summary>
	/// Jumps the animation forward by time, clamped to the clip end so it never overshoots.
	/// </summary>
	public void ForcedProgressAniTime(float time)
	{
		AnimationState state = animation[aniName];

		if(state == null)
		{
			Debug.LogError("Failed to get animation: " + aniName);

			return;
		}

		float aniTime = state.time;
		float curTime = state.clip.length - aniTime;

		float progress = Mathf.Min(curTime, time);

		state.time = aniTime + progress;
	}

}
