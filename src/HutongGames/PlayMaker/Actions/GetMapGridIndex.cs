using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Converts an x position to a grid index through MapMng.
	/// </summary>
	[ActionCategory("Custom")]
    [Tooltip("Get index in map grid.")]
	public class GetMapGridIndex : FsmStateAction 
    {
        [UIHint(UIHint.Variable)]
        public FsmFloat xPosition;

        [UIHint(UIHint.Variable)]
        [RequiredField]
        public FsmInt index;

        public override void Reset()
        {
        }

        public override void OnEnter()
        {
            GetGridIndex();
            // Finish runs right after entering, so the OnUpdate path only matters if the state
            // keeps updating.
            Finish();
        }

        public override void OnUpdate()
        {
            GetGridIndex();
        }

        private void GetGridIndex()
        {
            index.Value = MapMng.Instance.GetGridIndex(xPosition.Value);
        }
	}
}
