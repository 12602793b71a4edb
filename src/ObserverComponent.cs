using UnityEngine;

public class ObserverComponent : MonoBehaviour
{
    protected bool started = false;

    /// <summary>
    /// Registration is first done in Start, so managers set up in Awake exist by then.
    /// </summary>
    protected virtual void Start() 
    {
        started = true;
        RegistToObserver(); 
    }

    /// <summary>
    /// Skips the first OnEnable, which runs before Start, to avoid registering twice.
    /// </summary>
    protected virtual void OnEnable() 
    { 
        if (started)
        {
            RegistToObserver(); 
        }
    }

    protected virtual void OnDisable() 
    {
        if (started)
        {
            DeregistFromObserver(); 
        }
    }

    protected virtual void RegistToObserver() {}

    protected virtual void DeregistFromObserver() {}
}
