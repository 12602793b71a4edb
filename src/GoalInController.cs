/*
 * Moves a character along its last stretch to the goal line and then reports the finish to a
 * PlayMaker FSM. GoalInSetting stores the start and target, builds a two-key height curve from the
 * current velocity, formats the finish time and takes the first step. Each MoveProcess call then
 * advances x at the current speed and reads y from the curve. Within decreaseDistance of the
 * target the speed decays toward MIN_SPEED. On arrival, End writes lane-specific results into the
 * FSM; for the heroine it also waits for the network race-end flag before sending the lane event.
 */
using UnityEngine;
using System.Collections;

public class GoalInController : Controller
{
	/// <summary>
	/// Floor for the slowdown zone, so the character keeps moving until it reaches the target.
	/// </summary>
	protected const float MIN_SPEED = 5.0f;

	/// <summary>
	/// Chooses which set of FSM variable names End writes; only 0 to 3 are mapped.
	/// </summary>
	public int goalLane = 0;

	protected Vector3 startPos = Vector3.zero;
	protected Vector3 targetPos = Vector3.zero;
	protected float decreaseDistance = 0;
	protected bool end = false;
	protected bool decreasing = false;
	/// <summary>
	/// X position where the slowdown began; it is the far end of the progress ratio in MoveProcess.
	/// </summary>
	protected float decreaseStartDist = 0;
	protected string goalTimeText = string.Empty;
	public AnimationCurve curve;
	protected PlayMakerFSM targetFsm;
	private bool goalSetting;

	public bool isHeroine{ get; set; }

	public virtual void GoalInSetting(Vector3 _targetPos, float _decreaseSpeedDistance, PlayMakerFSM _fsm)
	{
		targetFsm = _fsm;
		// A retired character snaps to the target and ends at once, so goalSetting stays false and
		// MoveProcess never moves it.
		if ( character.isRetire )
		{
			character.trs.position = _targetPos;
			goalTimeText = "RETIRED";
			end = true;
			End();
			return;
		}

		startPos = character.trs.position;
		targetPos = _targetPos;
		// Keeps the character's own depth.
		targetPos.z = startPos.z;

		decreaseDistance = _decreaseSpeedDistance;


		Vector2 targetVector = new Vector2(_curMoveSpeed, _curRiseSpeed);

		float dot = Vector2.Dot(Vector2.right, targetVector.normalized);
		// Acos only returns 0 to pi, so the sign comes from the rise speed. Example: move 10, rise
		// 10 gives a dot of 0.707, an angle of pi/4 and a tangent of 1.
		float radian = targetVector.y < 0.0f ? -Mathf.Acos(dot) : Mathf.Acos(dot);
		float inTangent = 0;
		Keyframe[] keyframe = new Keyframe[2];

		inTangent = Mathf.Tan(radian);
		keyframe[0] = new Keyframe(0.0f, startPos.y, inTangent, inTangent);

		// A quarter of the angle flattens the landing slope: pi/4 becomes pi/16, a tangent of
		// about 0.2.
		inTangent = Mathf.Tan(radian / 4.0f);
		// Key times are x offsets from the start, so the curve is sampled by the distance
		// travelled.
		keyframe[1] = new Keyframe(targetPos.x - startPos.x, targetPos.y, inTangent, inTangent);

		this.curve = new AnimationCurve(keyframe);
		this.curve.preWrapMode = WrapMode.Clamp;
		this.curve.postWrapMode = WrapMode.Clamp;

		float goaltime = character.goalTime;
		int min = (int)(goaltime / 60.0f);
		int sec = (int)(goaltime % 60.0f);
		// Example: 75.456 seconds gives 1, 15 and 45 hundredths, which formats as "01:15:45".
		int milli = (int)((goaltime * 100.0f) % 100.0f);

		goalTimeText = string.Format ("{0:D2}:{1:D2}:{2:D2}", min, sec, milli);
		goalSetting = true;
		MoveProcess(character.trs, true);
	}

