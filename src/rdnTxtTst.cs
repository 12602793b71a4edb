using UnityEngine;

public class rdnTxtTst : MonoBehaviour {
	
	public RenderTexture rndTxt;
	public Material mat;

	void Start () {
		Debug.Log ("rdnTxtTst Start() ");
		mat = new Material (Shader.Find("Custom/DrawPinkAllOver"));
		Debug.Log (mat);
	}
	
	/// <summary>
	/// Saves the active target, draws a full-target quad into rndTxt once per material pass,
	/// restores the target, then draws rndTxt over the whole screen.
	/// </summary>
	void OnPostRender () {
		RenderTexture temp = RenderTexture.active;
		RenderTexture.active = rndTxt;
		GL.PushMatrix();
		// The ortho projection maps 0..1 to the target, so the corners (0,0) to (1,1) cover all of
		// rndTxt.
		GL.LoadOrtho(); // Note: z value of vertices don't make a difference because we are using ortho projection
		mat.SetTexture (0, rndTxt); 
		
		for (int i = 0; i < mat.passCount; ++i)
		{
			Debug.Log("Pass " + i);
			mat.SetPass(i);
			GL.Begin(GL.QUADS);
			GL.Vertex3(0f, 0f, 0.1f);
			GL.Vertex3(1f, 0f, 0.1f);
			GL.Vertex3(1f, 1f, 0.1f);
			GL.Vertex3(0f, 1f, 0.1f);
			GL.End();
		}

		GL.PopMatrix();
		// Restoring before DrawTexture sends the final draw to the previous target rather than
		// into rndTxt.
		RenderTexture.active = temp;
		
		
		Graphics.DrawTexture (new Rect (0f, 0f, (float)Screen.width, (float)Screen.height), rndTxt);
	}//end: OnPostRender ()
}//end: rdnTxtTst
