using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 캐릭터 상점 관련 데이터
/// </summary>
[System.Serializable]
public class PartsPare {
	public string parentName; //상위 부모 이름
	public string dummyName; //가까운 부모 이름
	public string objName; //assetBundle folder name
	public string objPath; //경로
	/// <summary>
	/// Index -1 means not found; the indices are valid only after Initiate.
	/// </summary>
	[System.NonSerialized][HideInInspector] public int parentIdx;
	[System.NonSerialized][HideInInspector] public int dummyIdx;

	public PartsPare(string _parent, string _dummy, string _obj, string _objPath){
		parentName = _parent;
		dummyName = _dummy;
		objName = _obj;
		objPath = _objPath;
		parentIdx = -1;
		dummyIdx = -1;
	}

	public void Initiate(Transform trs){//상위 시작 포인트
		int numParentChild = trs.childCount;
		parentIdx = -1;
		dummyIdx = -1;
		for(int i=0; i<numParentChild; i++){ //본체의 child들을 검색
			Transform parentTrs = trs.GetChild(i);
			// Only the first child with a matching name is used, and the dummy is searched under
			// that child only.
			if (string.Compare(parentTrs.name, parentName) == 0) { //목표로 하는 parentName을 찾은 경우
				parentIdx = i;
				int numDummyChild = parentTrs.childCount;
				for(int j=0; j<numDummyChild; ++j){ //목표부모 child들을 검색
					Transform dummyTrs = parentTrs.GetChild(j);
					if (string.Compare(dummyTrs.name, dummyName) == 0) { //목표로 하는 dummyName을 찾은 경우
						dummyIdx = j;
						break;
					}
				}
				break;
			}
		}
		// When either index is missing an error is logged, but the -1 values are kept.
		if (parentIdx == -1 || dummyIdx == -1) {
			Debug.LogError("Failed to find dummy: " + dummyName + ", parent: " + parentName);
		}
	}
}

[System.Serializable]
public class PartsData {
	public int id; //Local Data내 ID
	public string name; //모델 폴더 명 (Recare_01 폴더명이 된다.)
	public bool defaultParts; //기본 파츠 여부
	public PartsPare[] pares; //부모 정보

	public PartsData(int _id, string _name, bool  _default){
		id = _id;
		name = _name;
		defaultParts = _default;
		pares = null;
	}

	public void Initiate(Transform trs){
		if (pares != null) {
			for(int i=0; i<pares.Length; ++i){
				pares[i].Initiate(trs);
			}
		}
	}
}
[System.Serializable]
public class PartsSlot {
	public int id; //Local Data내 상점 슬롯 ID
	public string name; //슬롯명
	public PartsData[] arParts;
	[System.NonSerialized]public Dictionary<string,PartsData> dicParts;

	public PartsSlot(int _id, string _name){
		id = _id;
		name = _name;
		arParts = null;
	}

	public void Initiate(Dictionary<int, PartsData> dicPartsWithID, Transform trs){
		if (arParts != null && arParts.Length > 0) {
			//기본 파츠 부모 지정
			dicParts = new Dictionary<string, PartsData>();
			for (int i=0; i<arParts.Length; ++i) {
				// Dictionary.Add throws on duplicates, so part names must be unique within a slot
				// and part IDs unique across all slots of a character.
				dicParts.Add(arParts[i].name ,arParts[i]);
				arParts[i].Initiate(trs);
				// dicPartsWithID is shared by every slot of the character.
				dicPartsWithID.Add(arParts[i].id, arParts[i]);
			}
		}
	}
	
	public void InitiatePares(Transform trs){
		if (arParts != null) {
			//기본 파츠 부모 지정
			for (int i=0; i<arParts.Length; ++i) {
				arParts[i].Initiate(trs);
			}
		}
	}
	
}

[System.Serializable]
public class CharacterParts {
	public int characterId; //캐릭터 Id
	public PartsSlot[] arSlot;
	public string uiImageAssetbundle; //UIImage가 있는 Assetbundle path
	public string[] arImageAssetbundle; //PartImage가 있는 Assetbundle path
	public string[] arDefaultImageAssetbundle; //기본 Parts Assetbundle path
	[System.NonSerialized]public Dictionary<string,PartsSlot> dicSlot;
	[System.NonSerialized]public Dictionary<int, PartsSlot> dicSlotId;
	[System.NonSerialized]public Dictionary<int, PartsData> dicParts;
	[System.NonSerialized]public bool loadedUIImage;
	[System.NonSerialized]public bool loadedParts;

	public CharacterParts(int _id){
		characterId = _id;
		arSlot = null;
		loadedUIImage = false;
		loadedParts = false;
	}

	public void Initiate(Transform trs){
		if (arSlot != null) {
			dicSlot = new Dictionary<string, PartsSlot>();
			dicSlotId = new Dictionary<int, PartsSlot>();
			dicParts = new Dictionary<int, PartsData>();
			for (int i=0; i<arSlot.Length; ++i) {
				// Slot names and IDs must be unique, or Add throws.
				dicSlot.Add(arSlot[i].name, arSlot[i]);
				dicSlotId.Add(arSlot[i].id, arSlot[i]);
				arSlot[i].Initiate(dicParts, trs);
			}
		}
	}
}

[System.Serializable]
public class AttrLimit { //특성 증폭의 제한값
	public string name; //특성 이름
	/// <summary>
	/// A limit of 0 disables that attribute.
	/// </summary>
	public int limit; //제한값(0인 경우 해당 특성 비활성)

	public AttrLimit(string _name, int _limit){
		name = _name;
		limit = _limit;
	}
}

[System.Serializable]
public class SpecialItemRate { //특수 아이템 확률
	public int srcItemIdx; //원자재 아이템
	public int specialItemIdx; //특수효과 아이템
	public int percent; //확률

	public SpecialItemRate(int _src, int _special, int _percent){
		srcItemIdx = _src;
		specialItemIdx = _special;
		percent = _percent;
	}
}

//캐릭터 스프라이트 가져오기전 히스토리 위해 복구를 위한 임시 구조체
[System.Serializable]
public class SpriteRootInfo{
	public GameObject go = null; //부모게임오브젝트
	public bool bParent = false; //go가 부모였는지 여부
	public int numChild = 0; //자식갯수
	public int rootDepth = 0; //최대고도
	public SpriteRootInfo(){
		
	}
}

[System.Serializable]
public class CharacterRandomItemRate {
	/// <summary>
	/// Each row has 11 entries and the shown rows each sum to 100.
	/// </summary>
	public int[] arRank1 = new int[11]{0,45,10,0,0,25,0,0,0,0,20}; //캐릭터 랜덤박스 1등급 아이템 확률
	public int[] arRank2 = new int[11]{0,15,15,15,10,10,5,5,5,5,15}; //캐릭터 랜덤박스 2등급 아이템 확률
	public int[] arRank3 = new int[11]{0,5,20,10,10,5,10,10,10,10,10}; //캐릭터 랜덤박스 3등급 아이템 확률
	public int[] arRank4 = new int[11]{0,0,20,5,5,0,15,15,15,20,5}; //캐릭터 랜덤박스 4등급 아이템 확률
}
