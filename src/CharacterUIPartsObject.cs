using UnityEngine;

//UIPanel에서 사용할 Parts
public class CharacterUIPartsObject : CharacterPartsObject {
	public PartsUISprite[] arUISprite; //파츠내 UI 스프라이트들

	[System.Serializable]
	public class PartsUISprite {
		public UI2DSprite sr;
		public string spriteName;

		public PartsUISprite(UI2DSprite _sr, string addName = ""){
			sr = _sr;
			// sr must already show a sprite, because its name is captured here.
			spriteName = addName + sr.sprite2D.name;
		}
	}

	/// <summary>
	/// Only the UI sprites are handled here; the base SpriteRenderer and UVAnimator handling is not
	/// called. A nonzero addDepth shifts the depth each call, and CheckLayer follows every sprite
	/// change.
	/// </summary>
	public override void SpriteSetting(int addDepth, string aniDummyName = ""){
		if (arUISprite != null) {
			if (addDepth == 0) {
				for(int i=0; i<arUISprite.Length; ++i){
					arUISprite[i].sr.sprite2D = SingletonMonoBehaviour<PoolManager>.Instance.Load(aniDummyName + arUISprite[i].spriteName) as Sprite;
					arUISprite[i].sr.CheckLayer();
				}
			} else { //배경 및 시작연출 테스트용
				for(int i=0; i<arUISprite.Length; ++i){
					arUISprite[i].sr.sprite2D = SingletonMonoBehaviour<PoolManager>.Instance.Load(aniDummyName + arUISprite[i].spriteName) as Sprite;
					arUISprite[i].sr.depth += addDepth;
					arUISprite[i].sr.CheckLayer();
				}
			}
		}
	}
}
