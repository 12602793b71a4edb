using UnityEngine;

public class CountingCoin : MonoBehaviour {

	// Use this for initialization
	void Start () {
		int num = 0;
		// Collects every object tagged COIN_JAKE when the scene starts.
		GameObject[] arr_Coin = GameObject.FindGameObjectsWithTag("COIN_JAKE");
	}
	
	// Update is called once per frame
	void Update () {
	
	}

}
