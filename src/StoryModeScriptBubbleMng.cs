using UnityEngine;

/// <summary>
/// 스토리 모드 게임 하단에 자막을 띄울 말풍선을 관리하는 스크립트.
/// 말풍선은 둘 중에 한 쪽이 선택에 따라 켜지고, 
/// 말풍선 자체에 AddToggleBounce 스크립트가 붙어 있기에 해당 스크립트에서
/// Event Trigger 를 통해 Tap 이 되면 슽, 하고 Tap 되었음을 보여주고 끊김.
/// 이 스크립트는 이런 말풍선의 표시를 담당하는 Object 들을 관리하여 말풍선을 띄웠다 껐다할 수 있도록 관리함.
/// </summary>
public class StoryModeScriptBubbleMng : SingletonMonoBehaviour<StoryModeScriptBubbleMng>
{
    /// <summary>
    /// 저장할 수 있는 최대 말풍선의 갯수
    /// </summary>
    const int RESERVE_SIZE = 3;

    /// <summary>
    /// 말풍선 자체의 Enum
    /// </summary>
    public enum BubblePositionType
    {
        /// <summary>
        /// Each value modulo RESERVE_SIZE gives its slot in its column: Top is 0, Center is 1,
        /// Bottom is 2, on both sides. This only holds while each side has exactly three values in
        /// this order.
        /// </summary>
        LeftTop,
        LeftCenter,
        LeftBottom,

        RightTop,
        RightCenter,
        RightBottom,
    }

    /// <summary>
    /// 왼쪽에 표시될 말풍선의 원본 object
    /// </summary>
    public StoryModeScriptBubbleObject leftScriptObject;

    /// <summary>
    /// 우측에 표시될 말풍선의 원본 object
    /// </summary>
    public StoryModeScriptBubbleObject rightScriptObject;

    /// <summary>
    /// 가운데에 표시될 말풍선판.
    /// </summary>
    public StoryModeBubbleBoard bubbleBoard;

    /// <summary>
    /// 생성된 왼쪽 말풍선을 저장하고 있는 배열.
    /// </summary>
    private StoryModeScriptBubbleObject[] reservedLeftObj;

    /// <summary>
    /// 생성된 오른쪽 말풍선을 저장하고 있는 배열.
    /// </summary>
    private StoryModeScriptBubbleObject[] reservedRightObj;

    /// <summary>
    /// 복수개의 말풍선이 나타날 경우 표시되는 간격.
    /// </summary>
    public float verticalGap = 260f;

    /// <summary>
    /// 말풍선 세팅.
    /// </summary>
    protected override void Awake()
    {
        // leftScriptObject and rightScriptObject must be assigned before Awake, because slot 0 and
        // the copies made below depend on them.
        base.Awake();

        // 2개의 배열 생성.
        reservedLeftObj = new StoryModeScriptBubbleObject[RESERVE_SIZE];
        reservedRightObj = new StoryModeScriptBubbleObject[RESERVE_SIZE];

        // 최초의 왼쪽과 오른쪽 말풍선은 미리 만들어져 있음. 그것들을 연결함.
        reservedLeftObj[(int)BubblePositionType.LeftTop % RESERVE_SIZE] = leftScriptObject;
        reservedRightObj[(int)BubblePositionType.RightTop % RESERVE_SIZE] = rightScriptObject;

        // 여기에서는 일단 새로 만들 말풍선의 위치값을 지정.
        Vector3 pos = new Vector3(0, verticalGap, 0);

        // 기존 말풍선의 위치를 미리 지정 해줌.
        reservedLeftObj[(int)BubblePositionType.LeftTop % RESERVE_SIZE].Initiate(pos);
        // Slot 0 sits at y = verticalGap, and each further slot sits verticalGap lower. With the
        // default 260, the slots are at 260, 0 and -260.
        reservedRightObj[(int)BubblePositionType.RightTop % RESERVE_SIZE].Initiate(pos);

        // 미리 지정된 최대 갯수만큼 말풍선을 생성하여 각각 저장함.
        for ( int i = 1; i < RESERVE_SIZE; ++i ) {
            pos.y -= verticalGap;
            // Copies share the source bubble's parent, which is why OnDestroy only clears
            // references.
            GameObject createdObj = BuddyUtil.CreateGameObject(leftScriptObject.name + "_" + i, leftScriptObject.transform.parent, true, leftScriptObject.gameObject, -1, null, false );
            reservedLeftObj[i] = createdObj.GetComponent<StoryModeScriptBubbleObject>();
            reservedLeftObj[i].Initiate(pos);
        
            createdObj = BuddyUtil.CreateGameObject(rightScriptObject.name + "_" + i, rightScriptObject.transform.parent, true, rightScriptObject.gameObject, -1, null, false );
            reservedRightObj[i] = createdObj.GetComponent<StoryModeScriptBubbleObject>();
            reservedRightObj[i].Initiate(pos);
        }

        // 말풍선이 초기에 표시될 판을 Disable 시킴.
        bubbleBoard.SetEnable(false);
    }

