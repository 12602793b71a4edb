using UnityEngine;

public class TileMaskObject : ObserverComponent
{
#region Proeprty

	protected MapMng mapMng { get; set; }
	protected Material materialMask { get; set; }
	#endregion

}
