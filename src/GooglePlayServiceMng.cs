using UnityEngine;
using System.Collections;

/// <summary>
/// The game's wrapper of the Google Play games services (sign-in for achievements). The service is
/// outside the project, so signing in does nothing and the player stays signed out.
/// </summary>
public class GooglePlayServiceMng : SingletonMonoBehaviour<GooglePlayServiceMng>
{
    /// <summary>
    /// Signs the player in, so achievements can be reported and shown.
    /// </summary>
    public void Init()
    {
    }
}
