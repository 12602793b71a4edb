using UnityEngine;

public class PipeObstacle : ObstacleObject
{
#region Public Const Field

	public float speed = 2;

#endregion
	
#region Public Field

	[HideInInspector]
	public float[] pathDist = null;
	
#endregion

#region Private Field

	/// <summary>
	/// pathDist holds one length per bezier segment, read with curPathKeyIdx, so it needs at least
	/// curve.length - 1 entries.
	/// </summary>
	public BezierCurve curve= new BezierCurve();
	private int[] curPathKeyIdx = null;
	private float[] curPathDist = null;
	private Vector3[] prevPos = null;
	private Vector3 dir;

#endregion
	
#region MonoBehaviour Event
	
	protected override void Awake()
	{
		base.Awake();

		collisionType = CollisionType.Obstruction;
		
		triggerEnterFunc = EnterPipe;
		triggerStayFunc = StayPipe;
		triggerExitFunc = ExitPipe;
	}

#endregion

#region ObstacleObject Method

	protected override void InitiateEnvCheck()
	{
		base.InitiateEnvCheck();

		// Per-player state is indexed by laneIdx, so each lane maps to one player slot.
		curPathKeyIdx = new int[SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.playerNum];
		curPathDist = new float[SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.playerNum];
		prevPos = new Vector3[SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.playerNum];
		for(int i = 0; i < SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.playerNum; i++)
		{
			curPathKeyIdx[i] = 0;
			curPathDist[i] = 0;
		}
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();
	}

	protected override void SelectFixedFunc()
	{
		fixedUpdateFunc = PipeFixedUpdate;
	}

	private void PipeFixedUpdate()
	{
		if(arEnvEnterCheck == null) return;
		
		for(int i = 0; i < SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.playerNum; i++)
		{
			Character character = SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.players[i];
			PipeLogic(character);
		}
	}

	private void EnterPipe(Character character)
	{
		// Ignores a runner already in any pipe, or whose lane already entered this one.
		if(character.inPipe == true || arEnvEnterCheck[character.laneIdx].entered == true) return;
		
		character.inPipe = true;
		
		arEnvEnterCheck[character.laneIdx].entered = true;
		arEnvEnterCheck[character.laneIdx].stayTime = Time.fixedTime;
		
		curPathKeyIdx[character.laneIdx] = 0;
		curPathDist[character.laneIdx] = 0;
		prevPos[character.laneIdx] = character.trs.position;
		lastCollidedCharacter = character;
		
		AttachAttrsToCharacter(character, true);
		
		// Moves the runner along the pipe on the entry frame as well.
		PipeLogic(character);

		if(fsm != null)
		{
			HutongGames.PlayMaker.FsmBool attached = fsm.FsmVariables.GetFsmBool("attached");
			if(attached != null)
			{
				attached.Value = true;
			}
			fsm.SendEvent("OnCollision");
		}
	}

	private void ExitPipe(Character character)
	{
	}

	private void PipeLogic(Character character)
	{
		int idx = character.laneIdx;
		
		if(arEnvEnterCheck[idx].entered == false || character.inPipe == false || character.isStun == true) return;
		
		Controller controller = character.GetController();
		// The pipe multiplies the runner's own speed by speed.
		float distance = controller.maxSpeed * controller.frameSpeed * speed * Time.fixedDeltaTime;

		// Carries leftover distance across segment ends so fast runners can pass several segments
		// in one step.
		while(curPathDist[idx] + distance > pathDist[curPathKeyIdx[idx]])
		{
			// Reaching the last segment ends the pipe ride: the runner is put at the exit and
			// pushed along the last direction by the leftover share at normal speed.
			if(curPathKeyIdx[idx] + 1 >= curve.length - 1)
			{
				// Share of this step's distance left past the exit, e.g. at 9 of 10 with a 3 step
				// it is (9+3-10)/3 ≈ 0.67.
				float ratio = (curPathDist[idx] + distance - pathDist[curPathKeyIdx[idx]]) / distance;

				Vector2 finishPos = curve.GetBezierPosition(transform, curPathKeyIdx[idx], 1.0f);
				
				distance = controller.maxSpeed * controller.frameSpeed * Time.fixedDeltaTime;

				character.SetPosition((Vector3)finishPos + dir * distance * ratio);

				character.inPipe = false;
				arEnvEnterCheck[character.laneIdx].stayTime = Time.fixedTime - arEnvEnterCheck[character.laneIdx].stayTime;
				DetachAttrsFromCharacter(character);
				
				character.source.rotateDummy.localRotation = Quaternion.identity;
				
				arEnvEnterCheck[idx].entered = false;
				curPathKeyIdx[idx]++;
				break;
			}

			distance -= (pathDist[curPathKeyIdx[idx]] - curPathDist[idx]);
			curPathKeyIdx[idx]++;
			curPathDist[idx] = 0;
		}

		if(character.inPipe == true)
		{
			curPathDist[idx] += distance;

			float ratio = curPathDist[idx] / pathDist[curPathKeyIdx[idx]];

			Vector2 pos = curve.GetBezierPosition(transform, curPathKeyIdx[idx], ratio);
			character.SetPosition(pos);

			// The heading comes from movement since the last step; a near-zero move keeps the
			// previous rotation.
			dir = (Vector3)pos - prevPos[character.laneIdx];
			if(dir.sqrMagnitude > float.Epsilon)
			{
				dir.Normalize();
				float cosA = Vector3.Dot(Vector3.right, dir);
				float angle = Mathf.Acos(cosA) * Mathf.Rad2Deg;
				// Acos only gives 0 to 180 degrees, so a downward heading is made negative.
				if(dir.y < 0)
					angle *= -1;
				character.source.rotateDummy.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
			}

			prevPos[character.laneIdx] = pos;
		}
	}

	private void StayPipe(Character character)
	{
	}

#endregion
}
