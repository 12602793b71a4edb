using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 캐릭터 이동을 담당합니다. (물리 모델 사용하지 않음)
/// </summary>
public class CharacterMove : ObserverComponent {
	//
	public Animator anim;
	public SpriteRenderer headSpriteRenderer;	//스킬 사용 시 색을 바꾸는 헤드 렌더러
	public float weight;						//캐릭터 무게
	public float strength;						//근력
	public Vector2[] arCollisionPoints;			//충돌 판정지점
	private GameObject _gameObject;
	private Transform _transform;
	//bool
	private bool _isUp = false;					//점프 했는지 여부
	private bool _isInvincible = false;			//무적 상태인지 여부
	private bool _isStun = false;				//상대 공격에 스턴에 걸린 상태인지 여부
	private bool _isStop = false;				//코스턴 당한 상태인지 여부
	private float _lastForwardSpeed = 0f;		//이전 전진 속도
	private float _lastUpSpeed = 0f;			//이전 상승 속도
	private bool _isFinished = false;			//골라인 도착 여부
	private int _currentSkillGuage = 0;			//현재 스킬 게이지
	private bool _useSkill = false;				//스킬 사용 여부
	private float _speedDecreasingRate = 1f;	//속도 감소율
	//
	public float highSpeed = 100f;				//일정 속도
	public float acceleration = 20f;			//가속도
	public float radius = 2f;					//반경
	public float verticalAcceleration = 80f;	//지상에서 상승했을 때 수직 가속도
	public float verticalMaxSpeed = 100f;		//지상에 있을 때 수직 최대 속도 값
	public float toughness = 1f;				//장애물을 뚫을 수 있는 정도
	public float skillValue = 2f;				//스킬 사용 시 증가 수치
	public float skillTime = 5f;				//스킬 사용 시간
	public int skillGuageNum = 3;				//스킬 게이지 개수
	public float decreasingRate = 5f;			//감소율
	public float rotationDegree = 10f;			//기체 회전 각도
	public float rotationTime = 0.5f;			//기체 회전 시간
	public float invincibleTime = 0.5f;			//피격 후 무적 유지시간
	
	public bool enteredEnvObstacle {
		get;
		private set; //환경 장애물 진입 상태
	}
	
	/// <summary>
	/// Target forward speed is highSpeed, times skillValue while the skill is active, times the
	/// obstacle rate, divided by toughness only while inside an environment obstacle. Example with
	/// the skill on: 100 * 2 * 0.5 / 1 = 100.
	/// </summary>
	private float _currentHighSpeed {
		get {//변동형
			float ret = highSpeed;
			if (_useSkill) {
				ret *= skillValue;
			}
			float env = _speedDecreasingRate;
			if (enteredEnvObstacle) {
				env /= toughness;
			}
			ret *= env;
			return ret;
		}
	}
	
	private float _currentAcceleration {
		get{
			float ret = acceleration;
			return ret;
		}
	}
	
	private float _verticalAccelerationForUp {
		get{
			float ret = verticalAcceleration + strength;
			return ret;
		}
	}
	
	public bool isCollideAble { //충돌 판정 되는지 여부
		get { return !(_isInvincible || _isStop); }
	}
	

	protected override void Start () {
		base.Start();
		_gameObject = gameObject;
		_transform = transform;
		_lastForwardSpeed = 0f;
		_lastUpSpeed = 0f;
		//bool
		_isUp = false;
		_isInvincible = false;
		_isStun = false;
		_isStop = false;
		//skill
		_currentSkillGuage = 0;
		_useSkill = false;
		enteredEnvObstacle = false;
		_speedDecreasingRate = 1f;
		_isFinished = false;
	}
	
	
	
	public void Initiate(){
		_lastForwardSpeed = 0f;
		_lastUpSpeed = 0f;
		//bool
		_isUp = false;
		_isInvincible = false;
		_isStun = false;
		_isStop = false;
		//skill
		_currentSkillGuage = 0;
		_useSkill = false;
		enteredEnvObstacle = false;
		_speedDecreasingRate = 1f;
		_isFinished = false;
	}
	
	protected override void RegistToObserver(){
		SingletonSubjectMonoBehaviour<InputMng, InputMng.Event>.Instance.RegistObserver(this, this.MoveUp, (object)(InputMng.Event.CharacterMoveUp));
		SingletonSubjectMonoBehaviour<InputMng, InputMng.Event>.Instance.RegistObserver(this, this.MoveDown, (object)(InputMng.Event.CharacterMoveDown));
		SingletonSubjectMonoBehaviour<InputMng, InputMng.Event>.Instance.RegistObserver(this, this.UseSkill, (object)(InputMng.Event.UseSkill));
	}
	
