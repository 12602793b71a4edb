using UnityEngine;

public class ErrorMessagePopup : ObserverComponent
{
	public GameObject root;
	public UILabel label;
	
	protected override void RegistToObserver() {
		SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.RegistObserver(this, OnErrorMessage, PlayMng.Event.ErrorMessage);
	}
	
	protected override void DeregistFromObserver() {
		if (SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance != null) {
			SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.DeregistObserver(this, PlayMng.Event.ErrorMessage);
		}
	}
	
	private void OnErrorMessage(object result) {
		root.SetActive(true);
		
		// The event payload must be a string or the cast throws.
		string message = (string)result;
		if (label != null) {
			label.text = message;
		}
	}
	/// <summary>
	/// Hides the popup; the label text is kept until the next message.
	/// </summary>
	private void OnOkButton() {
		root.SetActive(false);
	}
}
