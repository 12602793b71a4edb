/*
 * Shows the heroine player's booster amount as a whole number on a UILabel, and rewrites the text
 * only when the amount changes.
 */
using UnityEngine;
using Core;

public class BoosterLabel : MonoBehaviour
{
	UILabel label;
	Character character;
	float prevBooster;
	
	void Start()
	{
		label=GetComponent<UILabel>();
	}

	void Update()
	{
		// Retries each frame until PlayMng provides a heroine.
		if(null == character)
			character = PlayMng.Instance.heroinePlayer;

		if( null == character )
			return;

		// prevBooster starts at 0, so an initial amount of 0 leaves the label text unset until the
		// amount first changes.
		if ( prevBooster != character.curBoosterAmount )
		{
			prevBooster = character.curBoosterAmount;

			// The int cast drops the fraction, so 3.9 shows "booster: 3".
			label.text = "booster: " + (int)character.curBoosterAmount;
		}
	}

	void OnDestroy()
	{
		label = null;
		character = null;
	}
}
