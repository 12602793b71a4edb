/*
 * Singleton subject with an Equiped event and a parts-equipping call.
 */
using UnityEngine;

public class PartsMng : SingletonSubjectMonoBehaviour<PartsMng, PartsMng.Event> {
	public enum Event {
		Equiped,
	}

	public void EquipParts(CharacterSource character, string category, string parts) {
	}
}
