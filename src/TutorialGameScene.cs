using UnityEngine;

/// <summary>
/// Loading screen for the tutorial: shows a touch prompt once loading completes and waits for the
/// player's touch.
/// </summary>
public class TutorialGameScene : GameScene
{
	public GameObject loadingBoard = null;
	public GameObject touchLabel = null;

	public override float curProgress
	{
		get
		{
			return base.curProgress;
		}
		set
		{
			// Lock keeps the store and the completion check together when progress is set from
			// more than one caller.
			lock (this)
			{
				_curProgress = value;
				
				// Can fire more than once if progress is set again after reaching the total.
				if (_curProgress >= totalProgress)
				{
					OnCompleteLoading();
				}
			}
		}
	}
	public bool touchedScreen
	{ get; protected set; }

	public override void StartGame ()
	{
		loadingBoard.SetActive(false);

		base.StartGame ();
	}

	private void OnCompleteLoading()
	{
		touchLabel.SetActive(true);
	}

	public void OnTouchedScreen()
	{
		touchedScreen = true;
	}
}
