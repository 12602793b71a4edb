using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Custom")]
    [Tooltip("Set NGUI Sprite Size.")]
    public class SetNGUISpriteSize : FsmStateAction
    {
        public FsmOwnerDefault gameObject;
        public FsmFloat w;
        public FsmFloat h;
        public bool everyFrame;

        public override void Reset()
        {
            this.gameObject = null;
            this.w = null;
            this.h = null;
            this.everyFrame = false;
        }

        public override void OnEnter()
        {
            SetSize();
            if (everyFrame == false)
                Finish();
        }

        public override void OnUpdate()
        {
            SetSize();
        }

        void SetSize()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(this.gameObject);
            if (go != null)
            {
                var sc = go.GetComponent<UISprite>();
                if (sc != null)
                {
                    // A null or non-positive value leaves that side unchanged, so one side can be
                    // set alone. Values are cut towards zero: 12.9 becomes 12.
                    if (w != null && w.Value > 0)
                        sc.width = (int)w.Value;
                    if (h != null && h.Value > 0)
                        sc.height = (int)h.Value;
                }
            }
        }
    }
}
