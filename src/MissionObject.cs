using UnityEngine;

/// <summary>
/// 미션 객체.
/// 초기화(Initiate) -> 완료(Complete) 후 정보(Getters)를 얻어 가는 순서.
/// 4 Min Problem - #008. 미션 연구.
/// </summary>	
public class MissionObject : ObserverComponent
{
    /// <summary>
    /// assetbundle 을 로딩할 때 필요한 prefix
    /// </summary>
    public const string PREFIX = "MissionObject_";

    /// <summary>
    /// 미션 패널 id 의 UI Label width
    /// </summary>
    const int ID_SIZE = 50;
    /// <summary>
    /// 미션 패널 미션 설명의 줄수
    /// </summary>
    const int LINE_SIZE = 2;
    /// <summary>
    /// 미션 패널 미션 제목의 width
    /// </summary>
    const int TITLE_SIZE = 100;

    #region Filed
    /// <summary>
    /// 오브젝트 id
    /// </summary>
    public int              id;
    /// <summary>
    /// 미션 설명 tsv id
    /// </summary>
    public int              descriptionTextId;
    #endregion

    #region Getter
    /// <summary>
    /// 초기화 됬는지 체크
    /// </summary>
    public bool initiated { get; protected set; }

    /// <summary>
    /// 미션 해결했는지 체크
    /// </summary>
	public bool complete { get; protected set; }

    /// <summary>
    /// 진행 상황 표시 여부
    /// </summary>
    public virtual bool     visibleProgress { get { return false; } }

    /// <summary>
    /// 미션 최대 진행률
    /// </summary>
    public virtual int      maxNum          { get { return 1; } }

    /// <summary>
    /// 미션 진행률
    /// </summary>
    public virtual int      curNum          { get { return 0; } }

    // ---------------------------------------------------
    // name : GetCompletePercent
    // desc : curNum/maxNum 
    // ---------------------------------------------------
    public virtual float    GetCompletePercent()
    {
        return 0.0f;
    }//GetCompletePercent


    // ---------------------------------------------------
    // name : 
    // desc : 골인 지점부터 프로세스가 끝날 때 까지 체크 완료
    // ---------------------------------------------------
    public bool didGoalProc { get; protected set; }
    #endregion

    #region Public Interfaces

    // ---------------------------------------------------
    // name : Initiate
    // desc : 미션 초기화
    // ---------------------------------------------------
    public virtual bool Initiate()
    {
        // Subclasses return false while they still have loading to do; initiated then turns true
        // later.
        initiated = true;
        return initiated;
    }

    // ---------------------------------------------------
    // name : Release
    // desc : 객체 릴리스
    // ---------------------------------------------------
    public virtual void Release()
	{
		// Pool 메니져에서 객체 이름을 Key로 Unload 한다.
		SingletonMonoBehaviour<PoolManager>.Instance.Unload(name);
    }//Release


    // ---------------------------------------------------
    // name : 
    // desc : 미션 완료
    // ---------------------------------------------------
    protected virtual void Complete()
    {
        complete = true;
    }//Complete

    #endregion //Public Interfaces



    #region Virtual Function

    // ---------------------------------------------------
    // name : RegistToObserver
    // desc : 관찰자를 등록하는 함수.
    // ---------------------------------------------------
    protected override void RegistToObserver()
    {
        // Every mission hears the heroine goal, so subclasses that override registration must call
        // this base.
        PlayMng.Instance.RegistObserver(this, OnHeroineGoal, PlayMng.Event.HeroineGoal);
    }

    // ---------------------------------------------------
    // name : DeregistToObserver
    // desc : 관찰자를 제거하는 함수.
    // ---------------------------------------------------
    protected override void DeregistFromObserver()
    {
        if (PlayMng.Instance != null)
        {
            PlayMng.Instance.DeregistObserver(this, PlayMng.Event.HeroineGoal);
        }
    }

    /// <summary>
    /// 골인지점 관련 프로세스 처리
    /// </summary>
    protected virtual void OnHeroineGoal(object result)
    {
        // Marks that this mission's goal-time work is done. Subclasses that wait on later events
        // set it themselves.
        didGoalProc = true;
    }//OnHeroineGoal - 길이 긴 미션의 경우 프로세스와 결과가 다를 수있다.
    #endregion

}
