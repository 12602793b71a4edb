using UnityEngine;

/// <summary>
/// One background layer: a strip of pieces (the start piece, the repeat pieces in turn, the end
/// piece) that scrolls against the map camera; CalcPos gives the layer's position for a camera
/// position.
/// </summary>
public abstract class BackgroundObject : MonoBehaviour {
	/// <summary>
	/// Layer x while the camera is at startPos.
	/// </summary>
	[SerializeField]
	protected float startOffset = 0f;
	/// <summary>
	/// Camera x at which the layer stands at startOffset.
	/// </summary>
	[SerializeField]
	protected float startPos = 0f;
	/// <summary>
	/// Layer movement per unit of camera movement; below 1 the layer lags behind, as if far away.
	/// </summary>
	[SerializeField]
	protected float scrollSpeed = 1f;

	/// <summary>
	/// Lays the pieces out from x 0 to the right, each after the previous one by its width, with
	/// their bottoms on the bottom of the view (ortho below the centre). repeatNum repeat pieces go
	/// between the start and the end piece, taking the repeats array in turn.
	/// </summary>
	public void Initiate(float ortho, BackgroundPrefab start, BackgroundPrefab end, BackgroundPrefab[] repeats, int repeatNum) {
		float x = 0f;
		x = AddPiece(start, ortho, x, "start");
		if (repeats != null && repeats.Length > 0) {
			for (int i = 0; i < repeatNum; i++) {
				x = AddPiece(repeats[i % repeats.Length], ortho, x, "repeat" + i);
			}
		}
		AddPiece(end, ortho, x, "end");
	}

	float AddPiece(BackgroundPrefab prefab, float ortho, float x, string name) {
		if (prefab == null) {
			return x;
		}
		GameObject go = BuddyUtil.CreateGameObject(name, transform, true, prefab.gameObject);
		BackgroundPrefab piece = go.GetComponent<BackgroundPrefab>();
		piece.LoadTextures();
		go.transform.localPosition = new Vector3(x + piece.size.x / 2f, piece.size.y / 2f - ortho, 0f);
		return x + piece.size.x;
	}

	public void OnHeroineMoved(Vector3 pos) {
		transform.localPosition = CalcPos(pos);
	}

	protected abstract Vector3 CalcPos(Vector3 pos);
}
