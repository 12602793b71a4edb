using UnityEngine;
using System.Collections;
using HutongGames.PlayMaker;

public class SpiderGrapObstacle : MonoBehaviour
{
	#region Public Field
	
	public int spiderColliderObjectIdx = 27;
	public float spiderMass = 10f;
	public float spiderGravityScale = 10f;
	public float collisionPower = 300f;
	public float collisionRotPower = 100f;
	public float spiderRadius = 3.5f;
	public float upPos = 10.0f;
	public float spiderMoveSpeed = 1.0f;
	public float webDelay = 1.0f;
	
	public PlayMakerFSM fsm = null;
	public GameObject spider = null;
	public Transform spiderEye = null;
	public Transform spiderPoint = null;
	public Transform spiderLine = null;
	public PlayMakerTriggerEnter2D spiderLineTrigger = null;
	
	#endregion
	
	#region Private Field
	
	private Transform trs = null;
	private bool startedGame = false;
	private Vector3 linePos;
	private int lookRanking = 1;
	private Character lookCharacter = null;
	private bool look = false;
	private float prevWebTime = -100.0f;

	#endregion
	
	#region Unity Event
	
	private void Start()
	{
		trs = spider.transform;
	}
	
	/// <summary>
	/// Waits again on every enable, because PlayMng may not exist yet or the race may not have
	/// started.
	/// </summary>
	private void OnEnable()
	{
		StartCoroutine("WaitPlayMng");
	}

	private void StartedGame()
	{
		startedGame = SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.startedGame;
		if(startedGame == true)
		{
			fsm.SendEvent("OnStartedGame");

			// The thread is anchored at the map top above the spider, and its length is rescaled
			// each fixed step from there to spiderPoint.
			float y = SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.GetTopY(trs.position.x);
			linePos = spiderLine.position;
			linePos.y = y;
			spiderLine.position = linePos;
			
			look = true;
		}
	}
	
	private void OnDisable()
	{
		StopCoroutine("WaitPlayMng");
	}
	
	private IEnumerator WaitPlayMng()
	{
		while(SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance == null || SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.startedGame == false)
		{
			yield return new WaitForSeconds(0.05f);
		}
		
		StartedGame();
	}
	
	/// <summary>
	/// Once hit, the spider stops tracking and falls as a physics body, pushed by the runner's
	/// motion and its direction from the runner.
	/// </summary>
	private void OnSpiderCollision(GameObject colCharacter)
	{
		startedGame = false;
		spiderLine.gameObject.SetActive(false);

		gameObject.AddComponent<Rigidbody2D>();
		rigidbody2D.mass = spiderMass;
		rigidbody2D.gravityScale = spiderGravityScale;
		rigidbody2D.angularDrag = 0.0f;

		if(colCharacter != null)
		{
			Character character = colCharacter.GetComponent<Character>();
			if(character != null)
			{
				Vector3 movedVector = character.movedVector;
				float power = movedVector.magnitude;
				movedVector.Normalize();
				
				Vector3 spiderDir = trs.position - character.trs.position;
				spiderDir.z = 0f;
				spiderDir.Normalize();
				
				Vector3 force = (movedVector + spiderDir).normalized;
				
				rigidbody2D.AddForce(force * power * collisionPower);
				
				float cosA = Vector3.Dot(Vector3.right, movedVector);
				float mA = Mathf.Acos(cosA);
				
				cosA = Vector3.Dot(Vector3.right, spiderDir);
				float sA = Mathf.Acos(cosA);
				
				// Torque scales with the angle between the runner's motion and the direction to
				// the spider.
				rigidbody2D.AddTorque((sA - mA) * collisionRotPower);
				
				// The fallen spider is disabled after five seconds.
				StartCoroutine(WaitForDeactive(5.0f));
			}
			else
			{
				Debug.LogWarning("Failed to get Character component from " + colCharacter.name);
			}
			
			SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.OnCharacterCollision(character, CollisionType.SpiderDrop);
		}
		else
		{
			Debug.LogWarning("Collided character is null");
		}
	}
	
