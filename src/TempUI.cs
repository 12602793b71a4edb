using System.Collections;
using UnityEngine;

/// <summary>
/// Singleton that holds references to the finish label and the skill UI.
/// </summary>
public class TempUI : SingletonMonoBehaviour<TempUI>
{
    public GameObject finishLabel;
    public UISprite skillGuage;
    public UIButton skillButton;

    protected override IEnumerator Start()
    {
        // Runs the base singleton's Start.
        yield return base.Start();
    }

    private void ShowFinishLabel()
    {
        finishLabel.SetActive(true);
    }

    public void SetSkillGuage(float val)
    {
        skillGuage.fillAmount = val;
    }

    public void SetSkillButtonEnabled(bool isEnabled)
    {
        skillButton.isEnabled = isEnabled;
    }
}
