using UnityEngine;
using System.Collections;

/// <summary>
/// Popped dialogs are handed to the FSM as nextDialog. Popping an empty stack throws.
/// </summary>
public class comChangerDialog : MonoBehaviour {
	public PlayMakerFSM	fsm;
	public Stack		stackDialog	= new Stack();

	void PushDialog(GameObject dialog) {
		stackDialog.Push(dialog);
	}
	
	void PopDialog() {
		fsm.FsmVariables.GetFsmGameObject("nextDialog").Value = stackDialog.Pop() as GameObject;
	}
}
