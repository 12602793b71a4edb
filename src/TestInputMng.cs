using UnityEngine;

public class TestInputMng : SingletonSubjectMonoBehaviour<TestInputMng, TestInputMng.Event>
{
	public enum Event
	{
		Press = 0,
	}

	protected override void Awake()
	{
		base.Awake();
	}

	void Update ()
	{	
	
	}

	/// <summary>
	/// Passes the press state on to observers of the Press event.
	/// </summary>
	private void OnPress(bool press)
	{
		ResponseToObserver(TestInputMng.Event.Press, press);
	}

	void OnMouseDown()
	{
		Debug.Log("OnMouseDown");
	}
}
