using UnityEngine;

/// <summary>
/// Name tags for every player but the first; the tags follow each player's name dummy.
/// </summary>
public class NameCamera : ObserverComponent 
{
	public Transform uiRoot;
	public UIFont font;
	public int fontSize = 20;
	public Color[] arFontColor = new Color[3];

	protected Transform[] arDummy;
	protected Transform[] arLabel;
	protected int playerNum = 0;

	/// <summary>
	/// Register observer.
	/// </summary>
	protected override void RegistToObserver()
	{
		// Regist observer of "PlayMng init" event of PlayMng.
		PlayMng.Instance.RegistObserver(this, OnGameInitiated, PlayMng.Event.StartReady);

		// Relation regist observer of "PlayMng fixed update" event with observer of "Actor update" event of PlayMng.
		PlayMng.Instance.RegistObserver(this, OnPlayMngFixedUpdated, PlayMng.Event.FixedUpdated);
	}

	/// <summary>
	/// Deregist observer.
	/// </summary>
	protected override void DeregistFromObserver()
	{
		if (PlayMng.Instance != null)
		{
			// Deregist observer of "PlayMng init" event of PlayMng.
			PlayMng.Instance.DeregistObserver(this, PlayMng.Event.StartReady);

			// Deregist observer of "Actor update" event of PlayMng.
			PlayMng.Instance.DeregistObserver(this, PlayMng.Event.FixedUpdated);
		}
	}

	protected virtual void OnGameInitiated(object result)
	{
		Character[] arPlayer = PlayMng.Instance.players;
		if (arPlayer != null && arPlayer.Length > 1)
		{
			// Element 0 is skipped, so label i belongs to player i + 1.
			playerNum = arPlayer.Length - 1;
			arDummy = new Transform[playerNum];		// Except first player.
			arLabel = new Transform[playerNum];		// Except first player.
			for (int i = 0; i < playerNum; ++i)
			{
				Transform dummy = arPlayer[i + 1].source.nameDummy;
				GameObject labelObj = BuddyUtil.CreateGameObject("player_" + i + "_name_label", uiRoot, true, null, gameObject.layer, null, false);
				UILabel label = labelObj.AddComponent<UILabel>();
				label.bitmapFont = font;
				label.text = arPlayer[i + 1].playerData.name;
				label.width = label.height = fontSize * 10;
				label.fontSize = fontSize;
				// With the default three colors, more than four players would overrun arFontColor.
				label.color = arFontColor[i];
				label.effectStyle = UILabel.Effect.Outline;
				label.effectColor = Color.black;
				label.effectDistance = new Vector2(2, 2);

				arLabel[i] = label.transform;
				// Scaled by the map's ortho value so the text size follows the map camera.
				arLabel[i].localScale = new Vector3(MapMng.Instance.ortho, MapMng.Instance.ortho, 1f);
				arDummy[i] = dummy;
			}

			// Positioning player name label.
			for (int i = 0; i < playerNum; ++i)
			{
				// Parked far off screen until the first fixed update moves the tags onto their
				// dummies.
				arLabel[i].localPosition = new Vector3(0, -999999, 0);
			}
		}
	}

	protected virtual void OnPlayMngFixedUpdated(object result)
	{
		if (arLabel != null)
		{
			for (int i = 0; i < arLabel.Length; ++i)
			{
				Vector3 pos = arDummy[i].position;
				// z is flattened to 0 so the tags stay on the UI plane.
				pos.z = 0f;
				arLabel[i].position = pos;
			}
		}
	}

	private void OnDestroy()
	{
		playerNum = 0;
		if (arLabel != null)
		{
			for (int i = 0; i < arLabel.Length; ++i)
			{
				arLabel[i] = null;
			}
			arLabel = null;
		}
		if (arDummy != null)
		{
			for (int i = 0; i < arDummy.Length; ++i)
			{
				arDummy[i] = null;
			}
			arDummy = null;
		}
	}
}
