using UnityEngine;
using HutongGames.PlayMaker;
using System.Collections;
using System;
using System.Collections.Generic;

public class ObstacleObject : AttributeObject {

	private const float MISS_EXIT_TIME = 0.1f;

	[HideInInspector] public CollisionType collisionType;
	[HideInInspector] public Animation aniObj = null;
	
	[HideInInspector] public string idleAnimation = "idle";
	[HideInInspector] public string impactAnimation = "impact";
	
	[HideInInspector] public int impactEffectIdx = -1;
	[HideInInspector] public bool impactEffectOnlyHeroine;
	[HideInInspector] public bool impactEffectToCharacter;
	
	[HideInInspector] public bool destroyWhenCollision;
	[HideInInspector] public bool detachAttrWhenTriggerExit = true;
	
	[HideInInspector] public int respawnSoundIdx = -1;
	[HideInInspector] public int respawnEffectIdx = -1;
	[HideInInspector] public float respawnTime = 5.0f;
	
	[HideInInspector] public int startSoundIdx = -1;
	[HideInInspector] public int idleSoundIdx = -1;
	
	[HideInInspector] public int fadeoutSoundIdx = -1;
	
	[HideInInspector] public int obstacleId;
	
	[HideInInspector] public float minimumMovingLength = 20.0f;
	[HideInInspector] public float decreaseMovingLengthRate = 0.5f;
	
	[HideInInspector] public float surfacePower = 1.0f;
	
	[HideInInspector] public Renderer obstacleRenderer = null;
	
	[HideInInspector] public bool applyTenacityToCollisionMoving = true;

	public delegate void onCollision(ObstacleObject obstacle, object param);
	[NonSerialized] public onCollision collisionCallback;
	[NonSerialized] public object callbackParam;

	protected PlayMakerFSM fsm = null;
	List<GameObject> lstChild = null;
	bool ready = false;

	protected TriggerFunc triggerEnterFunc;
	protected TriggerFunc triggerStayFunc;
	protected TriggerFunc triggerExitFunc;

	protected delegate void CollisionFunc(Collision2D coll, Character character);

	protected delegate void FixedUpdateFunc();

	protected delegate void TriggerFunc(Character character);
	protected CollisionFunc collisionFunc;
	float reflectMinRadian = 0.0f;

	public Transform trs {
		get;
		protected set;
	}
	
	public Character targetCharacter {
		get;
		set;
	}
	public bool enter {
		get;
		protected set;
	}
	
	public Character lastCollidedCharacter {
		get;
		protected set;
	}

	public List<Character> lstItemColChar {
		get;
		protected set;
	}
	public int itemId {
		get;
		set;
	}
	public bool includeRecording {
		get {
			// The obstacle is recorded only for trigger-type obstructions that apply tenacity.
			return( collisionType == CollisionType.Obstruction && collider2D.isTrigger && applyTenacityToCollisionMoving );
		}
	}
	
	protected virtual void Awake() {
		trs = transform;
		fsm = GetComponent< PlayMakerFSM >();
		
		// The Animation fallback is taken whenever no Animation was assigned in the inspector. The
		// renderer fallback further down runs after this check.
		if (aniObj == null) {
			aniObj = animation;
		}
		
		if (collisionType == CollisionType.Coin || collisionType == CollisionType.RandomItem) {
			if (trs.childCount > 0) {
				lstChild = new List< GameObject >();
				for (int i=0; i<trs.childCount; ++i) {
					lstChild.Add( trs.GetChild(i).gameObject );
				}
			}
		}

		// This only runs when no handlers are assigned yet, so a subclass that sets them before
		// calling base Awake keeps its own.
		if (triggerEnterFunc == null) {
			triggerEnterFunc = new TriggerFunc( OnObstacleTriggerEnter );
			triggerStayFunc = new TriggerFunc( OnObstacleTriggerStay );
			triggerExitFunc = new TriggerFunc( OnObstacleTriggerExit );

			if (collisionType == CollisionType.Obstruct_SurfNormal) {
				collisionFunc = new CollisionFunc( OnObstacleSurfCollision );
			}
			else if (collisionType == CollisionType.Obstruct_Reflection) {
				// surfacePower is read as degrees here, so 10 gives about 0.1745 rad. It is
				// converted only in this first Awake pass, and ChangeCollisionFunction does not
				// recompute it.
				reflectMinRadian = surfacePower * Mathf.Deg2Rad;
				collisionFunc = new CollisionFunc( OnObstacleRefCollision );
			}
			else {
				collisionFunc = new CollisionFunc( OnObstacleCollision );
			}

			if (collisionType == CollisionType.Environment) {
				InitiateEnvCheck();
			}
		}
		
		if ( aniObj != null ) {
			if ( !aniObj.isPlaying ) {
				// The idle animation is started only if nothing is already playing, so a clip set
				// up in the scene is not cut off.
				PlayAnimation( idleAnimation );
			}
			
			if ( !String.IsNullOrEmpty( impactAnimation ) ) {
				AnimationClip clip = aniObj.GetClip( impactAnimation );
				if ( clip != null ) {
					// If the impact clip is missing, impactAniTime stays 0 and idle resumes after
					// a zero-length wait.
					impactAniTime = clip.length;
				}
			}
		}

		SelectFixedFunc();
		if (obstacleRenderer == null) {
			obstacleRenderer = renderer;
		}
	}

