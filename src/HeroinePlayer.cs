using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Runner that logs inputs and contact events while record is true.
/// </summary>
public class HeroinePlayer : PlayerController
{			
	public bool record = true;
	List<RecordKey> lstRecordKey;

	public override bool isHeroine { get { return true; } }

	public override void Initiate (PlayerData data, CharacterSource crt)
	{
		base.Initiate (data, crt);
		
		lstRecordKey = new List<RecordKey>();
	}
	
	protected override void RegistToObserver()
	{
		// Input events feed only the recording; movement itself is not driven here.
		SingletonSubjectMonoBehaviour<InputMng, InputMng.Event>.Instance.RegistObserver(this, MoveUp, InputMng.Event.CharacterMoveUp);
		SingletonSubjectMonoBehaviour<InputMng, InputMng.Event>.Instance.RegistObserver(this, MoveDown, InputMng.Event.CharacterMoveDown);
		SingletonSubjectMonoBehaviour<InputMng, InputMng.Event>.Instance.RegistObserver(this, UseSkill, InputMng.Event.UseSkill);
	}
	protected override void DeregistFromObserver()
	{
		// The input manager may already be gone at teardown, so deregistering is skipped then.
		if (null != SingletonSubjectMonoBehaviour<InputMng, InputMng.Event>.Instance)
		{
			SingletonSubjectMonoBehaviour<InputMng, InputMng.Event>.Instance.DeregistObserver(this, InputMng.Event.CharacterMoveUp);
			SingletonSubjectMonoBehaviour<InputMng, InputMng.Event>.Instance.DeregistObserver(this, InputMng.Event.CharacterMoveDown);
			SingletonSubjectMonoBehaviour<InputMng, InputMng.Event>.Instance.DeregistObserver(this, InputMng.Event.UseSkill);
		}
	}
	
	void MoveUp(object result)
	{
		if (record)
			Record(ControlType.MoveUp, null);
	}
	void MoveDown(object result)
	{
		if (record)			
			Record(ControlType.MoveDown, null);
	}
	
	void UseSkill(object result)
	{
		if (record)
			Record(ControlType.UseSkill, null);
	}

	public override bool Impact(Vector2 force, string msg)
	{
		var result = base.Impact(force, msg);

		// Only impacts the base accepted are recorded.
		if (result && record)
		{
			Debug.Log("Impact. result: " + result + ", frame: " + currentFrame + ", record: " + record + ", msg: " + msg);
			Record(ControlType.Impact, null);
		}

		return result;
	}

	public override void EnteredEnvObstacle(float percent)
	{
		base.EnteredEnvObstacle(percent);

		if (record)
			Record(ControlType.EnterEnvObstacle, null);
	}

	public override void LeftEnvObstacle(float percent)
	{
		base.LeftEnvObstacle(percent);

		if (record)
			Record(ControlType.LeftEnvObstacle, null);
	}
	
	public override void Goal()
	{
		base.Goal();
		
		if (record)
			Record(ControlType.Goal, null);

		Debug.Log("!! Goal. go: " + name + ", frame: " + currentFrame + ", goal time: " + goalTime);
	}
	
	/// <summary>
	/// Keeps the control with the current frame; RecordComplete returns the keys in that order.
	/// </summary>
	public void Record(ControlType type, object data)
	{
		lstRecordKey.Add(new ControlRecordKey(currentFrame, type));
	}
	
	public RecordPlayerData RecordComplete()
	{
		// Completing before the goal only logs an error; the record is still built.
		if (!isGoalIn)
			Debug.LogError("Have to goal in befone record complete.");
		
		var record = new RecordPlayerData();
		record.player = this.playerData;
		// The keys are copied into a new array, so later changes to the list do not touch the
		// returned record.
		record.keys = new RecordKey[lstRecordKey.Count];
		lstRecordKey.CopyTo(record.keys);
		
		return record;
	}
}
