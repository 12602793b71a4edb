using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Stores the map's maximum vertical move value as its top position.
	/// </summary>
	[ActionCategory("Custom")]
    [Tooltip("Get top position of map.")]
	public class GetMapTop : FsmStateAction 
    {
        public FsmFloat store;

        public override void Reset()
        {
            store = null;
        }

        public override void OnEnter()
        {
            Enter();
            Finish();
        }

        private void Enter()
        {
            // Read once on entry; later changes to the map are not picked up.
            store.Value = MapMng.Instance.maxVerticalMove;
        }
	}
}