	public class EnvEnteredCharacter {
		public bool entered;
		public Character character;
		public float stayTime;
	}
	protected EnvEnteredCharacter[] arEnvEnterCheck;
	int enteredNum =0;
	protected virtual void InitiateEnvCheck() {
		arEnvEnterCheck = new EnvEnteredCharacter[ PlayMng.Instance.playerNum ];
		for ( int i=0; i<PlayMng.Instance.playerNum; ++i ) {
			Character chr = PlayMng.Instance.players[ i ];
			// The array is indexed by laneIdx, not by player order. Each player's laneIdx must be
			// unique and within 0..playerNum-1.
			arEnvEnterCheck[ chr.laneIdx ] = new EnvEnteredCharacter();
			arEnvEnterCheck[ chr.laneIdx ].character = chr;
		}
	}
	
	float impactAniTime = 0f;
	
	protected FixedUpdateFunc fixedUpdateFunc;
	protected virtual void SelectFixedFunc() {
		if (collisionType == CollisionType.Coin || collisionType == CollisionType.Item) {
			fixedUpdateFunc = new FixedUpdateFunc( NoFixedUpdate );
			enabled = false;
		}
		else if (collisionType == CollisionType.Environment) {
			fixedUpdateFunc = new FixedUpdateFunc( EnvFixedUpdate );
		}
		else if (collisionType == CollisionType.RandomItem) {
			fixedUpdateFunc = new FixedUpdateFunc( FixedUpdateWithTimer );
		}
		else {
			if (attrGroups != null && attrGroups.Length > 0) {
				for ( int i=0; i<attrGroups.Length; ++i ) {
					// Any attribute group with a positive delay needs the timer-driven fixed
					// update.
					if (attrGroups[i].delayTime > float.Epsilon) {
						fixedUpdateFunc = new FixedUpdateFunc( FixedUpdateWithTimer );
						break;
					}
				}
			}
			
			// The delegate keeps its earlier value across calls. When Reset calls this again, the
			// first choice stands and enabled is not cleared again.
			if (fixedUpdateFunc == null) {
				fixedUpdateFunc = new FixedUpdateFunc( NoFixedUpdate );
				enabled = false;
			}
		}
	}
	
	protected override void OnEnable() {
		base.OnEnable();

		// ready is false until Reset sets it and becomes false again on disable. Start and idle
		// sounds therefore play only on an enable that follows a Reset.
		if (startSoundIdx >= 0 && ready) {
			// The sound plays at full volume only when the owner is the heroine. Ownerless
			// obstacles use the other-player rate.
			SoundMng.Instance.PlayEffectSound( startSoundIdx, trs, 
                ownerCharacter != null && PlayMng.Instance.IsHeroine(ownerCharacter) ? 1.0f : SoundMng.Instance.otherPlayerItemVolumeRate );
		}
		if (idleSoundIdx >= 0 && ready) {
			SoundMng.Instance.PlayEffectSound( idleSoundIdx, trs, 
                ownerCharacter != null && PlayMng.Instance.IsHeroine(ownerCharacter) ? 1.0f : SoundMng.Instance.otherPlayerItemVolumeRate );
		}
	}

	protected override void OnDisable() {
		ready = false;
	}

