using UnityEngine;

/// <summary>
/// Marker component with no behaviour, used only in the editor.
/// </summary>
public class EditorObject : MonoBehaviour {

}
