using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One theme of stages; element i of listStagePosition matches element i of listStageState.
/// </summary>
public class comThemeStageList : MonoBehaviour {
	/// <summary>
	/// One-based number of this theme's first stage.
	/// </summary>
	public int nStartStageNum = 0;
	[SerializeField] public Transform trsBezierRoot;
	[SerializeField] public List<Vector3> listStagePosition = new List<Vector3>();
	[SerializeField] public List<comStageInfoState> listStageState = new List<comStageInfoState>();
}
