using UnityEngine;

public class BackgroundRepeatObject : BackgroundObject
{
	protected override Vector3 CalcPos( Vector3 pos )
	{
		// X scrolls by the distance moved from startPos times scrollSpeed; 0.5 gives half-speed
		// parallax.
		return new Vector3( startOffset + ( startPos - pos.x ) * scrollSpeed, 0, 0 );
	}
}
