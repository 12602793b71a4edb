using UnityEngine;

/// <summary>
/// Start countdown: each ReadyCounter event shows and animates the object at that index.
/// </summary>
public class ReadyTimer : ObserverComponent 
{
	public GameObject[] arTimerObject;

	/// <summary>
	/// Register observer.
	/// </summary>
	protected override void RegistToObserver()
	{
		// Regist observer of "ReadyTimer" event of PlayMng.
		PlayMng.Instance.RegistObserver(this, OnReadyCounter, PlayMng.Event.ReadyCounter);
	}

	/// <summary>
	/// Deregist observer.
	/// </summary>
	protected override void DeregistFromObserver()
	{
		if (PlayMng.Instance != null)
		{
			// Deregist observer of "ReadyTimer" event of PlayMng.
			PlayMng.Instance.DeregistObserver(this, PlayMng.Event.ReadyCounter);
		}
	}

	/// <summary>
	/// Ready event handler.
	/// </summary>
	/// <param name="result">Result.</param>
	void OnReadyCounter(object result)
	{
		int readyO = (int)result;
		// Only the upper bound is checked, so a negative count would throw; earlier objects stay
		// active.
		if (arTimerObject != null && readyO < arTimerObject.Length)
		{
			arTimerObject[readyO].SetActive (true);
			arTimerObject[readyO].animation.Play();
		}
	}
}
