using UnityEngine;

public class ArrangeUI : MonoBehaviour {
	
	public Vector2 position;
	public Vector2 bound;
	
	public BoxCollider baseBound;
	public bool fitToScreen = false;
	
	public UIWidget.Pivot pivot = UIWidget.Pivot.Center;
	
	void Awake() {
		if (fitToScreen == false) {
			UpdatePosition();
		} else {
			UpdateSize();
		}
	}
	
	/// <summary>
	/// Places the object relative to an edge or corner of baseBound, or of the screen when it is
	/// unset; bound is this element's size, so it sits inside that edge.
	/// </summary>
	void UpdatePosition() {
		Vector4 boundPos;
		if (baseBound != null) {
			boundPos.x = baseBound.bounds.center.x;
			boundPos.y = baseBound.bounds.center.y;
			boundPos.z = baseBound.bounds.size.x;
			boundPos.w = baseBound.bounds.size.y;
		} else {
			boundPos.x = 0.0f;
			boundPos.y = 0.0f;
			boundPos.z = Screen.width;
			boundPos.w = Screen.height;
		}
		
		Transform tr = transform;
		
		float refX = 0.0f;
		float refBoundX = 0.0f;
		float refScale = 1.0f;
		switch (pivot) {
		case UIWidget.Pivot.TopLeft:
		case UIWidget.Pivot.Left:
		case UIWidget.Pivot.BottomLeft:
			// Left edge of the reference area; for example, with width 800 centred at 0 this gives
			// -400, then half of bound.x is added so the element sits flush.
			refX = boundPos.x - (boundPos.z / 2.0f);
			refBoundX = bound.x / 2.0f;
			
			// Ratio of world to local scale; the final position is multiplied by it.
			refScale = tr.lossyScale.x / tr.localScale.x;
			break;
		case UIWidget.Pivot.TopRight:
		case UIWidget.Pivot.Right:
		case UIWidget.Pivot.BottomRight:
			refX = boundPos.x + (boundPos.z / 2.0f);
			refBoundX = -bound.x / 2.0f;
			
			refScale = tr.lossyScale.x / tr.localScale.x;
			break;
		case UIWidget.Pivot.Top:
		case UIWidget.Pivot.Center:
		case UIWidget.Pivot.Bottom:
			// Centre pivots keep the current coordinate on this axis.
			refX = tr.position.x;
			break;
		}
		
		float refY = 0.0f;
		float refBoundY = 0.0f;
		float refScaleY = 1.0f;
		switch (pivot) {
		case UIWidget.Pivot.TopLeft:
		case UIWidget.Pivot.Top:
		case UIWidget.Pivot.TopRight:
			refY = boundPos.y + (boundPos.w / 2.0f);
			refBoundY = -bound.y / 2.0f;
			
			refScaleY = tr.lossyScale.y / tr.localScale.y;
			break;
		case UIWidget.Pivot.BottomLeft:
		case UIWidget.Pivot.Bottom:
		case UIWidget.Pivot.BottomRight:
			refY = boundPos.y - (boundPos.w / 2.0f);
			refBoundY = bound.y / 2.0f;
			
			refScaleY = tr.lossyScale.y / tr.localScale.y;
			break;
		case UIWidget.Pivot.Left:
		case UIWidget.Pivot.Center:
		case UIWidget.Pivot.Right:
			refY = tr.position.y;
			break;
		}
		
		float x = refX + position.x + refBoundX;
		float y = refY + position.y + refBoundY;
		float z = tr.position.z;
		
		Vector3 vPos = new Vector3(x, y, z);
		vPos.x *= refScale;
		vPos.y *= refScaleY;
		
		tr.position = vPos;
	}
	private void UpdateSize() {
		float width = Screen.width;
		float height = Screen.height;
		
		// bound is read as a fraction of screen pixels here; for example, 0.5 on a 1280-wide
		// screen gives scale 640.
		transform.localScale = new Vector3(width * bound.x, height * bound.y, 1.0f);
	}
}
