using UnityEngine;
using System;

/// <summary>
/// Standard Singleton pattern 
/// T must be a class with a parameterless constructor.
/// </summary>
public class Singleton<T> where T : class, new()
{ 	
	private static T instance = null;
	private static readonly object syncRoot = new UnityEngine.Object();
	public static T Instance
	{
		get
		{
            // Creates the instance lazily on first access; the lock makes concurrent first callers
            // share one object.
            lock(syncRoot) {
				if (instance == null)
				{ 
					instance = new T();
				} 
				return instance;
			}
		}
	}
    
}
