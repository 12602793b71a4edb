using UnityEngine;

/// <summary>
/// Base for runners: counts frames after game start and stops at the goal.
/// </summary>
public class PlayerController : ObserverComponent
{
	public PlayerData playerData;
	public CharacterSource character;
	protected CharacterData data;

	public bool		enteredEnvObstacle		{ get; private set; }
	public virtual bool isHeroine { get { return false; } }
	public Color defColor { get; set; }
	public bool isGoalIn { get; protected set; }

	protected int currentFrame;
	protected float goalTime;

	public virtual void Initiate(PlayerData data, CharacterSource crt)
	{
		isGoalIn = false;
		playerData = data;
		this.name = playerData.name;		
		character = crt;		
		enteredEnvObstacle = false;
	}
	
	public void SetCharacterAttribute(CharacterData charData)
	{
		data = charData;
	}
	
	protected virtual void UpdateFrame()
	{
		currentFrame += 1;
	}
	
	protected virtual void FixedUpdate()
	{
		// After the goal currentFrame stays fixed, so goalTime never moves.
		if (isGoalIn)
			return;

		if (SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.startedGame)
		{
			UpdateFrame();
		}
	}
	
	public void Impact(Vector2 force, Vector2 pos, string msg)
	{
		Impact(force, msg);
	}

	public virtual bool Impact(Vector2 force, string msg)
	{
		return true;
	}

	public void Stun(Vector2 force, float waitTime, float stunTime)
	{ }
	
	public virtual void Goal()
	{
		isGoalIn = true;
		// Frames times the fixed step, e.g. 600 frames at 0.02 s gives 12 s.
		goalTime = currentFrame * Time.fixedDeltaTime;
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if ("Finish" == other.tag)
		{
			Goal();
		}
		else if ("SkillItem" == other.tag && true == this.isHeroine)
		{
			// A hit skill item is greyed out and its collider disabled so it triggers only once;
			// other runners leave it untouched.
			other.gameObject.GetComponent<SpriteRenderer>().color = new Color(0.5f,0.5f,0.5f);

			other.enabled = false;
		}
	}

	public virtual void EnteredEnvObstacle(float percent)
	{ 
		enteredEnvObstacle = true;
	}

	public virtual void LeftEnvObstacle(float percent)
	{
		enteredEnvObstacle = false;
	}

	void OnDestroy()
	{
		character = null;
	}
}
