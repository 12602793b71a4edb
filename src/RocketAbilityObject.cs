using UnityEngine;

public class RocketAbilityObject : MonoBehaviour
{
	/// <summary>
	/// Base does nothing; subclasses override to change the given character.
	/// </summary>
	public virtual void Apply(CharacterSource charSource)
	{

	}
}
