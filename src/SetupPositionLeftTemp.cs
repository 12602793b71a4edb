using UnityEngine;

public class SetupPositionLeftTemp : MonoBehaviour {
    #region COMPONENT_CTOR

    public SetupPositionLeftTemp() {
    }

    #endregion

	//============================================
	//オーバライド
	//============================================
	// Use this for initialization
	void Start () {
        // Parks the object one screen width to the left of its parent's origin; a later resolution
        // change does not move it.
        gameObject.transform.localPosition = new Vector3(-Screen.width, 0, 0);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

}
