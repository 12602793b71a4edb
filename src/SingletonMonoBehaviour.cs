using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Standard Singleton pattern MonoBehaviour
/// T must be a class with a parameterless constructor.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour
    where T : class, new()
{
	/// <summary>
	/// A weak reference does not keep the component alive on its own.
	/// </summary>
	protected static WeakReference instance = null;
    public  bool                   needUpdate = true;
    protected static readonly object syncRoot = new UnityEngine.Object();

    public static T Instance
	{
		get
		{
            lock (syncRoot)
            {
                return instance != null ? instance.Target as T : null;
            }
        }

        set
        {
            lock (syncRoot)
            {
                // A second live instance is rejected with an error and the first stays registered;
                // assigning null always goes through.
                if (instance != null && instance.Target != null && value != null)
                {
                    Debug.LogError("Must created only one " + instance.Target.GetType().ToString() + " object");
                    return;
                }

                instance = new WeakReference(value);
            }
        }
	}

    protected virtual void Awake()
    {
        Instance = this as T;
    }

    protected virtual IEnumerator Start()
    {
        // With needUpdate false the component disables itself, so Update is not called.
        enabled = needUpdate;
        yield return null;
    }

    protected virtual void OnDestroy()
    {
        // Only the registered object clears the slot, so destroying a rejected duplicate leaves
        // the original in place.
        if (instance != null && ReferenceEquals(instance.Target, this))
            instance = null;
    }
}
