using UnityEngine;
using System.Collections;

/// <summary>
/// 여러한 미션을 가진 복합 미션 객체.
/// </summary>	
public class MultipleMissionObject : MissionObject
{
    /// <summary>
    /// 세트에 들어갈 수 있는 최대 미션의 갯수.
    /// </summary>
    public const int MAX_MUlTIPLE_SIZE = 3;

    /// <summary>
    /// 미션객체 Id 배열
    /// </summary>
    public int[] missionIds;
    /// <summary>
    /// missionIds 에 할당된 미션 객체
    /// </summary>
    private MissionObject[] missionObjs;

    // ---------------------------------------------------
    // name : getMissionObjs
    // desc : 미션 객체 가져오기
    // ---------------------------------------------------
    public MissionObject[] getMissionObjs
    {
        get { return missionObjs; }
    }//getMissionObjs

    // ---------------------------------------------------
    // name:visibleProgress
    // desc:진행상황 표시 여부
    // ---------------------------------------------------
    public override bool visibleProgress
    {
        get
        {
            if (missionObjs != null)
            {
                for (int i = 0; i < missionObjs.Length; i++)
                {
                    if (missionObjs[i] != null && missionObjs[i].visibleProgress) return true;
                }
            }
            return false;
        }
    }//visibleProgress

    /// <summary>
    /// 로드된 미션 갯수
    /// </summary>
    private int loadedNum;

    // ---------------------------------------------------
    // name : Initiate
    // desc : 미션 Initiate
    // ---------------------------------------------------
    public override bool Initiate()
    {
        // With no sub-missions there is nothing to load, so it is initiated at once.
        if (missionIds == null || missionIds.Length == 0)
        {
            return base.Initiate();
        }

        missionObjs = new MissionObject[missionIds.Length];

        for (int i = 0; i < missionIds.Length; i++)
        {
            string objName = PREFIX + missionIds[i];
            // Sub-missions load from the local pool or from the download server. Both report back
            // through OnDownloadMission with the slot index.
            if (SingletonSubjectMonoBehaviour<TestServerMng, TestServerMng.Event>.Instance.useServer == false)
            {
                SingletonMonoBehaviour<PoolManager>.Instance.Download("MissionDatas", objName, AssetbundleType.DataPrefab, OnDownloadMission, i);
            }
            else
            {
                SingletonMonoBehaviour<FileDownloadMng>.Instance.DownloadAssetBundle("Datas/MissionDatas.assetbundle", objName, AssetbundleType.DataPrefab,
                    FileDownloadMng.LoadType.Single, OnDownloadMission, i, 3);
            }
        }
        // Loading is asynchronous. initiated becomes true only when every slot has been filled.
        return false;
    }//Initiate

    // ---------------------------------------------------
    // name : OnDownloadMission
    // desc : 미션 로드 완료 CallBack
    // ---------------------------------------------------
    private void OnDownloadMission(string abName, System.Object param)
    {
        lock (this)
        {
            // The index passed through the download keeps each result in its own slot whatever
            // order loads finish in.
            int index = (int)param;
            string objName = PREFIX + missionIds[index];
            GameObject obj = SingletonMonoBehaviour<PoolManager>.Instance.Load(objName) as GameObject;
            if (obj == null)
            {
                Debug.Log("Failed to load mission object from assetbundle: " + objName);
                // A failed load leaves the slot null and loadedNum short, so this mission never
                // becomes initiated.
                return;
            }

            // 오브젝트 생성
            obj = Instantiate(obj) as GameObject;
            obj.name = objName;

            // 완료된 미션들이 속해진 패널
            BuddyUtil.SetParent(transform, obj.transform, false);

            MissionObject missionObj = obj.GetComponent<MissionObject>();
            if (missionObj == null)
            {
                Debug.Log("Failed to get mission object component from GameObject: " + objName);
                return;
            }

            // 미션마다 초기화 해줌
            if (missionObj.Initiate() == false)
            {
                Debug.Log("Failed to initiate mission. Duplicated multiple mission object.");
                return;
            }

            // param 인자와 매핑하에 리스트에 추가
            missionObjs[index] = missionObj;
            
            // 모두 로드되 었으면 initiated 처리.
            loadedNum++;
            // initiated becomes true only when every sub-mission loaded and initiated.
            if (loadedNum == missionIds.Length)
            {
                initiated = true;
            }

        }//lock
    }//OnDownloadMission

    // ---------------------------------------------------
    // name : Release
    // desc : 리소스 해제
    // ---------------------------------------------------
    public override void Release()
    {
        if (missionObjs != null)
        {
            for (int i = 0; i < missionObjs.Length; i++)
            {
                // A slot left null by a failed or unfinished load is skipped.
                if (missionObjs[i] != null)
                    missionObjs[i].Release();
            }
        }
        base.Release();
        missionObjs = null;
    }//Release
    
	// ---------------------------------------------------
	// name : GetCompletePercent
	// desc : 
	// ---------------------------------------------------
	public override float GetCompletePercent ()
	{
		float percent = 0.0f;
		if (missionObjs != null)
		{
			for (int i = 0; i < missionObjs.Length; i++)
			{
				// Each completed sub-mission adds an equal share. The extra 0.001 keeps the sum
				// from falling just short of 1 by float rounding, and the result is capped at 1.
				percent += (missionObjs[i] != null && missionObjs[i].complete) ? 1.0f / (float)missionObjs.Length + 0.001f : 0.0f;
			}
		}
		return Mathf.Min(1.0f, percent);
	}

    /// <summary>
    /// 골인지점 관련 프로세스 처리
    /// </summary>
    protected override void OnHeroineGoal(object result)
    {
        // 시작 전 Release 하여 null일 수도..
        if (missionObjs == null || missionObjs.Length == 0)
        {
            didGoalProc = true;
            return;
        }


        // 각자 White 프로세스까지 끝나야 마침.
        StartCoroutine(WaitForSubMissionGoalProc());
    }//OnHeroineGoal

    private IEnumerator WaitForSubMissionGoalProc()
    {
        int didCnt = 0;

        // 0.02초 대기
        do{
            // didCnt is kept between polls, so missions already seen as done are not checked
            // again. The scan resumes at the first one still pending.
            while (didCnt < missionObjs.Length)
            {
                if (missionObjs[didCnt].didGoalProc == false)
                    break;
                didCnt++;
            }
            if (didCnt < missionObjs.Length)
                yield return new WaitForSeconds(.02f);
	}while(didCnt < missionObjs.Length);

        didGoalProc = true;

    }//WaitForSubMissionGoalProc

    // ---------------------------------------------------
    // name : OnDestroy
    // desc : destroy할 때 non-mono인 missionObjs도 destroy
    // ---------------------------------------------------
    private void OnDestroy()
    {
        missionObjs = null;
    }//OnDestroy

}