	protected override void DeregistFromObserver(){
		if(null == SingletonSubjectMonoBehaviour<InputMng, InputMng.Event>.Instance){
			return;
		}
			
		SingletonSubjectMonoBehaviour<InputMng, InputMng.Event>.Instance.DeregistObserver(this, (object)(InputMng.Event.CharacterMoveUp));
		SingletonSubjectMonoBehaviour<InputMng, InputMng.Event>.Instance.DeregistObserver(this, (object)(InputMng.Event.CharacterMoveDown));
		SingletonSubjectMonoBehaviour<InputMng, InputMng.Event>.Instance.DeregistObserver(this, (object)(InputMng.Event.UseSkill));
	}
	
	
	private float GetCurrentHorizontalPosition(float prevPosition) { //전진 이동 처리
		float speed = _lastForwardSpeed;

		float currentAcceleration = _currentAcceleration * Time.fixedDeltaTime;
		// The ±one-step band stops the speed from overshooting and oscillating around the target;
		// inside the band it snaps exactly to the target.
		if (speed < _currentHighSpeed - currentAcceleration) { //속도적용은 현재 충돌중인 장애물의 효과가 반영됨.
			speed += currentAcceleration; //보통의 평이한 구간
		} else if (speed > _currentHighSpeed + currentAcceleration) {
			// If the speed is above target, such as after ApplyForce or on entering a slowing
			// zone, it drops by only one acceleration step per tick rather than jumping down.
			speed -= currentAcceleration; //비정상적인 속도상황(예를들면, 갑자기 강한 장애물 속도반감 구역에 진입한 경우)
		} else {
			speed = _currentHighSpeed; //동일 속도 유지구간
		}
	
		_lastForwardSpeed = speed;
		
		return prevPosition + speed * Time.fixedDeltaTime;
	}
	
	private float GetCurrentVerticalPosition(float prevPosition) { //높이 이동 처리
		// negative is the sign of the vertical push: +1 while rising, -1 while falling.
		float negative = _isUp ? 1f : -1f;
		float nextSpeedY = 0f;
		float applyAcceleration = _isUp ? _verticalAccelerationForUp : verticalAcceleration;	//상승 시 근력 적용
		nextSpeedY = _lastUpSpeed + applyAcceleration * negative * Time.fixedDeltaTime;
		
		// The clamp replaces the speed with the cap in the speed's own direction. A fast fall
		// that turns into a rise therefore does not flip instantly through this branch.
		if (Mathf.Abs(nextSpeedY) > verticalMaxSpeed) {
			nextSpeedY = Mathf.Sign(nextSpeedY) * verticalMaxSpeed;
		}
		
		// Weight is subtracted after the clamp, so the final vertical speed can go slightly past
		// verticalMaxSpeed downward or stay under it upward.
		nextSpeedY -= weight * Time.fixedDeltaTime;
		
		_lastUpSpeed = nextSpeedY;
		
		return prevPosition + nextSpeedY * Time.fixedDeltaTime;
	}
	
	private void FixedUpdate() {
		if (_isFinished) { //done
			return;
		}
		//스턴이나 코스턴 중일 때는 이동 멈춤
		if (_isStun || _isStop) {
			return;
		}
		Vector3 pos = Vector3.zero;
		pos.x = GetCurrentHorizontalPosition(_transform.position.x); //전진
		pos.y = GetCurrentVerticalPosition(_transform.position.y); //승강
		pos.z = 0f; //무시
		_transform.position = pos;
	}
	
	private void MoveUp(object result) { //상승 처리
		_isUp = true;
		anim.SetBool("UP", true);
		iTween.Stop("RotateTo");
		Vector3 rotateAngle = rotationDegree * Vector3.forward;
		iTween.RotateTo(_gameObject, rotateAngle, rotationTime);
		// Dividing by decreasingRate (default 5) damps the old vertical speed on each direction
		// change. It must stay nonzero, or the speed becomes infinite.
		_lastUpSpeed /= decreasingRate; //상승시 한번 감소
	}
	
	private void MoveDown(object result) { //하강 처리
		_isUp = false;
		anim.SetBool("UP", false);
		iTween.Stop("RotateTo");
		Vector3 rotateAngle = -rotationDegree * Vector3.forward;
		iTween.RotateTo(_gameObject, rotateAngle, rotationTime);
		_lastUpSpeed /= decreasingRate; //하강시 한번 감소
	}
	
	/// <summary>
	/// The position is moved before the impact, so it changes even when the impact itself is
	/// ignored during invincibility or a stop.
	/// </summary>
	public void Impact(Vector2 force, Vector2 pos) {   //지정받은 포지션으로 이동후 임팩트
		_transform.position = pos;
		Impact(force);
	}
	