	protected virtual void End()
	{
		if ( SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.IsHeroine(character) )
		{
			SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.EndHeroineGoalIn();
		}

		_curMoveSpeed = 0;
		_curRiseSpeed = 0;
		string strCallEvt = string.Empty;
		string strRecordingName = string.Empty;
		string strRankingName = string.Empty;
		string strRetiredName = string.Empty;
		string strHeroineName = string.Empty;
		switch ( goalLane )
		{
		case 0:
			strCallEvt = "Event_CallFirst";
			strRecordingName = "RecordingFirst";
			strRankingName = "RankingFirst";
			strRetiredName = "RetiredFirst";
			strHeroineName = "HeroineFirst";
			break;
		case 1:
			strCallEvt = "Event_CallSecond";
			strRecordingName = "RecordingSecond";
			strRankingName = "RankingSecond";
			strRetiredName = "RetiredSecond";
			strHeroineName = "HeroineSecond";
			break;
		case 2:
			strCallEvt = "Event_CallThird";
			strRecordingName = "RecordingThird";
			strRankingName = "RankingThird";
			strRetiredName = "RetiredThird";
			strHeroineName = "HeroineThird";
			break;
		case 3:
			strCallEvt = "Event_CallForth";
			strRecordingName = "RecordingForth";
			strRankingName = "RankingForth";
			strRetiredName = "RetiredForth";
			strHeroineName = "HeroineForth";
			break;
		}

		// For a goalLane outside 0 to 3 these names stay empty.
		targetFsm.FsmVariables.GetFsmInt(strRankingName).Value = character.ranking;
		targetFsm.FsmVariables.GetFsmBool(strRetiredName).Value = character.isRetire;
		targetFsm.FsmVariables.GetFsmBool(strHeroineName).Value = isHeroine;
		
		targetFsm.FsmVariables.GetFsmString(strRecordingName).Value = goalTimeText;
		// Other characters get their lane event at once. The heroine first gets reward values and
		// a wait state, and its lane event is delayed.
		if (!isHeroine)
		{
			targetFsm.SendEvent(strCallEvt);
		}
		else
		{
			targetFsm.FsmVariables.GetFsmInt("TotalCoins").Value = character.coin;
			// Example: ranking 1 gives 3 stars.
			targetFsm.FsmVariables.GetFsmInt("star").Value = character.isRetire ? 0 : (4-character.ranking);
			targetFsm.FsmVariables.GetFsmInt("coin").Value = character.coin;
			TurnOnWaitNetwork(character.ranking);
			StartCoroutine (WaitForPoint(strCallEvt));
		}
	}

	void TurnOnWaitNetwork(int ranking)
	{
		targetFsm.FsmVariables.GetFsmInt("HeroineRank").Value = ranking;
		targetFsm.SendEvent("Event_OnWaitNetwork");
	}

	IEnumerator WaitForPoint(string evt)
	{
		// Polls every 0.2 seconds until the network marks the race as ended.
		while( !DefineBuddy.DefineNetwork.m_bRaceEnded )
			yield return new WaitForSeconds(0.2f);
		targetFsm.SendEvent ("Event_CallButton");

		targetFsm.FsmVariables.GetFsmInt("bonus").Value = DefineBuddy.DefineNetwork.m_WinningStreakScore;
		targetFsm.FsmVariables.GetFsmInt("exp").Value = DefineBuddy.DefineNetwork.m_userExp;
		targetFsm.FsmVariables.GetFsmInt("nextexp").Value = DefineBuddy.DefineNetwork.m_raceEndExp;
		targetFsm.FsmVariables.GetFsmInt("point").Value = DefineBuddy.DefineNetwork.m_raceEndScore;
		targetFsm.FsmVariables.GetFsmInt("shareHeart").Value = 10;
		targetFsm.FsmVariables.GetFsmInt("EarnPoint").Value = DefineBuddy.DefineNetwork.m_raceEndScore;
		
		targetFsm.SendEvent(evt);
		// PlayMng is told only after all results are in the FSM.
		SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.OnEndGoalProcess(character);
	}

	override public void MoveProcess(Transform targetTrs, bool isGoalin)
	{
		if ( end || !goalSetting )
			return ;

		Vector3 pos = targetTrs.position;

		if ( decreasing )
		{
			// Fraction of the slowdown zone covered, from 0 to 1. Example: target 100, start 90,
			// position 95 gives 0.5, so speed drops by speed*0.5*dt*1.5.
			float dist = 1.0f - (targetPos.x - pos.x) / (targetPos.x - decreaseStartDist);
			_curMoveSpeed = _curMoveSpeed - _curMoveSpeed * dist * Time.fixedDeltaTime * 1.5f;
			if ( _curMoveSpeed < MIN_SPEED )
				_curMoveSpeed = MIN_SPEED;
		}
		else if ( _curMoveSpeed < calcMaxSpeed )
		{
			// Outside the slowdown zone, speed is stepped toward calcMaxSpeed from either side and
			// clamped there.
			_curMoveSpeed += acceleration * Time.fixedDeltaTime * calcFrameSpeed;
			if ( _curMoveSpeed > calcMaxSpeed )
				_curMoveSpeed = calcMaxSpeed;
		}
		else if( _curMoveSpeed > calcMaxSpeed )
		{
			_curMoveSpeed -= SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.decreaseSpeed * Time.fixedDeltaTime  * calcFrameSpeed;
			if ( _curMoveSpeed < calcMaxSpeed )
				_curMoveSpeed = calcMaxSpeed;
		}


		float posX = pos.x;
		posX += _curMoveSpeed * Time.fixedDeltaTime;

		// An overshoot lands exactly on the target and finishes.
		if ( posX >= targetPos.x )
		{
			targetTrs.position = targetPos;

			end = true;
			End();

			return;
		}

		// The argument reduces to posX minus startPos.x.
		float posY = curve.Evaluate(targetPos.x - startPos.x - (targetPos.x - posX));
		targetTrs.position = new Vector3(posX, posY, targetPos.z);
		
		
		// From here on the decreasing branch runs; the start value is the same on every step.
		if ( posX >= (targetPos.x - decreaseDistance) )
		{
			decreaseStartDist = targetPos.x - decreaseDistance;
			decreasing = true;
		}
	}

	override protected void OnDestroy()
	{
		base.OnDestroy();

		// Drops the FSM reference when the object is destroyed.
		targetFsm = null;
	}
}
