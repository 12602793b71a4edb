using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Stores the checked state of a UIToggle on the owner.
	/// </summary>
	[ActionCategory("Custom")]
    [Tooltip("Get UIToggle status.")]
	public class GetUIToggleStatus : FsmStateAction 
    {
        public FsmOwnerDefault gameObject;

        [UIHint(UIHint.Variable)]
        public FsmBool status;

        public bool everyFrame;

        public override void Reset()
        {
            gameObject = null;
            status = null;
            everyFrame = false;
        }

        public override void OnEnter()
        {
            GetStatus();
            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            GetStatus();
        }

        private void GetStatus()
        {
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go != null)
            {
                var ui = go.GetComponent<UIToggle>();
                // A missing UIToggle reads as false; a missing owner leaves status unchanged.
                status.Value = false;
                if (ui != null)
                {
                    status.Value = ui.value;
                }
            }
        }
	}
}