	public void Impact(Vector2 force) {	//힘을 받음(임팩트)
		// Impacts during invincibility or a stop are ignored entirely, including their force.
		if (_isInvincible || _isStop) {
			return;
		}
		//스킬 사용중 피격 시 스킬 멈춤
		_isInvincible = true;
		// Being hit cancels an active skill early. The coroutine is stopped by name because it was
		// started by name.
		if(_useSkill){
			StopCoroutine("WaitAndEndSkill");
			EndSkill();
		}
		StartCoroutine("WaitAndSetInvincibleToFalse");
		ApplyForce(force);
	}
	
	public void SetIsStop(bool isStop) { //임팩트 처리(해서 멈췄는지)
		_isStop = isStop;
	}
	
	private void ApplyForce(Vector2 force) { //속도 적용
		_lastUpSpeed = force.y;
		// Weight is added to the knockback's forward part, so a heavier racer keeps more forward
		// speed after a hit.
		_lastForwardSpeed = force.x + weight;
	}
	
	private IEnumerator WaitAndSetInvincibleToFalse(){ //무적상태 해제
		yield return new WaitForSeconds(invincibleTime);
		_isInvincible = false;
		// Both invincibility and stop are cleared here, so a stop set with SetIsStop also ends
		// when this timer runs out.
		_isStop = false;
	}
	
	public void Stun(Vector2 force, float waitTime, float stunTime) { //스턴
		Impact(force);
		// The stun starts after waitTime and runs on its own timer. On expiry it zeroes both
		// speeds, so the racer restarts from rest.
		StartCoroutine(WaitAndStun(waitTime, stunTime));
	}
	
	private IEnumerator WaitAndStun(float waitTime, float stunTime) {
		yield return new WaitForSeconds(waitTime);
		_isStun = true;
		yield return new WaitForSeconds(stunTime);
		_lastUpSpeed = 0f;
		_lastForwardSpeed = 0f;
		_isStun = false;
	}
	
	private void OnTriggerEnter2D(Collider2D other) { //이펙트성 적용 트리거
		if ("Finish" == other.tag) {
			Finished();
		} else if ("SkillItem" == other.tag) {
			AddSkillGuage();
			SpriteRenderer _renderer = other.gameObject.GetComponent<SpriteRenderer>();
			// The item is greyed and its trigger disabled so it can be collected only once.
			_renderer.color = new Color(0.5f, 0.5f, 0.5f); //색상 지정
			other.enabled = false; //모든 트리거 체크기능 off
		}
	}
	
	private void AddSkillGuage() {
		// The gauge is capped at skillGuageNum; pickups beyond the cap are ignored.
		if (_currentSkillGuage < skillGuageNum) {
			_currentSkillGuage++;
			SingletonMonoBehaviour<TempUI>.Instance.SetSkillGuage((float)_currentSkillGuage / skillGuageNum);
			if (_useSkill) {
				SingletonMonoBehaviour<TempUI>.Instance.SetSkillButtonEnabled(false); //스킬 사용중 스킬 획득 시 버튼 비활성화
			} 
		}
	}
	
	private void UseSkill(object result) { //스킬사용
		// The skill needs a full gauge and cannot stack on an active skill. Using it empties the
		// gauge.
		if (_currentSkillGuage < skillGuageNum || _useSkill) {
			return;
		}
		
		StopCoroutine("WaitAndEndSkill");
		
		SingletonMonoBehaviour<TempUI>.Instance.SetSkillGuage(0f);
		_currentSkillGuage = 0;
		_useSkill = true;
		headSpriteRenderer.color = Color.red; //헤드 색 변경
		StartCoroutine("WaitAndEndSkill");
	}
	
	private IEnumerator WaitAndEndSkill(){
		yield return new WaitForSeconds(skillTime);
		EndSkill();
	}
	
	private void EndSkill(){
		_useSkill = false;
		headSpriteRenderer.color = Color.white; //헤드 색 원상복구
		// The button is re-enabled only if the gauge filled up again while the skill was running.
		if (_currentSkillGuage >= skillGuageNum) {
			SingletonMonoBehaviour<TempUI>.Instance.SetSkillButtonEnabled(true);
		}
	}
	
	private void Finished(){ //끝났을때(캐릭터가 골라인에 닿았을때)
		_isFinished = true;
		SingletonMonoBehaviour<TempUI>.Instance.SendMessage("ShowFinishLabel");
	}
	
	public void EnteredEnvObstacle(float percent){//환경 장애물에 진입

		enteredEnvObstacle = true;
		// Rates multiply, so overlapping obstacles stack. Example: entering zones at 50 and 80
		// gives 1 * 0.5 * 0.8 = 0.4. Leaving must pass the same percent to undo it, and a percent
		// of 0 would make leaving divide by zero.
		_speedDecreasingRate *= percent / 100f;
	}

	public void LeftEnvObstacle(float percent){//환경 장애물에서 빠져나옴
		// The flag is cleared on any exit, even when another overlapping obstacle is still applied
		// to the rate.
		enteredEnvObstacle = false;
		_speedDecreasingRate /= percent / 100f;
	}
}