	public void ChangeCollisionFunction(bool isObstacle) {
		if (isObstacle) {
			triggerEnterFunc = new TriggerFunc( OnObstacleTriggerEnter );
			triggerStayFunc = new TriggerFunc( OnObstacleTriggerStay );
			triggerExitFunc = new TriggerFunc( OnObstacleTriggerExit );
			if (collisionType == CollisionType.Obstruct_SurfNormal) {
				collisionFunc = new CollisionFunc( OnObstacleSurfCollision );
			}
			else if (collisionType == CollisionType.Obstruct_Reflection) {
				collisionFunc = new CollisionFunc( OnObstacleRefCollision );
			}
			else {
				collisionFunc = new CollisionFunc( OnObstacleCollision );
			}
		}
		else {
			// Item-mode handlers rely on this list, so it is created whenever the obstacle
			// switches to item mode.
			lstItemColChar = new List<Character>();
			
			triggerEnterFunc = new TriggerFunc( OnItemTriggerEnter );
			triggerStayFunc = new TriggerFunc( OnItemTriggerStay );
			triggerExitFunc = new TriggerFunc( OnItemTriggerExit );
			collisionFunc = new CollisionFunc( OnItemCollision );
		}
	}
	
	public override void Reset() {
		base.Reset();

		ownerCharacter = null;
		targetCharacter = null;

		// Reset undoes what collisions and destroyWhenCollision turned off, then rebuilds the
		// fixed-update choice.
		if (!collider2D.enabled) {
			collider2D.enabled = true;
		}
		enabled = true;
		if (obstacleRenderer != null && !obstacleRenderer.enabled) {
			obstacleRenderer.enabled = true;
		}

		enteredNum = 0;
		if( arEnvEnterCheck != null ) {
			for( int i=0; i<arEnvEnterCheck.Length; ++i ) {
				// Zone state is cleared so a reused obstacle does not remember racers from before.
				arEnvEnterCheck[i].entered = false;
				arEnvEnterCheck[i].stayTime = 0f;
			}
		}
		if (aniObj != null && !aniObj.isPlaying) {
			PlayAnimation( idleAnimation );
		}

		if( lstItemColChar != null ) {
			//reset 될때 리스트 clear 해주는 로직 추가함
			lstItemColChar.Clear();
		}

		SelectFixedFunc();
		ready = true;
	}

	public void SetPosition(Vector2 pos) {
		// The existing z is kept so 2D placement does not change draw depth.
		float z = trs.localPosition.z;
		trs.localPosition = new Vector3(pos.x, pos.y, z);
	}

	public void SetPosition(Vector3 pos) {
		trs.localPosition = pos;
	}

	public void TurnoffObstacle() {
		switch (collisionType) {
		case CollisionType.Star:
			collider2D.enabled = false;
			executedAllAttrs = true;

			PlayAnimation( impactAnimation );
			break;
		}
	}
	
	void SetColor(Color color) {
		if (obstacleRenderer is SpriteRenderer) {
			(obstacleRenderer as SpriteRenderer).color = color;
		}
	}
	
	void ActiveChilds(bool activeChild) {
		if (lstChild != null) {
			for (int i=0; i<lstChild.Count; ++i) {
				lstChild[i].SetActive( activeChild );
			}
		}
	}

    protected Character GetCharacterFromCollider2D(Collider2D coll)
    {
        CharacterCollider player = coll.collider2D.GetComponent<CharacterCollider>();
		
        if (player == null)
        {
            return null;
        }
		// A collider without a character is logged, and the null is still returned to the
		// handlers.
		if( player.character == null ) 
        {
			Debug.LogError( "Failed to get character in collider object: " + player.name );
		}
		return( player.character );
    }


    private void OnTriggerEnter2D(Collider2D coll)
    {
        Character character = GetCharacterFromCollider2D(coll);
        if (character == null)
        {
            return;
        }
        triggerEnterFunc(character);
    }

	void OnItemTriggerEnter(Character character) {
		if (targetType == TargetType.Me && character != ownerCharacter) {
			return;
		}
		else if (targetType == TargetType.NotMe && character == ownerCharacter) {
			return;
		}
		else if (targetType == TargetType.Specified && character != targetCharacter) {
			return;
		}

		switch (collisionType) {
			case CollisionType.Environment:
				// A racer already flagged in this zone is ignored, which keeps enteredNum at one
				// per racer.
				if( arEnvEnterCheck[character.laneIdx].entered )
				{
					break;
				}
				{
				bool attached = AttachAttrsToCharacter( character, detachAttrWhenTriggerExit );
				if( attached && removeBooster ) {
					character.RemoveFrameSpeedByCollision();
				}
				
				PlayImpactEffect( character, Vector3.zero );
				PostCollision( character, attached );
				PlayCollisionSound( character );

				++enteredNum;
				arEnvEnterCheck[ character.laneIdx ].entered = true;
				arEnvEnterCheck[ character.laneIdx ].stayTime = Time.fixedTime;

                PlayMng.Instance.OnPlayerInEnvirionment(character);
                }
				break;
				
			case CollisionType.Obstruction:
				{
				bool attached = AttachAttrsToCharacter( character, detachAttrWhenTriggerExit );
				if( attached && removeBooster ) {
					character.RemoveFrameSpeedByCollision();
				}
				// Each racer is stored once, so repeated enters do not grow the list.
				if( !lstItemColChar.Contains( character ) )
				{
					lstItemColChar.Add( character );
				}

				PlayImpactEffect( character, Vector3.zero );
				PostCollision( character, attached );
				PlayCollisionSound( character );
				}
				break;

			case CollisionType.Ghost:
				{
				bool attached = AttachAttrsToCharacter( character, detachAttrWhenTriggerExit );
				if( attached && removeBooster ) {
					character.RemoveFrameSpeedByCollision();
				}
				
				PlayImpactEffect( character, Vector3.zero );
				PostCollision( character, attached );
				PlayCollisionSound( character );

                PlayMng.Instance.OnCharacterCollision(character, collisionType);
				}
				break;
		}
	}

