using UnityEngine;

public class StoryModeResultWindow : MonoBehaviour
{
	public GameObject rootObj;
	public UILabel expLabel;
	public UILabel coinLabel;
	public UILabel missionLabel;
	public GameObject homeButton;
	public GameObject retryButton;

	public void Close()
	{
		rootObj.SetActive(false);
		collider.enabled = false;
	}

	/// <summary>
	/// `retry` controls both the home and retry buttons together.
	/// </summary>
	public void Open(Vector3 pos, int exp, int coin, string mission, bool retry)
	{
		homeButton.SetActive(retry);
		retryButton.SetActive(retry);
		expLabel.text = exp.ToString();
		coinLabel.text = coin.ToString();
		missionLabel.text = mission;
		rootObj.transform.position = pos;
		rootObj.SetActive(true);
		collider.enabled = true;
	}

	/// <summary>
	/// The overloads without arguments leave the exp and coin labels as they were.
	/// </summary>
	public void OpenWithoutButton(int exp, int coin)
	{
		SetLabel(exp, coin);
		OpenWithoutButton();
	}

	public void OpenWithoutButton()
	{
		homeButton.SetActive(false);
		retryButton.SetActive(false);
		rootObj.SetActive(true);
		collider.enabled = true;
	}
	
	public void OpenWithButton(int exp, int coin)
	{
		SetLabel(exp, coin);
		OpenWithButton();
	}
	
	public void OpenWithButton()
	{
		homeButton.SetActive(true);
		retryButton.SetActive(true);
		rootObj.SetActive(true);
		collider.enabled = true;
	}

	private void SetLabel(int exp, int coin)
	{
		expLabel.text = exp.ToString();
		coinLabel.text = coin.ToString();
	}

	/// <summary>
	/// A click anywhere on the window goes to the story scene manager; the collider is only on
	/// between Open and Close.
	/// </summary>
	private void OnClick()
	{
		StoryModeSceneMng.GetInstance().OnClickStoryResultWnd();
	}
}
