using UnityEngine;

public class BackgroundRepeatVertObject : BackgroundObject
{
	protected override Vector3 CalcPos( Vector3 pos )
	{
		// Like the horizontal version, but y also follows -pos.y at the same scroll speed.
		return new Vector3( startOffset + ( startPos - pos.x ) * scrollSpeed,  -pos.y * scrollSpeed, 0 );
	}
}
