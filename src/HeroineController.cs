using UnityEngine;

/// <summary>
/// Controller for the player's own runner: reads touch each fixed step, can invert input, plays the
/// rise sound and feeds events to a recorder.
/// </summary>
public class HeroineController : Controller
{
	bool calcReverseCtrl;
	bool prevReverseCtrl;

	Recorder recorder;

	public HeroineController()
		: base()
	{ }

	/// <summary>
	/// Replaces any earlier recorder; every recording call below is skipped until this has run.
	/// </summary>
	public virtual void SetRecordIdx(int idx)
	{
		recorder = new EventBinaryRecorder();
		recorder.Initiate(this, idx, character.playerData);
	}

	public override void Retire(PlayerData playerData)
	{
		// The retire is uploaded even when the game was given up; only the base retire handling is
		// skipped then.
		SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.UploadRetire(playerData, character.coin);
		SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.EndCameraVerticalFollow();
		if (!SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.giveupGame)
			base.Retire(playerData);
	}

	public override void ForcedFixedUpdate()
	{
		base.ForcedFixedUpdate();

		// While paused or retired, touch is ignored and a held rise is released so the runner does
		// not keep climbing.
		if (!SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.isPause && !character.isRetire)
		{
			if (Input.touchCount > 0)
			{
				// Only the first touch counts; Ended and Canceled release the press.
				switch (Input.GetTouch(0).phase)
				{
					case TouchPhase.Began:
					case TouchPhase.Stationary:
					case TouchPhase.Moved:
						OnPress(true);
						break;
					default:
						OnPress(false);
						break;
				}
			}
			else if (isRising)
				OnPress(false);
		}
		else
		{
			if (isRising)
				OnPress(false);
		}

		// Recording runs after input so this step's press state is captured.
		if (recorder != null)
			recorder.ForcedFixedUpdate();

		// The sound starts once on entering a rise without stun and stops once when either ends,
		// so it is never restarted every step.
		if (!playMoveUpSound && isRising && !stun)
		{
			playMoveUpSound = true;
			SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.PlayHeroineMoveUpSound();
		}
		else if (playMoveUpSound && (!isRising || stun))
		{
			playMoveUpSound = false;
			SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.StopHeroineMoveUpSound();
		}
	}

	public override void CheckMapCollision()
	{
		base.CheckMapCollision();

		SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.CheckEnvSound(character.trs);
	}

	public byte[] GetRecorderBytes()
	{
		return recorder != null ? recorder.GetBytes() : null;
	}

	public override void Goal(PlayerData playerData)
	{
		base.Goal(playerData);

		if (recorder != null)
			recorder.OnArrivedGoal(playerData);

		SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.EndCameraVerticalFollow();
		NextController();
	}

	public override void OnCollisionEvent(int obstacleId, ObstacleObject.ForcedCollisionType colType, object data = null)
	{
		if (recorder != null)
			recorder.OnCollisionEvent(obstacleId, colType, data);
	}

	public override void OnMapCollisionEvent(bool top, Vector2 r)
	{
		if (recorder != null)
			recorder.OnMapCollisionEvent(top, r);
	}

	public override void OnBoosterGaugeEvent()
	{
		if (recorder != null)
			recorder.OnBoosterGaugeEvent();
	}

	protected override void PreCalcTenacities()
	{
		base.PreCalcTenacities();
		// A change in reversal while held re-applies the current press state, so the new mapping
		// takes effect without a fresh touch.
		calcReverseCtrl = arAttribute[16].GetBoolValue(false);
		if (prevReverseCtrl != calcReverseCtrl)
		{
			prevReverseCtrl = calcReverseCtrl;
			OnPress(isRising);
		}
	}

	/// <summary>
	/// With reversal on, touching means falling and releasing means rising.
	/// </summary>
	protected override void OnPress(bool press)
	{
		if (calcReverseCtrl)
			base.OnPress(!press);
		else
			base.OnPress(press);
	}

	protected override void RegistToObserver()
	{
		base.RegistToObserver();
	}
	protected override void DeregistFromObserver()
	{
		base.DeregistFromObserver();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (recorder != null)
		{
			recorder.Destroy();
			recorder = null;
		}
	}
}