	void DefTriggerEnterProc(Character character) {

		collider2D.enabled = false;
		// Pickups hide their collider and renderer instead of being destroyed, so OnRespawn can
		// show them again.
		obstacleRenderer.enabled = false;

		AddAllCharacterAnimation( character );
		executedAllAttrs = true;
		
		ActiveChilds( false );
		
		PlayCollisionSound( character );

        PlayMng.Instance.OnCharacterCollision(character, collisionType);
	}

	void OnObstacleTriggerEnter( Character character ) {
		bool attached = false;
		bool heroine;
		switch (collisionType) {
			case CollisionType.RandomItem:
				DefTriggerEnterProc( character );
				character.GotRandomItem();
				// Only random items respawn, after respawnTime seconds.
				CheckRespawn();
				break;
			case CollisionType.Item:
				DefTriggerEnterProc( character );
				character.GotItem( fadeoutSoundIdx );
				break;
			case CollisionType.Coin:
				DefTriggerEnterProc( character );
				character.GotCoin( 1 );
				break;
			
			case CollisionType.Star:
				collider2D.enabled = false;
				
				AddAllCharacterAnimation( character );
				executedAllAttrs = true;
				
				PlayCollisionSound( character );
				PlayAnimation( impactAnimation );

                PlayMng.Instance.OnCharacterCollision(character, collisionType);
				
				character.GotStar( fadeoutSoundIdx );
				break;
			
			case CollisionType.Environment:
				// In obstacle mode, zones react to the heroine only.
				if( !PlayMng.Instance.IsHeroine( character ) ) {
					return;
				}

				if( arEnvEnterCheck[ character.laneIdx ].entered )
				{
					return;
				}
				
				AttachAttrsToCharacter( character, detachAttrWhenTriggerExit );
				if( removeBooster ) {
					character.RemoveFrameSpeedByCollision();
				}
				character.OnCollisionEvent( obstacleId, ForcedCollisionType.TriggerEnter );
				
				++enteredNum;
				arEnvEnterCheck[ character.laneIdx ].entered = true;
				arEnvEnterCheck[ character.laneIdx ].stayTime = Time.fixedTime;

                PlayMng.Instance.OnPlayerInEnvirionment(character);

				enter = true;
				break;
			
			case CollisionType.CrashObstruction:
				heroine = PlayMng.Instance.IsHeroine( character );

				PlayCollisionSound( character );
				PlayAnimation( impactAnimation );
				// StartCoroutine requires an active object. Obstacles hidden by
				// destroyWhenCollision do not return to idle.
				if( aniObj != null && !String.IsNullOrEmpty( idleAnimation ) && gameObject.activeInHierarchy && !destroyWhenCollision ) {
					StartCoroutine( WaitForIdleAni() );
				}

				if( applyTenacityToCollisionMoving ) {
	                PlayMng.Instance.OnCharacterCollision(character, collisionType);
				}
				break;

			default:
				if (targetType == TargetType.Me && character != ownerCharacter) {
					return;
				}
				else if (targetType == TargetType.NotMe && character == ownerCharacter) {
					return;
				}
				else if (targetType == TargetType.Specified && character != targetCharacter) {
					return;
				}

				heroine = PlayMng.Instance.IsHeroine( character );
				// When tenacity applies, only the heroine is handled here.
				if( applyTenacityToCollisionMoving && !heroine ) {
					return;
				}
				attached = AttachAttrsToCharacter( character, false );
				
				if (attached) {
					if( removeBooster ) {
						character.RemoveFrameSpeedByCollision();
					}
					if( applyTenacityToCollisionMoving ) {
						character.OnCollisionEvent( obstacleId, ForcedCollisionType.Collision );
					}
					PlayCollisionSound( character );
					PlayAnimation( impactAnimation );
					
					if (aniObj != null && !String.IsNullOrEmpty(idleAnimation) && gameObject.activeInHierarchy && !destroyWhenCollision) {
						StartCoroutine( WaitForIdleAni() );
					}
					
					if( applyTenacityToCollisionMoving ) {
		                PlayMng.Instance.OnCharacterCollision(character, collisionType);
					}
				}
				
				break;
		}
		
		PlayImpactEffect( character, Vector3.zero );
		PostCollision( character, attached );
	}

