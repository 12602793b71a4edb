using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Custom")]
    [Tooltip("Set NGUI Widget Color.")]
    public class SetNGUIColor : FsmStateAction
    {
        public FsmOwnerDefault gameObject;
        public FsmColor color;

        public override void Reset()
        {
            this.gameObject = null;
            this.color = null;
        }

        public override void OnEnter()
        {
            SetColor();
            Finish();
        }

        public override void OnUpdate()
        {
            SetColor();
        }

        /// <summary>
        /// Runs again every frame only while the action stays unfinished.
        /// </summary>
        void SetColor()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(this.gameObject);
            if (go != null)
            {
                var sc = go.GetComponent<UIWidget>();
                if (sc != null)
                {
                    sc.color = color.Value;
                }
            }
        }
    }
}
