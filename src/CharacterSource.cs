using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 캐릭터 구성 요소
/// </summary>
public class CharacterSource : MonoBehaviour {

	public string characterName = "Colette";			//캐릭터 이름
	public int characterId = -1; //캐릭터 ID
	public int characterType = -1; //캐릭터 분류
	public Sprite icon; //캐릭터 아이콘(100x100)
	public GameObject rootObj; //캐릭터 소스 루트
	public SpriteRenderer[] arRenderer; //캐릭터 소스 내 renderer 정보
	public CharacterCollider[] arCollider; //캐릭터 이동 시 충돌 체크용 컬라이더
	public Transform rotateDummy; //기울어짐, 회전을 적용시킬 게임오브젝트
	public CharItemGaugeObject itemGaugeDummy;	//아이템 이펙트 진행 상황 표시
	public Transform nameDummy; //이름 표시(UI로 사용)
	public Transform fireDummy; //불꽃 이펙트용
	public Transform rocketFireDummy; //우주선 불꽃 이펙트용
	public Transform effectDummy; //캐릭터 머리 이펙트용
	public Transform tailDummy; //캐릭터 꼬리 이펙트용
	public Transform uiRootDummy; //캐릭터 UI 루트
	public ShieldObject shieldObject; //보호막 오브젝트
	public BoosterObject boosterObject; //부스터 오브젝트
	public SpecialItemRate[] specialItemRate; //특수 아이템 출현 확률
	public Animation aniObj; //애니메이션 사용 여부(idle 상태 한 종류)
	public CharacterRocketDummy rocketDummy; //로켓 dummy 오브젝트(캐릭터 스턴 상태에서 사용될 수 있다. 사용 필요시 컴포넌트를 부착할 것)
	public Animation goalLineAniObj; //캐릭터 골라인 도착 연출
	[HideInInspector]public CharacterPartsObject[] arNotPartsObj; //파츠 교체 기능이 적용되지 않는 오브젝트
	
	
	private System.Collections.Generic.Dictionary<string, PartsSlot> dicPartsSlot; //파츠 슬롯 저장용
	[HideInInspector]public int[] equipedParts; //SlotIndex와 PartsIndex사이의 관계 테이블
	private Animation selfAniObj;
	private string curAniName = string.Empty;
	
	private float scale = 1f;
	
	public CharacterData data;
	
	public CharacterCollider currentCollider {get; set;}
	
	
	public Transform itemGaugeDummyTrs{
		get; protected set;
	}
	
	public int frontOrder{
		get; protected set;
	}
	
	public int prevUIDepth{
		get; protected set;
	}
	
	private void Awake(){
		if (aniObj == null) {
			// When aniObj is not assigned, the character's own Animation is used for both aniObj
			// and selfAniObj.
			aniObj = animation;
		}
		selfAniObj = animation;
		itemGaugeDummyTrs = itemGaugeDummy.transform;
		prevUIDepth = 0;
	}

	//캐릭터 걸음 시작 시 초기화
	public void Initiate(Character character) {
		// The world x scale is passed to every collider, so Initiate should run after the final
		// scale is applied.
		scale = rotateDummy.lossyScale.x; //현재 적용된 스케일의 값을 받아온다.
		if(arCollider != null){
			bool isHeroine = SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.IsHeroine(character);
			for( int i=0; i<arCollider.Length; ++i){
				arCollider[i].Initiate(character, this, scale, isHeroine);
			}
		}
		if (rocketDummy != null) {
			rocketDummy.character = character;
		}
	}
	
	public void SetColor(Color color) {
		if (arRenderer != null) {
			for (int i=0; i<arRenderer.Length; ++i) {
				arRenderer[i].color = color;
			}
		}
	}
	
	public void MultiplyRateColor(float rate) {
		if (arRenderer != null) {
			for (int i=0; i<arRenderer.Length; ++i) {
				Color color = arRenderer[i].color;
				color.r *= rate;
				color.g *= rate;
				color.b *= rate;
				arRenderer[i].color = color;
			}
		}
	}
	
