using UnityEngine;

public class ParticleEmission : MonoBehaviour
{
	/// <summary>
	/// Null check skips objects that have no particle system attached.
	/// </summary>
	public void SetEmission (bool emission)
	{
		if (particleSystem != null)
		{
			particleSystem.enableEmission = emission;
		}
	}
}
