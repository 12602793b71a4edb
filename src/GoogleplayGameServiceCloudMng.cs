using UnityEngine;
using System.Collections;

/// <summary>
/// The game's wrapper of the Google Play games cloud save. The main menu (comGetMyInfo) waits while
/// the load is Idle. The cloud service is outside the project, so the load is skipped at once.
/// </summary>
public class GoogleplayGameServiceCloudMng : MonoBehaviour
{
    public enum StateLoadCloud
    {
        Idle,
        Skip,
    }

    public static StateLoadCloud loadedComplete = StateLoadCloud.Idle;

    void Start()
    {
        loadedComplete = StateLoadCloud.Skip;
    }
}
