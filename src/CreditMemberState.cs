using UnityEngine;

/// <summary>
/// Holds the labels for one credits entry.
/// </summary>
public class CreditMemberState : MonoBehaviour {

	public UILabel m_labelName;
	public UILabel m_labelJob;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
