using UnityEngine;

public class UtilAndroidBackButton : MonoBehaviour {
	public PlayMakerFSM fsmOpenDialog;
	public PlayMakerFSM fsmChangerDialog;
	public PlayMakerFSM fsmBlur;

	public GameObject goDialogQuit;
	/// <summary>
	/// bEscape marks the quit dialog as shown; bChanger marks that it replaced another dialog.
	/// </summary>
	bool bEscape = false;
	bool bChanger = false;
	bool bWait = false;
	float deltaWait = 0.0f;
	
	// Update is called once per frame
	void Update () {
	// Back presses are ignored for 0.4 seconds after each open or close, letting the dialog
	// transition finish.
	if(bWait == false)
	{
	    if (Input.GetKeyUp(KeyCode.Escape))
	    {
			if(bEscape == false)
			{
				QuitOpen();
			}
			else
			{
				QuitClose();
			}
	    }
	}
	else
	{
		deltaWait += Time.deltaTime;
		if(deltaWait >=0.4f)
		{
			deltaWait = 0.0f;
			bWait = false;
			Debug.Log("Wait for backButton Success");
		}
	}
		

	}

	void ApplicationQuit()
	{
        Application.Quit();
	}

	void QuitOpen()
	{
		if(bWait)
			return;

		if(fsmOpenDialog == null)
			return;

		bEscape = true;
		GameObject goDialogCurrent = fsmOpenDialog.FsmVariables.GetFsmGameObject("Dialog").Value;
		if(goDialogCurrent == null)
		{
			fsmOpenDialog.FsmVariables.GetFsmGameObject("Dialog").Value = goDialogQuit;
			fsmBlur.SendEvent("Event_Blur");
			fsmOpenDialog.SendEvent("Event_Open");

		}
		else
		{
			// If a dialog is already open it is swapped for the quit dialog, keeping the old one
			// so closing can restore it.
			fsmChangerDialog.FsmVariables.GetFsmGameObject("curDialog").Value = goDialogCurrent;
			fsmChangerDialog.FsmVariables.GetFsmGameObject("nextDialog").Value = goDialogQuit;
			fsmOpenDialog.FsmVariables.GetFsmGameObject("Dialog").Value = goDialogQuit;
			fsmChangerDialog.SendEvent("Event_Next");
			bChanger = true;

		}

		bWait = true;

	}

	void QuitClose()
	{
		if(bWait)
			return;

		if(fsmOpenDialog == null)
			return;

		bEscape = false;

		if(bChanger == false)
		{
			fsmOpenDialog.SendEvent("Event_Close");
		}
		else
		{
			// Closing reverses the earlier swap so the previous dialog returns.
			GameObject goChangeCur = fsmChangerDialog.FsmVariables.GetFsmGameObject("curDialog").Value;
			GameObject goChangeNext = fsmChangerDialog.FsmVariables.GetFsmGameObject("nextDialog").Value;
			fsmChangerDialog.FsmVariables.GetFsmGameObject("curDialog").Value = goChangeNext;
			fsmChangerDialog.FsmVariables.GetFsmGameObject("nextDialog").Value = goChangeCur;
			fsmOpenDialog.FsmVariables.GetFsmGameObject("Dialog").Value = goChangeCur;
			fsmChangerDialog.SendEvent("Event_Back");
			bChanger = false;
		}

		bWait = true;
	}
}
