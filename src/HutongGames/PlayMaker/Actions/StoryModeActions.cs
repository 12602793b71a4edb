using UnityEngine;

namespace HutongGames.PlayMaker.Actions {
	[ActionCategory("StoryMode")]
	[Tooltip("Set activation of UI object.")]
	public class StoryMode_ActiveUI : FsmStateAction
	{
		public StoryModeSceneMng.UIType uiType;
		public FsmBool active;
		
		public override void Reset()
		{
			uiType = StoryModeSceneMng.UIType.PauseButton;
			active = null;
		}
		
		public override void OnEnter()
		{
			SetActive();
			Finish();
		}

		void SetActive()
		{
			StoryModeSceneMng.GetInstance().SetActivationUI(uiType, active.Value);
		}
	}

	[ActionCategory("StoryMode")]
	[Tooltip("Check for respons game result.")]
	public class StoryMode_CheckEndResponseResult : FsmStateAction
	{
		public FsmEvent finishEvent;
		public bool everyFrame;
		
		public override void Reset()
		{
			finishEvent = null;
			everyFrame = false;
		}
		
		public override void OnEnter()
		{
			Check();
			if (everyFrame == false)
				Finish();
		}

		void Check()
		{
			// If finishEvent is null, no transition takes place.
			Fsm.Event(finishEvent);
		}
	}

	[ActionCategory("StoryMode")]
	[Tooltip("Close story game result window.")]
	public class StoryMode_CloseResultWnd : FsmStateAction
	{
		public override void Reset()
		{
		}
		
		public override void OnEnter()
		{
			Close();
			Finish();
		}
		
		void Close()
		{
			StoryModeSceneMng.GetInstance().CloseResultWindow();
		}
	}

	[ActionCategory("StoryMode")]
	[Tooltip("Exit story mode racing map scene.")]
	public class StoryMode_ExitStoryModeGame : FsmStateAction
	{
		public FsmBool giveup;
		public FsmFloat fadeoutTime;
		
		public override void Reset()
		{
			// fadeoutTime is not reset here, so it keeps what the inspector set.
			giveup = null;
		}
		
		public override void OnEnter()
		{
			Exit();
			Finish();
		}
		
		void Exit()
		{
			bool giveup = this.giveup.Value;
			if( giveup == true )
			{
                SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.GiveupGame(fadeoutTime.Value);
			}
			else
			{
                SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.EndGame(fadeoutTime.Value);
			}
		}
	}

	[ActionCategory("StoryMode")]
	[Tooltip("Fade scene.")]
	public class StoryMode_FadeScene : FsmStateAction
	{
		public FsmBool fadeIn;
		public FsmFloat fadeTime;
		
		public override void Reset()
		{
			fadeIn = null;
			fadeTime = null;
		}
		
		public override void OnEnter()
		{
			Fade();
			Finish();
		}
		
		void Fade()
		{
			StoryModeSceneMng.GetInstance().FadeScene(fadeIn.Value, fadeTime.Value);
		}
	}

	[ActionCategory("StoryMode")]
	[Tooltip("Hide alert label.")]
	public class StoryMode_HideAlertLabel : FsmStateAction
	{
		public override void Reset()
		{
		}
		
		public override void OnEnter()
		{
			HideAlertLabel();
			Finish();
		}
		
		void HideAlertLabel()
		{
			StoryModeSceneMng.GetInstance().HideAlertLabel();
		}
	}

	[ActionCategory("StoryMode")]
	[Tooltip("Hide script bubble.")]
	public class StoryMode_HideBubble : FsmStateAction
	{
		public StoryModeScriptBubbleMng.BubblePositionType bubblePositionType;
		
		public override void Reset()
		{
			bubblePositionType = StoryModeScriptBubbleMng.BubblePositionType.LeftTop;
		}
		
		public override void OnEnter()
		{
			HideBubble();
			Finish();
		}
		
		void HideBubble()
		{
			SingletonMonoBehaviour<StoryModeScriptBubbleMng>.Instance.HideScriptBubble(bubblePositionType);
		}
	}

	[ActionCategory("StoryMode")]
	[Tooltip("Hide cut scene.")]
	public class StoryMode_HideCutScene : FsmStateAction
	{
		public override void Reset()
		{
		}
		
		public override void OnEnter()
		{
			Hide();
			Finish();
		}
		
		void Hide()
		{
			StoryModeSceneMng.GetInstance().HideCutScene();
		}
	}
	
}
