using System;
using UnityEngine;

[System.Serializable]
public class GameEntry : ScriptableObject
{
	[HideInInspector]
	[SerializeField]
	public UnityEngine.Object _object ;
	
    [SerializeField]
    [HideInInspector]
    public Texture _icon  ;

	/// <summary>
	/// HideAndDontSave keeps entries out of the hierarchy and out of saved scenes. SetHideFlags can
	/// replace it.
	/// </summary>
	void OnEnable()
	{
		hideFlags = HideFlags.HideAndDontSave;
	}
	
	public virtual void Initialize()
	{
	
	}
	
	public void SetHideFlags( HideFlags flag)
	{
		hideFlags = flag;
	}
	
	/// <summary>
	/// The default draws nothing. ListBox passes the row rect and the row index as _count.
	/// </summary>
	public virtual void Draw( float _x, float _y, float _w, float _h, int _count )
	{
	
	}
	
	public virtual GameDataHeader GetGameDataHead()
	{
		return null;
	}
}