	IEnumerator WaitForIdleAni() {
		yield return new WaitForSeconds( impactAniTime );
		aniObj.Play( idleAnimation );
	}

    private void OnTriggerStay2D(Collider2D coll)
    {
        Character character = GetCharacterFromCollider2D(coll);
        if (character == null)
        {
            return;
        }
        triggerStayFunc(character);
    }

	void OnItemTriggerStay( Character character ) {
		
		if( collisionType == CollisionType.Environment ) {
			arEnvEnterCheck[ character.laneIdx ].stayTime = Time.fixedTime;
            PlayMng.Instance.OnPlayerInEnvirionment(character);
		}
	}

	void OnObstacleTriggerStay( Character character ) {
		if( !PlayMng.Instance.IsHeroine( character ) ) {
			return;
		}
		if( collisionType == CollisionType.Environment ) {
			arEnvEnterCheck[ character.laneIdx ].stayTime = Time.fixedTime;
            PlayMng.Instance.OnPlayerInEnvirionment(character);
		}
	}

    private void OnTriggerExit2D(Collider2D coll)
    {
        Character character = GetCharacterFromCollider2D(coll);
        if (character == null)
        {
            return;
        }
		
		// With detach-on-exit turned off, the exit handler and the zone counter are skipped. Only
		// the once-attach list is still cleaned.
		if( !detachAttrWhenTriggerExit ) {
			if( collisionType == CollisionType.Obstruction && onceAttach ) {
				RemoveAttachedCharacter( character );
			}
			return;
		}
		
        triggerExitFunc(character);
		
		// The entered flag guards the counter, so an exit already handled by EnvFixedUpdate does
		// not decrement it twice.
		if( collisionType == CollisionType.Environment && arEnvEnterCheck[character.laneIdx].entered ) {
			--enteredNum;
			arEnvEnterCheck[ character.laneIdx ].entered = false;
		}
		
		if( collisionType == CollisionType.Obstruction && onceAttach ) {
			RemoveAttachedCharacter( character );
		}
    }

	void OnItemTriggerExit(Character character) {

		if (attrGroups != null) {
			if (targetType == TargetType.Me && character != ownerCharacter) {
				return;
			}
			else if (targetType == TargetType.NotMe && character == ownerCharacter) {
				return;
			}
			else if (targetType == TargetType.Specified && character != targetCharacter) {
				return;
			}
			
			DetachAttrsFromCharacter( character );
		}
	}

	void OnObstacleTriggerExit(Character character) {
		if( !PlayMng.Instance.IsHeroine( character ) ) {
			return;
		}
		if (attrGroups != null ) {
			DetachAttrsFromCharacter( character );
			if( collisionType != CollisionType.Obstruction ) {
				// Obstruction exits send no TriggerExit event, because obstructions report
				// Collision on enter.
				character.OnCollisionEvent( obstacleId, ForcedCollisionType.TriggerExit );
			}
		}
		enter = false;
	}

	void OnCollisionEnter2D(Collision2D coll) {
		// When onceAttach is true, the collision handler runs only on contact enter.
		if (!onceAttach) {
			return;
		}
		
		Character character = GetCharacterFromCollider2D(coll.collider);
		collisionFunc( coll, character );
	}

	void OnCollisionStay2D(Collision2D coll) {
		// When onceAttach is false, the collision handler runs on every stay step instead of on
		// enter.
		if (onceAttach) {
			return;
		}
		
		Character character = GetCharacterFromCollider2D(coll.collider);
		collisionFunc( coll, character );
	}

