using UnityEngine;

/// <summary>
/// Base for trigger components; records the last object that touched the trigger.
/// </summary>
public class PlayMakerTrigger2D : MonoBehaviour
{
    public GameObject collidedGameObject { get; protected set; }
}
