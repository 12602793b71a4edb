using UnityEngine;
using BuddyRunPacket.Response;

public class comGetMailList : MonoBehaviour
{
	public GameObject resCellMessage = null;
	public GameObject goDialogMail = null;
	public UIGrid rootCell = null;
	public UIScrollView scrollViewMail = null;

	private PlayMakerFSM fsmBlur = null;
	private PlayMakerFSM fsmDialog = null;

	/// <summary>
	/// Searches this object and its parents. If several FSMs share a name, the last one found is
	/// kept.
	/// </summary>
	private void SearchPlayMakerFSM()
	{
		PlayMakerFSM[] fsms = GetComponentsInParent< PlayMakerFSM >();
		for ( int j = 0; j < fsms.Length; j++ )
		{
			if ( fsms[j].FsmName.Equals( "FSM_Blur" ) )
			{
				fsmBlur = fsms[j];
			}
			if ( fsms[j].FsmName.Equals( "FSM_Dialog" ) )
			{
				fsmDialog = fsms[j];
			}
		}
	}

	private void Start()
	{
		SearchPlayMakerFSM();
	}

	public void Request()
	{
		// 메일 조회
		fsmBlur.SendEvent( "Event_Blur" );
		StartCoroutine( DefineBuddy.DefineNetwork.RequestGetMailListMessage( ConnectedMailList, CancelledMailList ) );
	}
	
	private void ConnectedMailList( CResponeCommon respone )
	{
		try
		{
			// 리스트 생성
			CreateCellMessage();
			rootCell.Reposition();

			// 다이얼로그 출력
			fsmDialog.FsmVariables.GetFsmGameObject( "Dialog" ).Value = goDialogMail;
			fsmDialog.SendEvent( "Event_Open" );
		}
		catch( System.Exception e ) 
		{
			Debug.LogError( e );

			// 다이얼로그 닫기
			fsmDialog.FsmVariables.GetFsmGameObject( "Dialog" ).Value = goDialogMail;
			fsmDialog.SendEvent( "Event_Close" );
		}
	}
	
	private void CancelledMailList()
	{
		fsmBlur.SendEvent( "Event_UnBlur" );
	}

	void CreateCellMessage()
	{
		DestroyMails();

		for ( int i = 0; i < DefineBuddy.DefineNetwork.m_listMail.Count; i++ )
		{
			// One cell per mail. Renaming drops the "(Clone)" suffix Unity adds, and the transform
			// is reset after parenting.
			GameObject goResMessage = Instantiate( resCellMessage ) as GameObject;
			rootCell.AddChild( goResMessage.transform );
			goResMessage.name = resCellMessage.name;
			goResMessage.transform.localPosition = Vector3.zero;
			goResMessage.transform.localRotation = Quaternion.identity;
			goResMessage.transform.localScale = Vector3.one;
		}
	}
	
	public void RepositionMailScrollView()
	{
		// Removes any running spring so it cannot pull the view away from the reset position.
		SpringPanel springPanel = scrollViewMail.GetComponent< SpringPanel >();
		if ( springPanel != null )
		{
			DestroyImmediate( scrollViewMail.GetComponent< SpringPanel >() );
		}

		scrollViewMail.transform.localPosition = Vector3.zero;
		if ( scrollViewMail.panel != null )
		{
			scrollViewMail.panel.clipOffset = Vector2.zero;
		}
	}
	
	public void DestroyMails()
	{
		RepositionMailScrollView();

		// i stays 0, so the loop keeps removing the first child. DestroyImmediate makes childCount
		// drop at once; without it the loop would not end.
		for ( int i = 0; i < rootCell.transform.childCount; i--, ++i )
		{
			Transform trans = rootCell.transform.GetChild(i);
			rootCell.RemoveChild( trans );
			DestroyImmediate( trans.gameObject );
		}
	}

}