	public void PlayAnimation(string aniName){
		if (aniObj != null) {
			AnimationState animation = aniObj[aniName];
			// A request for the clip already playing is skipped, so it is not restarted.
			// StopAnimation clears curAniName so the same clip can be played again.
			if (animation != null && !string.Equals(curAniName, aniName)) {
				curAniName = aniName;
				aniObj.Play(aniName);
			}
		}
	}
	
	public void SetAnimationCullingType(AnimationCullingType cullType){//대부분 AlwaysAnimation을 씀
		if (aniObj != null) {
			aniObj.cullingType = cullType;
		}
	}
	
	public void StopAnimation(){
		curAniName = string.Empty;
		if (aniObj != null) {
			curAniName = string.Empty;
			aniObj.Stop();
		}
	}
	
	public void PlaySelfAnimation(string aniName){
		if (selfAniObj != null) {
			AnimationState animation = selfAniObj[aniName];
			if (animation != null) {
				selfAniObj.Play(aniName);
			}
		}
	}
	
	public void StopSelfAnimation(string aniName){
		if (selfAniObj != null) {
			selfAniObj.Stop();
		}
	}
	
	//배경 등에 UI캐릭터를 집어넣을 경우
	public void SetUIDepth(int depth) {
		if (uiRootDummy != null) {
			// Only the difference from the last depth is applied, so repeated calls do not
			// accumulate. This relies on nothing else changing those depths.
			int addValue = depth - prevUIDepth;
			for (int i=0; i<uiRootDummy.childCount; ++i) {
				AddUIDepth(uiRootDummy.GetChild(i), addValue);
			}
		}
		prevUIDepth = depth;
	}
	
	private void AddUIDepth(Transform trs, int depth) {
		UI2DSprite ui2dSprite =  trs.GetComponent<UI2DSprite>();
		if (ui2dSprite != null) {
			ui2dSprite.depth += depth;
		}
		
		for (int i=0; i<trs.childCount; ++i) {
			AddUIDepth(trs.GetChild(i), depth);
		}
	}
	
	public void SetUILayer(int layer) {
		if (uiRootDummy != null) {
			SetUILayer(uiRootDummy, layer);
		}
	}
	
	private void SetUILayer(Transform trs, int layer) {
		trs.gameObject.layer = layer;
		for (int i=0; i<trs.childCount; ++i) {
			SetUILayer(trs.GetChild(i), layer);
		}
	}
	
	//캐릭터 소스 내의 SpriteRenderer를 모두 모아 arRenderer에 저장
	public void CollectSpriteRenderer() {
		List<SpriteRenderer> lst = new List<SpriteRenderer>();
		CollectSpriteRenderer(gameObject, lst);
		
		int count = lst.Count;
		if (count == 0) {
			arRenderer = null;
		} else {
			arRenderer = new SpriteRenderer[count];
			lst.CopyTo(arRenderer);
		}
	}
	
	//컬렉트로 캐릭터 랜더러 관리
	private void CollectSpriteRenderer(GameObject go, List<SpriteRenderer> lst) {
		// Only SpriteRenderers are collected, in depth-first order including the root. arRenderer
		// is null when none are found.
		if (go.renderer as SpriteRenderer != null) {
			lst.Add(go.renderer as SpriteRenderer);
		}
		
		for (int i=0; i<go.transform.childCount; ++i) {
			CollectSpriteRenderer(go.transform.GetChild(i).gameObject, lst);
		}
	}
	
	public Vector2[] GetCollisionPoints() { //캐릭터 소스의 콜라이더가 보유중인 충돌 판정계산용
		if (currentCollider != null) {
			return currentCollider.GetCollisionPoints();
		}
		
		Debug.Log("collider is null. name: " + rootObj.name);
		return null;
	}
	
	//캐릭터 res 자체의 Depth만 적용
	public void IncreaseLayerOrder(int order) {
		frontOrder = order;
		
		if (arRenderer != null) {
			for (int i=0; i<arRenderer.Length; ++i) {
				// The order is added on top of the current sortingOrder, so calling this twice
				// shifts the renderers twice, while frontOrder keeps only the last value.
				arRenderer[i].sortingOrder += order;
			}
		}
	}
	
	private void OnDestroy() {
		//레퍼런스 제거
		currentCollider = null;
		itemGaugeDummyTrs = null;
	}
}
