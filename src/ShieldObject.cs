using UnityEngine;

public class ShieldObject : MonoBehaviour
{
	public string idleAniName = "Shield_Idle";
	public string startAniName = "Shield_Start";
	public string hitAniName = "Shield_Hit";
	public string endAniName = "Shield_End";
	public string alertAniName = "Shield_Alert";

	public Animation aniObj;
	public ParticleSystem[] arParticle;

	[HideInInspector][System.NonSerialized]
	public Controller controller;
	[HideInInspector][System.NonSerialized]
	public bool justImpactShield;

	public float alertRemainTime = 1f;

	private bool start;
	private bool idle;
	private bool alert;

	/// <summary>
	/// Runs a state machine each physics step: start, then idle once start finishes, hit on impact,
	/// alert near expiry, end when shielding stops.
	/// </summary>
	void FixedUpdate()
	{
		if (controller == null || aniObj == null) return;

		if (controller.shielding && !start)
		{
			start = true;
			aniObj.Play(startAniName);
		}

		// Idle begins only after the start animation has stopped playing.
		if (controller.shielding && start && !aniObj.isPlaying && !idle)
		{
			idle = true;
			aniObj.Stop(idleAniName);
			aniObj.Play(idleAniName);
		}

		// A hit is only shown from idle; the flag stays set otherwise and fires once idle resumes.
		if (idle && justImpactShield)
		{
			idle = false;
			justImpactShield = false;

			if (arParticle != null)
			{
				for (int i = 0; i < arParticle.Length; ++i)
				{
					// Stop before Play restarts particles that are still emitting.
					arParticle[i].Stop();
					arParticle[i].Play();
				}
			}

			aniObj.Stop(hitAniName);
			aniObj.Play(hitAniName);
		}

		if (start && !controller.shielding)
		{
			start = false;
			idle = false;
			justImpactShield = false;
			alert = false;

			aniObj.Stop(endAniName);
			aniObj.Play(endAniName);
		}

		// Alert fires once when remaining shield time drops to alertRemainTime or below.
		if (start && !alert && controller.shieldTime <= alertRemainTime)
		{
			alert = true;

			aniObj.Stop(alertAniName);
			aniObj.Play(alertAniName);
		}

		// If shield time is topped up above the threshold, clearing start replays the start
		// animation next step.
		if (start && alert && controller.shieldTime > alertRemainTime)
		{
			alert = false;

			aniObj.Stop(alertAniName);
			// 끝나는 타이밍이지만 active 모션으로 돌림
			start = false;
			idle = false;
		}
	}

	void OnDestroy()
	{
		controller = null;
	}
}
