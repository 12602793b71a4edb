using UnityEngine;

/// <summary>
/// Shows the retired popup and the quit button when PlayMng raises RetireHeroine.
/// </summary>
public class RetiredPopup : ObserverComponent
{
    public GameObject root;
    public GameObject quitButton;

    #region implementation of ObserverComponent

    protected override void RegistToObserver()
    {
        PlayMng.Instance.RegistObserver(this, OnHeroineRetired, PlayMng.Event.RetireHeroine);
    }

    protected override void DeregistFromObserver()
    {
        // PlayMng may already be gone at teardown, so the null check guards deregistration.
        if (PlayMng.Instance != null)
        {
            PlayMng.Instance.DeregistObserver(this, PlayMng.Event.RetireHeroine);
        }
    }

    #endregion

    private void OnHeroineRetired(object result)
    {
        // activate root objet to show retired popup
        root.SetActive(true);
        quitButton.SetActive(true);
    }
}
