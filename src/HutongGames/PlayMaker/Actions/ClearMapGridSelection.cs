using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Custom")]
	[Tooltip("Clear selected map grid.")]
	public class ClearMapGridSelection : FsmStateAction
	{
        
		public override void Reset()
        {
            
        }

        public override void OnEnter()
        {
            // Clears once and finishes at once; there are no settings, so Reset has nothing to
            // restore.
            ClearSelectedMapGrid();
            Finish();
        }

        public override void OnUpdate()
        {
            ClearSelectedMapGrid();
        }
        
        private void ClearSelectedMapGrid()
        {
            MapMng.Instance.ClearSelectedGrid();
        }

    }
}
