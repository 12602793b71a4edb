using UnityEngine;

public class PaintObstacle : MonoBehaviour
{
#region Public Field
	
	public Texture2D texture = null;

#endregion
	
#region MonoBehaviour Event

	/// <summary>
	/// Stretches the texture over the whole screen every GUI pass while one is set.
	/// </summary>
	private void OnGUI()
	{
		if(texture != null)
		{
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), texture);
		}
	}

#endregion
}
