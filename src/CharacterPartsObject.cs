using UnityEngine;

public class CharacterPartsObject : MonoBehaviour {
	
	/// <summary>
	/// Sprite names are stored so that SpriteSetting can reload them from PoolManager under a
	/// prefix.
	/// </summary>
	public PartsSprite[] arSprite; //파츠내 스프라이트들
	public PartsUVAnimator[] arUVA; //파츠내 UVAnimator
	
	[System.Serializable]
	public class PartsSprite {
		public SpriteRenderer sr;
		public string spriteName;
		
		/// <summary>
		/// addName prefixes the current sprite's name; sr must already have a sprite assigned.
		/// </summary>
		public PartsSprite (SpriteRenderer _sr, string addName = "") {
			sr = _sr;
			spriteName = addName + sr.sprite.name;
		}
	}
	
	[System.Serializable]
	public class PartsUVAnimator {
		public UVAnimator uva;
		public string[] spriteNames;
		
		public PartsUVAnimator (UVAnimator _uva, string addName = "") {
			uva = _uva;
			// spriteNames stays null when the animator has no sprites, and SpriteSetting then
			// skips that animator.
			if (uva.useSprites && uva.arSprite != null && uva.arSprite.Length > 0) {
				spriteNames = new string[uva.arSprite.Length];
				for (int i = 0; i < uva.arSprite.Length; ++i) {
					spriteNames[i] = addName + uva.arSprite[i].name;
				}
			}
		}
	}
	
	/// <summary>
	/// With addDepth 0 only the sprites are swapped. Any other value also shifts sortingOrder, and
	/// the shift adds up if this is called repeatedly.
	/// </summary>
	public virtual void SpriteSetting (int addDepth, string aniDummyName = "") {
		if (addDepth == 0) {
			if (arSprite != null) {
				for (int i = 0; i < arSprite.Length; ++i) {
					arSprite[i].sr.sprite = SingletonMonoBehaviour<PoolManager>.Instance.Load(aniDummyName + arSprite[i].spriteName) as Sprite;
				}
			}
			if (arUVA != null && arUVA.Length > 0) {
				for (int i = 0; i < arUVA.Length; ++i) {
					CharacterPartsObject.PartsUVAnimator uvat = arUVA[i];
					if (uvat != null && uvat.spriteNames != null) {
						for (int j = 0; j < uvat.spriteNames.Length; ++j) {
							// This assumes uva.arSprite is at least as long as spriteNames, which
							// holds while the array was not shrunk after construction.
							uvat.uva.arSprite[j] = SingletonMonoBehaviour<PoolManager>.Instance.Load(aniDummyName + uvat.spriteNames[j]) as Sprite;
						}
					}
				}
			}
		} else { //배경 및 시작연출 테스트용
			if (arSprite != null) {
				for (int i = 0; i < arSprite.Length; ++i) {
					arSprite[i].sr.sprite = SingletonMonoBehaviour<PoolManager>.Instance.Load(aniDummyName + arSprite[i].spriteName) as Sprite;
					arSprite[i].sr.sortingOrder += addDepth;
				}
			}
			if (arUVA != null && arUVA.Length > 0) {
				for (int i = 0; i < arUVA.Length; ++i) {
					CharacterPartsObject.PartsUVAnimator uvat = arUVA[i];
					if (uvat != null && uvat.spriteNames != null) {
						for (int j = 0; j < uvat.spriteNames.Length; ++j) {
							uvat.uva.arSprite[j] = SingletonMonoBehaviour<PoolManager>.Instance.Load(aniDummyName + uvat.spriteNames[j]) as Sprite;
						}
						uvat.uva.spriteRenderer.sortingOrder += addDepth;
					}
				}
			}
		}
	}
}
