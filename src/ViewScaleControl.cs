using UnityEngine;

public class ViewScaleControl : MonoBehaviour 
{
	public float sizeScale = 1.0f;
	// Use this for initialization
	void Start () 
	{
		// Scales only when the aspect ratio is no wider than 4:3 or no wider than 3:2, which
		// together means at most 3:2.
		if( (float)Screen.width/(float)Screen.height -((float)4/(float)3) <= float.Epsilon || 
			(float)Screen.width/(float)Screen.height -((float)3/(float)2) <= float.Epsilon )
		{
			transform.localScale*=sizeScale;
		}
	}
}
