using UnityEngine;
using System.Collections;

/// <summary>
/// Card for one character figure; its buttons hand characterId on to characterMng.
/// </summary>
public class comStateFigure : MonoBehaviour
{
	public		PlayMakerFSM		fsm;
	public		UILabel[]			arLabelToyName;
	public		UISprite[]			arSprToy;
	public		comGetCharacter		characterMng;
	public		int					characterId = 0;
	public		int					index;

	/** Constructor */
	public comStateFigure ()
	{

	}

	public void Select()
	{
		characterMng.SelectCharacter(characterId, true);
	}

	public void Shop()
	{
		// Loading is tracked by source index, not character id, so the id is converted first.
		int index = CharacterSourceMng.Instance.CharacterIdToIndex(characterId);
		if(CharacterSourceMng.Instance.IsUIImageLoaded(index))
		{
			characterMng.OpenShop(characterId);
		}
		else
		{
			StartCoroutine(WaitForUIImage(index));
		}
	}

	/// <summary>
	/// Checks every 0.05 s and opens the shop once the UI image is loaded; the loop has no time
	/// limit.
	/// </summary>
	IEnumerator WaitForUIImage(int charIdx)
	{
		while(!CharacterSourceMng.Instance.IsUIImageLoaded(charIdx))
		{
			yield return new WaitForSeconds(0.05f);
		}

		characterMng.OpenShop(characterId);
	}

	public void Buy()
	{
		characterMng.BuyCharacter(characterId);
	}
}
