using UnityEngine;

public class StoryModeScene : ObserverComponent
{
	public string 		sceneName;
	public string 		mapFileName;
	public int[]		cutScenes;
	public int			heroineId;
	public PARTS_ID		heroineParts;
	public int[] 		etcCharacterId;
	public PARTS_ID[]	etcCharacterParts; 

	public GameObject heroineAI;
	public GameObject[] etcCharacterAIs;

	public TextAsset[] replays;

	public PlayMakerFSM fsm;

	public void Initiate()
	{
		Debug.Log("Initiate story scene");

	}

	public void StartLogic()
	{
		SendFsmEvent("EVT_StartLogic");
	}

	public void SendFsmEvent(string eventName)
	{
		if (fsm != null)
		{
			fsm.SendEvent(eventName);
		}
	}

	public void SendFsmEvent(string eventName, string valueName, int value)
	{
		if (fsm != null)
		{
			// The named FsmInt must exist on the FSM; the value is set before the event so its
			// handlers read the new value.
			fsm.FsmVariables.GetFsmInt(valueName).Value = value;
			fsm.SendEvent(eventName);
		}
	}
	
	[System.Serializable]
	public class PARTS_ID
	{
		/// <summary>
		/// Three part ids per character.
		/// </summary>
		public int[] parts = new int[3];
	}
	



	#region observer

	protected override void RegistToObserver()
	{
		SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.RegistObserver(this, OnHeroineGoal,	PlayMng.Event.HeroineGoal);

	}
	
	protected override void DeregistFromObserver()
	{
		if(SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance != null)
		{
			SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.DeregistObserver(this, PlayMng.Event.HeroineGoal);

		}
	}

	void OnHeroineGoal(object result)
	{

	}

	#endregion
}
