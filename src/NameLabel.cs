using UnityEngine;

/// <summary>
/// Holds a camera, a color and a name for a name tag; it has no behavior of its own.
/// </summary>
public class NameLabel : MonoBehaviour 
{
	public Camera cam;						/**< UI camera for convert position. */
	public Color color = Color.white;		/**< Font color. */
	public string charName = string.Empty;	/**< Character name. */

	#region MonoBehaviour Method

	private void Awake()
	{
	}

	private void OnDestroy()
	{
	}

	#endregion // MonoBehaviour Method
}