	void OnItemCollision(Collision2D coll, Character character) {
		if (targetType == TargetType.Me && character != ownerCharacter) {
			return;
		}
		else if (targetType == TargetType.NotMe && character == ownerCharacter) {
			return;
		}
		else if (targetType == TargetType.Specified && character != targetCharacter) {
			return;
		}

		bool attached = AttachAttrsToCharacter( character, false );
		if( attached && removeBooster ) {
			character.RemoveFrameSpeedByCollision();
		}

		PlayAnimation( impactAnimation );
		if (aniObj != null && !String.IsNullOrEmpty(idleAnimation) && gameObject.activeInHierarchy) {
			StartCoroutine( WaitForIdleAni() );
		}

		Vector2 impactPoint;
		switch( targetType ) {
		   case TargetType.Specified:
				// The impact point is made relative to the specified target or owner, so the
				// effect can be placed around that character.
				impactPoint = coll.contacts[ 0 ].point - (Vector2)targetCharacter.trs.position;
				break;
		   case TargetType.Me:
				impactPoint = coll.contacts[ 0 ].point - (Vector2)ownerCharacter.trs.position;
				break;
		   default:
				impactPoint = coll.contacts[ 0 ].point - (Vector2)trs.position;
				break;
		}
		PlayImpactEffect( character, impactPoint );
		PostCollision( character, attached );
		PlayCollisionSound( character );
	}

	void OnObstacleCollision(Collision2D coll, Character character) {
		if( !PlayMng.Instance.IsHeroine( character ) || character.isInvincible ) {
			return;
		}
		
		if (targetType == TargetType.Me && character != ownerCharacter) {
			return;
		}
		else if (targetType == TargetType.NotMe && character == ownerCharacter) {
			return;
		}
		else if (targetType == TargetType.Specified && character != targetCharacter) {
			return;
		}
		
		AttachAttrsToCharacter( character, false );
		if( removeBooster ) {
			character.RemoveFrameSpeedByCollision();
		}
		
		PlayAnimation( impactAnimation );
		if (aniObj != null && !String.IsNullOrEmpty(idleAnimation) && gameObject.activeInHierarchy) {
			StartCoroutine( WaitForIdleAni() );
		}

		// The effect position is the first contact point relative to this obstacle's position.
		Vector2 impactPoint = coll.contacts[ 0 ].point - (Vector2)trs.position;
		PlayImpactEffect( character, impactPoint );
		PostCollision( character, false );
		PlayCollisionSound( character );

		character.OnCollisionEvent( obstacleId, ForcedCollisionType.Collision );

		PlayMng.Instance.OnCharacterCollision(character, collisionType);
	}

	void OnObstacleSurfCollision(Collision2D coll, Character character) {
		if( !PlayMng.Instance.IsHeroine( character ) || character.isInvincible ) {
			return;
		}
		
		if (targetType == TargetType.Me && character != ownerCharacter) {
			return;
		}
		else if (targetType == TargetType.NotMe && character == ownerCharacter) {
			return;
		}
		else if (targetType == TargetType.Specified && character != targetCharacter) {
			return;
		}
		
		AttachAttrsToCharacter( character, false );
		if( removeBooster ) {
			character.RemoveFrameSpeedByCollision();
		}
		
		PlayAnimation( impactAnimation );
		if (aniObj != null && !String.IsNullOrEmpty(idleAnimation) && gameObject.activeInHierarchy) {
			StartCoroutine( WaitForIdleAni() );
		}
		
		Vector2 impactPoint = coll.contacts[ 0 ].point - (Vector2)trs.position;
		PlayImpactEffect( character, impactPoint );
		PostCollision( character, false );
		PlayCollisionSound( character );

		Vector2 mv = (Vector2)character.movedVector;
		Vector2 normal = -coll.contacts[0].normal;
		// The incoming direction is bent along the inverted contact normal, weighted by
		// surfacePower. For example, mv (1,0) with normal (0,1) and power 1 gives (1,1)/√2 ≈
		// (0.707, 0.707). A larger power pushes the result closer to the normal.
		Vector2 reflect = (mv.normalized + (normal * surfacePower)).normalized;
		character.SetMovingVector( reflect, minimumMovingLength, decreaseMovingLengthRate, applyTenacityToCollisionMoving );

		character.OnCollisionEvent( obstacleId, ForcedCollisionType.Collision_Surface, reflect );
		PlayMng.Instance.OnCharacterCollision(character, collisionType);
	}

