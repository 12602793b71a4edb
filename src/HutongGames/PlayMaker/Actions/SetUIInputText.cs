using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Custom")]
    [Tooltip("Set text UIInput of NGUI.")]
    public class SetUIInputText : FsmStateAction
    {
        public FsmOwnerDefault gameObject;
        public FsmString text;
        public bool everyFrame;

        public override void Reset()
        {
            this.gameObject = null;
            this.text = null;
            this.everyFrame = false;
        }

        public override void OnEnter()
        {
            SetText();
            if (everyFrame == false)
                Finish();
        }

        public override void OnUpdate()
        {
            SetText();
        }

        void SetText()
        {
            // If no text variable is set, the input is cleared to an empty string.
            string fontStr = string.Empty;
            if (text != null)
                fontStr = text.Value;

            GameObject go = Fsm.GetOwnerDefaultTarget(this.gameObject);
            if (go != null)
            {
                var sc = go.GetComponent<UIInput>();
                if (sc != null)
                    sc.value = fontStr;
            }
        }
    }
}