    /// <summary>
    /// 정해진 위치에 Script 를 가진 Bubble 을 띄우도록 함.
    /// </summary>
    public void ShowScriptBubble( BubblePositionType posType, string portraitSpriteName, string scriptId )
    {
        // The dialogue is looked up by scriptId from the data table; storyDialogData is used with
        // no null check.
        DT_StoryDialog_Info storyDialogData = SingletonMonoBehaviour<DataTableManager>.Instance.GetStoryDialogInfo(scriptId);
        string script = storyDialogData.m_DialogText;

        switch ( posType ) {
            case BubblePositionType.LeftTop:
                reservedLeftObj[(int)BubblePositionType.LeftTop%RESERVE_SIZE].ShowScriptBubble( portraitSpriteName, script );
                break;
            case BubblePositionType.LeftCenter:
                reservedLeftObj[(int)BubblePositionType.LeftCenter%RESERVE_SIZE].ShowScriptBubble( portraitSpriteName, script );
                break;
            case BubblePositionType.LeftBottom:
                reservedLeftObj[(int)BubblePositionType.LeftBottom%RESERVE_SIZE].ShowScriptBubble( portraitSpriteName, script );
                break;
            case BubblePositionType.RightTop:
                reservedRightObj[(int)BubblePositionType.RightTop%RESERVE_SIZE].ShowScriptBubble( portraitSpriteName, script );
                break;
            case BubblePositionType.RightCenter:
                reservedRightObj[(int)BubblePositionType.RightCenter%RESERVE_SIZE].ShowScriptBubble( portraitSpriteName, script );
                break;
            case BubblePositionType.RightBottom:
                reservedRightObj[(int)BubblePositionType.RightBottom%RESERVE_SIZE].ShowScriptBubble( portraitSpriteName, script );
                break;
        }

        // 말풍선이 표시되므로 판도 활성화 시킴.
        bubbleBoard.SetEnable(true);
    }    

    /// <summary>
    /// 표시된 말풍선을 숨기도록 함.
    /// </summary>
    public void HideScriptBubble( BubblePositionType posType ){
        switch ( posType ) {
            case BubblePositionType.LeftTop:
                reservedLeftObj[(int)BubblePositionType.LeftTop%RESERVE_SIZE].Hide();
                break;
            case BubblePositionType.LeftCenter:
                reservedLeftObj[(int)BubblePositionType.LeftCenter%RESERVE_SIZE].Hide();
                break;
            case BubblePositionType.LeftBottom:
                reservedLeftObj[(int)BubblePositionType.LeftBottom%RESERVE_SIZE].Hide();
                break;

            case BubblePositionType.RightTop:
                reservedRightObj[(int)BubblePositionType.RightTop%RESERVE_SIZE].Hide();
                break;
            case BubblePositionType.RightCenter:
                reservedRightObj[(int)BubblePositionType.RightCenter%RESERVE_SIZE].Hide();
                break;
            case BubblePositionType.RightBottom:
                reservedRightObj[(int)BubblePositionType.RightBottom%RESERVE_SIZE].Hide();
                break;
        }

        // 아직 표시된 말풍선이 남아 있을 경우 판을 유지함. 
        if ( reservedLeftObj[ 0 ].isShow || reservedLeftObj[ 1 ].isShow || reservedLeftObj[ 2 ].isShow ||
             reservedRightObj[ 0 ].isShow || reservedRightObj[ 1 ].isShow || reservedRightObj[ 2 ].isShow ) {
            return;
        } 

        // 말풍선이 아예 표시 되지 않기 때문에 판도 감춤.
        bubbleBoard.SetEnable(false);
    }

    /// <summary>
    /// 말풍선의 판이 click 되면 호출 됨
    /// </summary>
    public void OnClickStoryBoard()
    {
        // A tap on the board goes to the story scene's state machine, so a StoryModeMng with
        // storyScene set must exist at that time.
        StoryModeMng.GetInstance().storyScene.SendFsmEvent( "EVT_ClickStoryBoard" );
    }

    /// <summary>
    /// 이 개체를 소멸시킬 때 호출 됨. 참조 중이던 개체들을 소멸시킨다.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        // 왼쪽 말풍선 배열에 참조 중이던 개체들을 없앰.
        // 생성된 개체는 parent 에 자동으로 소속 되어있기 때문에 자동으로 소멸될 것이다.
        if ( reservedLeftObj != null ) {
            for ( int i = 0; i < reservedLeftObj.Length; ++i ) {
                reservedLeftObj[ i ] = null;
            }
            reservedLeftObj = null;
        }

        // 오른쪽 말풍선 배열에 참조 중이던 개체들을 없앰.
        // 생성된 개체는 parent 에 자동으로 소속 되어있기 때문에 자동으로 소멸될 것이다.
        if ( reservedRightObj != null ) {
            for ( int i = 0; i < reservedRightObj.Length; ++i ) {
                reservedRightObj[ i ] = null;
            }
            reservedRightObj = null;
        }
    }
}
