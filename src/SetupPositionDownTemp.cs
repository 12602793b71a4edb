using UnityEngine;

public class SetupPositionDownTemp : MonoBehaviour {

    public SetupPositionDownTemp() {
    }

	// Use this for initialization
	void Start () {
        // Parks the object one screen height below its parent's origin, measured when Start runs.
        gameObject.transform.localPosition = new Vector3(0, -Screen.height, 0);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

}
