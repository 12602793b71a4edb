using System;
using UnityEngine;
using System.Collections;

public abstract class GP_Parser
{
	public System.Object m_Object;
	
    /// <summary>
    /// Returns an IEnumerator so a subclass can spread the import over several frames when it runs
    /// as a coroutine.
    /// </summary>
    public abstract IEnumerator Import( string strName );
	
    public abstract void Destroy();
}
