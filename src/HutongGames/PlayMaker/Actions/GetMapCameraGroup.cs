using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Copies the map manager's camera group into store once on entry.
	/// </summary>
	[ActionCategory("Custom")]
	public class GetMapCameraGroup : FsmStateAction 
    {
        public FsmGameObject store;

        public override void Reset()
        {
            store = null;
        }

        public override void OnEnter()
        {
            GetCamera();
            Finish();
        }

        private void GetCamera()
        {
            // Needs the MapMng singleton to exist when the state is entered.
            store.Value = MapMng.Instance.groupCamera;
        }
	}
}
