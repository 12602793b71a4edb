using UnityEngine;

public class ScrollingEquipParts : MonoBehaviour {
	public UIScrollView scrollView;
	public float speedScale = 3.0f;

	Transform trs;
	
	bool bScrolling;
	float deltaScrolling;

	Vector3 vEquipPos;
	Vector3 vCurrPos;

	/// <summary>
	/// Resets the scroll view offset and any running SpringPanel. It then lerps this transform from
	/// its start x to start x plus vDest.x, with y and z set to 0.
	/// </summary>
	public void StartScroll(Vector3 vDest) {
		bScrolling 							= true;
		deltaScrolling 						= 0.0f;
		DestroyImmediate(scrollView.GetComponent<SpringPanel>());
		scrollView.transform.localPosition 	= Vector3.zero;
		scrollView.panel.clipOffset 		= Vector2.zero;

		trs.localPosition 					= vCurrPos;
		vEquipPos.Set(trs.localPosition.x + vDest.x, 0.0f, 0.0f);
	}

	// Use this for initialization
	void Start () {
		trs 				= transform;
		
		bScrolling 			= false;
		deltaScrolling 		= 0.0f;

		vEquipPos 			= Vector3.zero;
		vCurrPos 			= Vector3.zero;

		vCurrPos.Set(trs.localPosition.x, 0.0f, 0.0f);
	}
	
	void UpdateScrollingEquipCard() {
		if (bScrolling) {
			// With speedScale 3 the move takes about a third of a second.
			deltaScrolling 			+= Time.deltaTime*speedScale;

			if (deltaScrolling >= 1.0f) {
				deltaScrolling = 1.0f;
			}
			
			if (deltaScrolling >= 1.0f) {
				trs.localPosition 			= vEquipPos;
				deltaScrolling 				= 0.0f;

				bScrolling 					= false;
				// Clamping stays on once the scroll has finished.
				scrollView.restrictWithinPanel = true;
					
			} else {
				trs.localPosition 				= Vector3.Lerp(vCurrPos, vEquipPos, deltaScrolling);

			}

		}
	}
	
	// Update is called once per frame
	void Update () {
		UpdateScrollingEquipCard();
	}
}