	void OnObstacleRefCollision(Collision2D coll, Character character) {
		if( !PlayMng.Instance.IsHeroine( character ) || character.isInvincible ) {
			return;
		}
		
		if (targetType == TargetType.Me && character != ownerCharacter) {
			return;
		}
		else if (targetType == TargetType.NotMe && character == ownerCharacter) {
			return;
		}
		else if (targetType == TargetType.Specified && character != targetCharacter) {
			return;
		}
		
		AttachAttrsToCharacter( character, false );
		if( removeBooster ) {
			character.RemoveFrameSpeedByCollision();
		}
		
		PlayAnimation( impactAnimation );
		if (aniObj != null && !String.IsNullOrEmpty(idleAnimation) && gameObject.activeInHierarchy) {
			StartCoroutine( WaitForIdleAni() );
		}
		
		Vector2 impactPoint = coll.contacts[ 0 ].point - (Vector2)trs.position;
		PlayImpactEffect( character, impactPoint );
		PostCollision( character, false );
		PlayCollisionSound( character );

		Vector2 mv = (Vector2)character.movedVector;
		Vector2 normal = coll.contacts[0].normal;
		float dot = Vector2.Dot( mv, normal );
		// This is the mirror reflection r = v - 2(v·n)n. For example, mv (1,-1) against normal
		// (0,1) gives dot -1, so reflect is (1,1) normalized to (0.707, 0.707).
		Vector2 reflect = (mv + (normal * -dot * 2)).normalized;
		// With a positive surfacePower, the outgoing direction keeps at least reflectMinRadian
		// from tanVec. tanVec is the bisector of the incoming and reflected directions.
		if( surfacePower > float.Epsilon ) {
			Vector2 tanVec = (mv.normalized + reflect).normalized;
			dot = Vector2.Dot( reflect, tanVec );
			float radian = Mathf.Acos( dot );
			if( radian < reflectMinRadian ) {
				// If rotating one way fails the dot test against -normal, the other rotation
				// direction is used instead.
				reflect = tanVec.Vector2Rotation( reflectMinRadian );
				if( Vector2.Dot( -normal, reflect ) < 0 ) {
					reflect = tanVec.Vector2Rotation( -reflectMinRadian );
				}
			}
		}
		character.SetMovingVector( reflect, minimumMovingLength, decreaseMovingLengthRate, applyTenacityToCollisionMoving );

		character.OnCollisionEvent( obstacleId, ForcedCollisionType.Collision_Reflection, reflect );
		PlayMng.Instance.OnCharacterCollision(character, collisionType);
	}


	public enum ForcedCollisionType {
		TriggerEnter,
		TriggerExit,
		Collision,
		Collision_Surface,
		Collision_Reflection,
		Collision_ForceMoveVector,
	}
	/// <summary>
	/// Surface and reflection types must pass a boxed Vector2 as data, since the cast throws
	/// otherwise.
	/// </summary>
	public void ForcedCollision( ForcedCollisionType colType, Character character, object data = null ) {
		switch( colType ) {
			case ForcedCollisionType.TriggerEnter:
				ForcedTriggerEnter( character );
				break;
			case ForcedCollisionType.TriggerExit:
				ForcedTriggerExit( character );
				break;
			case ForcedCollisionType.Collision_Surface:
			case ForcedCollisionType.Collision_Reflection:
				// The direction is applied as given, with no reflection math, after the normal
				// collision effects.
				ForcedCollision( character, (Vector2)data );
				break;
			default:
				ForcedCollision( character );
				break;
		}
	}

	void ForcedTriggerEnter( Character character ) {
		AttachAttrsToCharacter( character, detachAttrWhenTriggerExit );
		if( removeBooster ) {
			character.RemoveFrameSpeedByCollision();
		}
		
		PlayImpactEffect( character, Vector3.zero );
		PostCollision( character, false );
	}

	void ForcedTriggerExit( Character character ) {
		DetachAttrsFromCharacter( character );
	}

	void ForcedCollision( Character character ) {
		AttachAttrsToCharacter( character, false );
		if( removeBooster ) {
			character.RemoveFrameSpeedByCollision();
		}
		
		PlayAnimation( impactAnimation );
		if (aniObj != null && !String.IsNullOrEmpty(idleAnimation) && gameObject.activeInHierarchy && !destroyWhenCollision) {
			StartCoroutine( WaitForIdleAni() );
		}
		
		if( trs != null ) {
			PlayImpactEffect( character, Vector3.zero );
		}
		PostCollision( character, false );
		PlayCollisionSound( character );
	}

	void ForcedCollision( Character character, Vector2 r ) {
		ForcedCollision( character );
		character.SetMovingVector( r, minimumMovingLength, decreaseMovingLengthRate, applyTenacityToCollisionMoving );
	}

