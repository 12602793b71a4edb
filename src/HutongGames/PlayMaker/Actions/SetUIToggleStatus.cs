using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Custom")]
    [Tooltip("Set toggle UIToggle of NGUI.")]
    public class SetUIToggleStatus : FsmStateAction
    {
        public FsmOwnerDefault gameObject;
        public FsmBool status;
        public bool everyFrame;

        public override void Reset()
        {
            this.gameObject = null;
            this.status = null;
            this.everyFrame = false;
        }

        public override void OnEnter()
        {
            SetStatus();
            if (everyFrame == false)
                Finish();
        }

        public override void OnUpdate()
        {
            SetStatus();
        }

        void SetStatus()
        {
            // If no status variable is set, the toggle is unchecked.
            bool status = false;
            if (this.status != null)
                status = this.status.Value;

            GameObject go = Fsm.GetOwnerDefaultTarget(this.gameObject);
            if (go != null)
            {
                var sc = go.GetComponent<UIToggle>();
                if (sc != null)
                    sc.value = status;
            }
        }
    }
}