	private IEnumerator WaitForDeactive(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		
		gameObject.SetActive(false);
	}
	
	private void FixedUpdate()
	{
		if(startedGame == true)
		{
			float spiderLineYScale = linePos.y - spiderPoint.position.y;
			spiderLine.localScale = new Vector3(1f, spiderLineYScale, 1f);
			
			if(look == true)
			{
				Vector3 spiderPos = trs.position;
				
				// Walks down the ranking from lookRanking to the first runner not yet past the
				// spider; lookRanking never goes back, so passed runners are dropped for good.
				while(true)
				{
					Character character = SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.GetPlayerByRanking(lookRanking);
					if(character == null)
					{
						look = false;
						break;
					}
					
					if(character.GetFlightDistance() <= spiderPos.x)
					{
						if(lookCharacter != null && System.Object.ReferenceEquals(lookCharacter, character) == false)
						{
							fsm.SendEvent("OnChangedLookCharacter");
						}
						
						lookCharacter = character;
						break;
					}
					lookRanking++;
				}
				
				if(lookCharacter != null)
				{
					Vector3 characterPos = lookCharacter.trs.position;
					// Aims upPos above the runner but stays at least spiderRadius below the thread
					// anchor.
					float destYPos = Mathf.Min(characterPos.y + upPos, linePos.y - spiderRadius);
					
					// Moves at a fixed spiderMoveSpeed toward the target and does not slow near
					// it, so it may shake once there.
					spiderPos.y += (new Vector2(0f, destYPos) - new Vector2(0f, spiderPos.y)).normalized.y * Time.fixedDeltaTime * spiderMoveSpeed;
					trs.position = spiderPos;
					
					Vector2 spiderEyeDir = (Vector2)(characterPos - spiderEye.position).normalized;
					
					float cosA = Vector2.Dot(new Vector2(0f, -1f), spiderEyeDir);
					// Rotates the eye from straight down toward the runner; the angle is always
					// made negative.
					float angle = -Mathf.Acos(cosA);
					
					Quaternion rot = Quaternion.AngleAxis(angle * Mathf.Rad2Deg, Vector3.forward);
					spiderEye.localRotation = rot;
				}
			}
		}
	}
	
	/// <summary>
	/// Cutting the thread drops the spider and reports a cut and then a drop for the same runner.
	/// </summary>
	private void OnSpiderLineTriggerEnter()
	{
		startedGame = false;

		gameObject.AddComponent<Rigidbody2D>();
		rigidbody2D.mass = spiderMass;
		rigidbody2D.gravityScale = spiderGravityScale;
		
		if(spiderLineTrigger == null)
		{
			Debug.LogError("Failed to get PlayMakerTriggerEnter2D.");
			return;
		}
		
		if(spiderLineTrigger.collidedGameObject == null)
		{
			Debug.LogError("Collided GameObject is null.");
			return;
		}
		
		CharacterCollider characterCollider = spiderLineTrigger.collidedGameObject.GetComponent<CharacterCollider>();
		if(characterCollider == null)
		{
			Debug.LogError("Failed to get CharacterCollider.");
			return;
		}

		Character character = characterCollider.character;
		if(character == null)
		{
			Debug.LogError("Failed to get character in collider object: " + characterCollider.name);
			return;
		}

		SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.OnCharacterCollision(character, CollisionType.SpiderCut);
		SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.OnCharacterCollision(character, CollisionType.SpiderDrop);
	}

	private void OnWebAreaTriggerEnter()
	{
		// Limits web shots to one per webDelay seconds; the start value of -100 lets the first
		// shot fire at once.
		if(Time.fixedTime - prevWebTime > webDelay)
		{
			prevWebTime = Time.fixedTime;
			fsm.SendEvent("ShootWeb");
		}
	}

	private void OnDestroy()
	{
		trs = null;
		lookCharacter = null;
	}

	#endregion
}
