using UnityEngine;

public class ChampionController : Controller {
	public AniType winAnimation;
	public AniType loseAnimation;

	public override void MoveProcess(Transform targetTrs, bool isGoalin) {
		if(!stop) {
			if(_curMoveSpeed < calcMaxSpeed) {
				_curMoveSpeed += acceleration * Time.fixedDeltaTime * calcFrameSpeed;
				if(_curMoveSpeed > calcMaxSpeed) {
					_curMoveSpeed = calcMaxSpeed;
				}
			}
			else if(_curMoveSpeed > calcMaxSpeed) {
				_curMoveSpeed -= SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.decreaseSpeed * Time.fixedDeltaTime * calcFrameSpeed;
				if(_curMoveSpeed < calcMaxSpeed) {
					_curMoveSpeed = calcMaxSpeed;
				}
			}
			
			if(isRising) {
				if(!bTemp) {
					bTemp = true;
					_curRiseSpeed /= upSet;
				}
				_curRiseSpeed += riseAcceleration * Time.fixedDeltaTime * calcFrameSpeed;
				if(_curRiseSpeed > calcRiseMaxSpeed) {
					_curRiseSpeed = calcRiseMaxSpeed;
				}
			}
			else {
				if(bTemp) {
					bTemp = false;
					_curRiseSpeed /= downSet;
				}
				_curRiseSpeed -= fallAcceleration * Time.fixedDeltaTime * calcFrameSpeed;
				if(_curRiseSpeed < -calcFallMaxSpeed) {
					_curRiseSpeed = -calcFallMaxSpeed;
				}
			}
		}
		
		movedVector = new Vector3(curMoveSpeed, curRiseSpeed);
		targetTrs.position += movedVector * Time.fixedDeltaTime * calcFrameSpeed;
	}
}
