using UnityEngine;

/// <summary>
/// Shows the heroine's current place by enabling one of the rank badge objects.
/// </summary>
public class RankingLabel : ObserverComponent 
{
	public GameObject[] arRank;							// 1, 2, 3

	private Transform trs;								// Own transform

	public Camera uiCamera;

	private bool gameReady;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		trs = transform;
	}

	protected override void Start()
	{
		base.Start();

		gameReady = true;
	}

	// Event.

	/// <summary>
	/// Regist observer.
	/// </summary>
	protected override void RegistToObserver()
	{
		// Regist observer of "OnRankChanged" event of PlayMng.
		PlayMng.Instance.RegistObserver(this, OnRankChanged, PlayMng.Event.HeroineRankingChanged);

		// Regist observer of "OnHeroineGoalIn" event of PlayMng.
		PlayMng.Instance.RegistObserver(this, OnHeroineGoalIn, PlayMng.Event.HeroineGoal);
		PlayMng.Instance.RegistObserver(this, OnHeroineGoalIn, PlayMng.Event.RetireHeroine);
	}

	/// <summary>
	/// Deregist observer.
	/// </summary>
	protected override void DeregistFromObserver()
	{
		if (PlayMng.Instance != null)
		{
			// Deregist observer of "OnRankChanged" event of PlayMng.
			PlayMng.Instance.DeregistObserver(this, PlayMng.Event.HeroineRankingChanged);

			// Deregist observer of "OnHeroineGoalIn" event of PlayMng.
			PlayMng.Instance.DeregistObserver(this, PlayMng.Event.HeroineGoal);
			PlayMng.Instance.DeregistObserver(this, PlayMng.Event.RetireHeroine);
		}
	}

	// Methods.

	void UpdatePosition()
	{
		// Maps the minimap rank dummy through screen space into UI world space.
		Vector3 pos = MinimapMng.Instance.camera.WorldToScreenPoint(MinimapMng.Instance.rankDummy.position);
		Vector3 posToWorld = uiCamera.ScreenToWorldPoint(pos);
		posToWorld.z = 0f;
		trs.position = posToWorld;
	}

	/// <summary>
	/// Rank changed event handler.
	/// </summary>
	/// <param name="result">Result.</param>
	void OnRankChanged(object result)
	{
		// The result is a 1-based rank: rank 1 shows arRank[0].
		int rank = (int)result;
		if (arRank != null)
		{
			// An out-of-range rank is logged and the current badge stays on.
			if (rank < 1 || rank > arRank.Length)
			{
				Debug.LogError("Invalid rank number: " + rank);
				return;
			}

			arRank[rank - 1].SetActive(true);
			for (int i = 0; i < arRank.Length; ++i)
			{
				if (i == rank - 1)
				{
					continue;
				}
				arRank[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Heroine Goal event handler.
	/// </summary>
	/// <param name="result">Result.</param>
	void OnHeroineGoalIn(object result)
	{
		gameObject.SetActive(false);
	}

	private void OnDestroy()
	{
		trs = null;
	}
}
