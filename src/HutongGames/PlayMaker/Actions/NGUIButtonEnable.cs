using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Turns the owner's UIButton on; it never disables.
	/// </summary>
	[ActionCategory("Custom")]
    [Tooltip("Set enabled NGUI button.")]
	public class NGUIButtonEnable : FsmStateAction 
    {
        public FsmOwnerDefault gameObject;
        public override void Reset()
        {
            gameObject = null;
        }

        public override void OnEnter()
        {
            SetEnabled();
            Finish();
        }

        private void SetEnabled()
        {
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go != null)
            {
                var btn = go.GetComponent<UIButton>();
                if (btn != null)
                {
                    btn.isEnabled = true;
                }
            }
        }
	}
}
