using UnityEngine;

public class Retrybutton : ObserverComponent
{
#region Public Field

	public bool isExitButton = false;
	
#endregion
	
#region Private Field

	private bool click = false;
	public float fadeOutTime = 1.0f;

#endregion
	
#region ObserverComponent Override

	protected override void RegistToObserver()
	{
		SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.RegistObserver(this, OnHeroineGoal, PlayMng.Event.HeroineGoal);
		SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.RegistObserver(this, OnReleasedGame, PlayMng.Event.ReleasedGame);
	}

	protected override void DeregistFromObserver()
	{
		if(SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance != null)
		{
			SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.DeregistObserver(this, PlayMng.Event.HeroineGoal);
			SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.DeregistObserver(this, PlayMng.Event.ReleasedGame);
		}
	}

#endregion
	
#region Observer Method

	private void OnHeroineGoal(System.Object result)
	{
		if(isExitButton == true)
		{
			gameObject.SetActive(false);
		}
	}

	private void OnReleasedGame(System.Object result)
	{
		// Acts only for the button that was pressed, as every retry and exit button receives
		// ReleasedGame.
		if(click == false) return;

		if(isExitButton == true)
		{
			SingletonSubjectMonoBehaviour<GameSceneMng, GameSceneMng.Event>.Instance.ChangeScene(SCENESTATE.MAIN, true);
		}
		else
		{
			SingletonSubjectMonoBehaviour<GameSceneMng, GameSceneMng.Event>.Instance.ChangeScene(SCENESTATE.RACE_LOADING, true);
		}
	}

#endregion
	
#region MonoBehaviour Event

	private void OnClick()
	{
		click = true;

		// Retry shows an interstitial and ends the game once it closes; exit skips the ad.
		if(isExitButton == false)
		{
			GoogleAdsMng.Instance.ShowInterstitial(InterstitialAdClosed);
		}
		else
		{
			InterstitialAdClosed();
		}
	}
	
	private void InterstitialAdClosed()
	{
		// After the goal the race is ended, otherwise it is given up; both fade out over
		// fadeOutTime.
		if(SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.isHeroineGoalin == true)
		{
			SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.EndGame(fadeOutTime);
		}
		else
		{
			SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.GiveupGame(fadeOutTime);
		}
	}

	private void Update()
	{
		if(isExitButton == true)
		{
			if(Input.GetKeyUp(KeyCode.Escape))
			{
				// Escape works only on the exit button and only while the game is still running,
				// which stops a second EndGame.
				if(SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.isEndGame == false)
				{
					click = true;
					SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.EndGame(fadeOutTime);

				}
			}
		}
	}
	
#endregion
}
