using UnityEngine;

/// <summary>
/// Holds references to one stage marker's FSM and its alarm, active, locked and photo objects.
/// </summary>
public class comStageState : MonoBehaviour
{
	public PlayMakerFSM 	fsm;
	public GameObject		goMarkerAlarm ;
	public GameObject		goMarkerActive ;
	public GameObject		goMarkerLocked ;
	public GameObject		goPhoto ;
	public GameObject		goEmptyPhoto ;
	/** Constructor */
	public comStageState ()
	{

	}

}
