using UnityEngine;

public class ShieldSlotObject : MonoBehaviour
{
	public int slot = 1;

	[HideInInspector]
	public Controller controller;

	private bool on;

	/// <summary>
	/// Shows the renderer only while the shield count reaches this slot number; slot 1 needs at
	/// least one shield.
	/// </summary>
	void FixedUpdate()
	{
		if (controller == null) return;

		if (on && controller.shield < slot)
		{
			// slot 떼어내기
			on = false;
			renderer.enabled = on;
		}
		else if (!on && controller.shield >= slot)
		{
			// slot 추가
			on = true;
			renderer.enabled = on;
		}
	}
}
