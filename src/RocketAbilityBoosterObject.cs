using UnityEngine;

public class RocketAbilityBoosterObject : RocketAbilityObject {
	public enum BoosterAbilityType { MultiplySpeed, AddChargeAmount}

	public BoosterAbilityType abilType;
	public float fValue;

	public override void Apply(CharacterSource charSource)
	{
		switch (abilType)
		{
			case BoosterAbilityType.MultiplySpeed:
				// attr값 자체를 올린다.
				AttrData boosterSpeedAttr = charSource.boosterObject.GetBoosterAttr();
				if (boosterSpeedAttr != null)
				{
					// Multiplies the shared attribute in place, so applying twice compounds: 2
					// then 1.5 gives 3x the base speed.
					boosterSpeedAttr.fValue *= fValue;
				}
				else
				{
					Debug.LogWarning("Failed to get booster framespeed attribute: " + charSource.characterName);
				}
				break;

			case BoosterAbilityType.AddChargeAmount:
				charSource.data.boosterChargeAmount += fValue;
				break;
		}
	}
}