	protected virtual void PostCollision( Character character, bool attached ) {
		if (destroyWhenCollision) {
			collider2D.enabled = false;
			if( obstacleRenderer != null ) {
				obstacleRenderer.enabled = false;
			}
		}
		
		lastCollidedCharacter = character;
		
		if (fsm != null) {
			// The "attached" variable is written before the event is sent, so FSM states can read
			// it when handling OnCollision.
			FsmBool attachCheck = fsm.FsmVariables.GetFsmBool( "attached" );
			if (attachCheck != null) {
				attachCheck.Value = attached;
			}
			
			fsm.SendEvent( "OnCollision" );
		}
		
		if (collisionCallback != null) {
			collisionCallback( this, callbackParam );
		}
		
		//minimap
		if( ownerCharacter != null && attached ) {
			if( PlayMng.Instance.IsHeroine(ownerCharacter) || PlayMng.Instance.IsHeroine(character) ) {
				MinimapMng.Instance.AttackedPlayer( character );
			}
		}
	}
	
	void PlayCollisionSound(Character character) {
		if (soundIndex >= 0) {
			// With impactEffectOnlyHeroine set, other racers get no sound at all rather than a
			// quieter one.
			if (impactEffectOnlyHeroine) {
                if (PlayMng.Instance.IsHeroine(character))
                {
                    SoundMng.Instance.PlayEffectSound(soundIndex, character.trs, 1.0f );
				}
			}
			else {
                SoundMng.Instance.PlayEffectSound(soundIndex, character.trs, 
                        PlayMng.Instance.IsHeroine(character) ? 1.0f : SoundMng.Instance.otherPlayerItemVolumeRate );
			}
		}
	}
	protected virtual void PlayAnimation( string aniName ) {
		if (aniObj != null && !String.IsNullOrEmpty( aniName )) {
			aniObj.Play( aniName );
		}
	}

	void PlayImpactEffect( Character character, Vector3 pos ) {
		if (impactEffectIdx >= 0) {
			if (!impactEffectOnlyHeroine || PlayMng.Instance.IsHeroine( character ) ) {
				// With impactEffectToCharacter set, the effect follows the racer, and pos is
				// treated as an offset from it.
				if (impactEffectToCharacter) {
					EffectMng.Instance.PlayEffect( impactEffectIdx, pos, character.trs );
				}
				else {
					EffectMng.Instance.PlayEffect( impactEffectIdx, pos + trs.position );
				}
			}
		}
	}

	void CheckRespawn() {
		// A respawnTime of zero or less means the pickup never comes back.
		if (respawnTime > float.Epsilon) {
			StartTimer( respawnTime, gameObject, OnRespawn );
		}
	}

	void OnRespawn(object param) {
		if (respawnSoundIdx >= 0) {
			SoundMng.Instance.PlayEffectSound( respawnSoundIdx, trs, 1.0f );
		}
		if (respawnEffectIdx >= 0) {
			EffectMng.Instance.PlayEffect( respawnEffectIdx, trs.position );
		}
		
		collider2D.enabled = true;
		obstacleRenderer.enabled = true;
		
		// This allows the attributes to apply again after the pickup respawns.
		executedAllAttrs = false;

		ActiveChilds( true );
	}


	void NoFixedUpdate() {
		
	}

	void EnvFixedUpdate() {
		// The base fixed update still runs before zone timeouts are checked.
		base.FixedUpdate();

		if( enteredNum > 0 ) {
			int max = PlayMng.Instance.playerNum;
			float curTime = Time.fixedTime;
			for( int i=0; i<max; ++i ) {
				// A zone entry counts as exited once no trigger-stay has refreshed stayTime for
				// MISS_EXIT_TIME. For example, a last stay at 2.00 s ends the entry at fixed time
				// 2.10 s. The exit handler then runs from here rather than from OnTriggerExit2D.
				if( arEnvEnterCheck[i].entered && curTime - arEnvEnterCheck[i].stayTime >= MISS_EXIT_TIME ) {
					// 밟고 있는지 업데이트에서만 체크 (원래는 밟고 있는지 체크하는 건 stay)
					--enteredNum;
					arEnvEnterCheck[i].entered = false;
					triggerExitFunc( arEnvEnterCheck[i].character );
				}
			}
		}
	}

	void FixedUpdateWithTimer() {
		base.FixedUpdate();
	}

	/// <summary>
	/// Dispatch goes through the delegate chosen in SelectFixedFunc. Coins, items and obstacles
	/// without delayed attributes do no per-step work and are disabled.
	/// </summary>
	protected override void FixedUpdate() {
		fixedUpdateFunc();
	}
	
	protected override void OnDestroy() {
		base.OnDestroy();
		trs = null;
		ownerCharacter = null;
		targetCharacter = null;
		fsm = null;
		lastCollidedCharacter = null;
		if (lstChild != null) {
			lstChild.Clear();
			lstChild = null;
		}
	}
}
