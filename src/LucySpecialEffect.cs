using UnityEngine;
using System.Collections;

/// <summary>
/// Turns particle emission on while the character is in special status and off when it ends.
/// </summary>
public class LucySpecialEffect : ObserverComponent
{
	public GameObject characterObject;
	public ParticleSystem[] particles;
	
	Character character;
	bool regist;
	bool on;

	protected override void RegistToObserver()
	{
		if (SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance != null)
		{
			regist = true;
			// Registration happens only if PlayMng exists; regist makes deregistration match it.
			SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.RegistObserver(this, OnStartGame, PlayMng.Event.GameStart);
		}
	}
	
	protected override void DeregistFromObserver()
	{
		if (regist && SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance != null)
		{
			regist = false;
			SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.DeregistObserver(this, PlayMng.Event.GameStart);
		}
	}

	void OnStartGame(object result)
	{
		character = characterObject.GetComponent<Character>();
		if (character == null)
		{
			Debug.LogError("Failed to get Character component from: " + characterObject.name);
			return;
		}
		StartCoroutine(LookingLucySpecial());
	}

	IEnumerator LookingLucySpecial()
	{
		while (true)
		{
			// Polled every 0.1 s, so the effect can lag the status change by up to that long.
			yield return new WaitForSeconds(0.1f);
			if (character.isSpecialStatus && !on)
			{
				on = true;
				// Particles start only for a thief character, but stop for any character, and on
				// flips regardless.
				if (character.isThief && particles != null)
				{
					for (int i = 0; i < particles.Length; ++i)
					{
						particles[i].enableEmission = true;
					}
				}
			}
			else if (!character.isSpecialStatus && on)
			{
				on = false;

				if (particles != null)
				{
					for (int i = 0; i < particles.Length; ++i)
					{
						particles[i].enableEmission = false;
					}
				}
			}
		}
	}
}
