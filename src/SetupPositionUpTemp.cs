using UnityEngine;

public class SetupPositionUpTemp : MonoBehaviour {

    public SetupPositionUpTemp() {
    }
	// Use this for initialization
	void Start () {
        // Parks the object one screen height above its parent's origin.
        gameObject.transform.localPosition = new Vector3(0, Screen.height, 0);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
