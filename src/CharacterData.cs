/// <summary>
/// A racer's stats for one character level (a row of DT_CharacterLevel).
/// </summary>
[System.Serializable]
public class CharacterData {
	public float maxSpeed;
	public float acceleration;
	public float riseMaxSpeed;
	public float riseAcceleration;
	public float fallMaxSpeed;
	public float fallAcceleration;
	public float tenacity;
	public float upSet;
	public float downSet;
	public float boosterChargeAmount;
}
