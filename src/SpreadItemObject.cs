using UnityEngine;

public class SpreadItemObject : ObstacleObject
{
#region Private Type

	private enum STEP
	{
		MARK,
		BIRTH,
		IDLE,
		SHIMMER,
		END,
	}

#endregion

#region Public Field

	public GameObject activateObject = null;
	public bool useTranslate = false;
	
#endregion

#region Private Field

	public string markAnimation = string.Empty;
	public string birthAnimation = string.Empty;
	public string shimmerAnimation = string.Empty;
	public string endAnimation = string.Empty;
	
	public float markTime = 2.0f;
	public float birthTime = 1.0f;
	public float idleTime = 2.0f;
	public float shimmerTime = 1.0f;
	public bool hasEndAnimation = true;
	
	public float translateSpeed = 3.0f;
	
	public int hitObjIndex = 18;

	private float startTime;
	private bool end = true;
	private bool collided = false;
	private bool translate = false;
	private STEP step = STEP.END;
	private Vector3 translateDir = Vector3.zero;

#endregion
	
#region MonoBehaviour Event
	
	/// <summary>
	/// Each enable restarts the phases at MARK with the collider off, so it cannot be picked up
	/// before BIRTH ends.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();
		
		startTime = Time.fixedTime;
		end = false;

		if(useTranslate == true)
		{
			translate = true;
		}

		collider2D.enabled = false;
		if(activateObject != null)
		{
			activateObject.SetActive(true);
		}

		aniObj.Play(markAnimation);
		step = STEP.MARK;
	}

	public override void Reset()
	{
		base.Reset();

		step = STEP.END;
		end = true;
		collided = false;
		translate = false;

		if(activateObject != null)
		{
			activateObject.SetActive(false);
		}

		// The range runs to 3π, not 2π, so directions are not spread evenly.
		float randVal = Random.Range(0f, 3.0f * Mathf.PI);
		translateDir = new Vector3(Mathf.Sin(randVal), Mathf.Cos(randVal), 0.0f);
	}

	protected override void PostCollision(Character character, bool attached)
	{
		base.PostCollision(character, attached);
		
		collided = true;
		translate = false;

		end = true;
		step = STEP.END;
		aniObj.Stop();
		
		if(hitObjIndex >= 0)
		{
			// On pickup a follow-up object picked by hitObjIndex is spawned at this spot; a
			// negative index turns this off.
			GameObject go = SingletonSubjectMonoBehaviour<RandomItemMng, RandomItemMng.Event>.Instance.SpawnObject(itemId, hitObjIndex, ownerCharacter);
			if(go != null)
			{
				go.transform.position = trs.position;
				go.SetActive(true);
			}
		}
		
		if(activateObject != null)
		{
			activateObject.SetActive(false);
		}
	}

	private void Update()
	{
		if(end == true) return;

		if(translate == true)
		{
			trs.Translate(translateDir * translateSpeed * Time.deltaTime, Space.World);
		}

		float time = Time.fixedTime;
		switch(step)
		{
			case STEP.MARK:
				if(time - startTime >= markTime)
				{
					step = STEP.BIRTH;
					aniObj.Play(birthAnimation);
					// Moves startTime forward by each phase's length rather than resetting it to
					// now, so frame lateness does not add up.
					startTime += markTime;
				}
				break;
			case STEP.BIRTH:
				if(aniObj.isPlaying == false)
				{
					step = STEP.IDLE;
					aniObj.Play(idleAnimation);
					collider2D.enabled = true;
					// BIRTH ends when its animation stops, yet startTime still moves on by
					// birthTime, so IDLE may be cut short.
					startTime += birthTime;
				}
				break;
			case STEP.IDLE:
				if(time - startTime >= idleTime)
				{
					step = STEP.SHIMMER;
					aniObj.Play(shimmerAnimation);
					startTime += idleTime;
				}
				break;
			case STEP.SHIMMER:
				if(time - startTime >= shimmerTime)
				{
					step = STEP.END;
					collider2D.enabled = false;
					if(hasEndAnimation == true)
					{
						aniObj.Play(endAnimation);
					}
				}
				break;
			case STEP.END:
				if(aniObj.isPlaying == false)
				{
					if(activateObject != null)
					{
						activateObject.SetActive(false);
					}
					aniObj.Stop();
					end = true;
					translate = false;
					// The collision callback waits until the end animation has finished.
					if(collided == true)
					{
						ObstacleObject script = GetComponent<ObstacleObject>();
						script.collisionCallback(script, script.callbackParam);
						collided = false;
					}
				}
				break;
			default:
				break;
		}
		
	}

	/// <summary>
	/// Turns off the base fixed-step logic; all timing happens in Update.
	/// </summary>
	protected override void FixedUpdate()
	{
		return;
	}

#endregion
	
#region ObstacleObject Method

	/// <summary>
	/// Turns off base animation calls so they cannot override the phase animations.
	/// </summary>
	protected override void PlayAnimation(string aniName)
	{
		return;
	}
	
#endregion
}
