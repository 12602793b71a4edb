using UnityEngine;

/// <summary> Controller for landing into the track </summary>
public class LandingController : GoalInController
{
    /// <summary> Animation when this controller is end. </summary>
    public string endAnimation { get; set; }

	/// <summary>
	/// Inserts an extra key 20 units before and 20 above the end key, so the landing arcs down onto
	/// the track; e.g. an end key at (100, 0) gets a new key at (80, 20).
	/// </summary>
	public override void GoalInSetting(Vector3 _targetPos, float _decreaseSpeedDistance, PlayMakerFSM _fsm)
	{
		base.GoalInSetting(_targetPos, _decreaseSpeedDistance, _fsm);
        // 도착지점 전 꼭지점 추가
        Keyframe[] keys = curve.keys;
        System.Array.Resize<Keyframe>(ref keys, 3);
        keys[2] = keys[1];

        keys[1] = new Keyframe(keys[2].time - 20f, keys[2].value + 20f, 0f, 0f);
        curve.keys = keys;
        // 시작점을 잡기 위해서 움직여준다.
        MoveProcess(character.trs, true);
    }

    protected override void End()
    {
        // Hands over control before the end animation and the landing notice.
        NextController();
        #region 패스요소의 아니메이션 처리.
        if (false == string.IsNullOrEmpty(endAnimation))
        {
            character.source.PlayAnimation(endAnimation);
        }
        #endregion
        StoryModeMng.GetInstance().EndedLanding();
    }

    /// <summary> Decide how to move </summary>
    /// <param name="targetTrs"> Transform to move </param>
    /// <param name="isGoalin"> Is being in final destination? </param>
    public override void MoveProcess(Transform targetTrs, bool isGoalin)
    {
        // Before GoalInSetting supplies the FSM there is nothing to follow, so the step is
        // skipped.
        if (targetFsm == null)
            return;

        base.MoveProcess(targetTrs, isGoalin);
    }
}
