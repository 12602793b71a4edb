using UnityEngine;

/// <summary>
/// 캐릭터 머리 로켓 dummy
/// </summary>
public class CharacterRocketDummy : MonoBehaviour {
	public bool playRocket = false;
	/// <summary>
	/// character is set by CharacterSource.Initiate at runtime, which is why it is not serialized.
	/// </summary>
	[System.NonSerialized] public Character character;
}
