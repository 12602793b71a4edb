using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Writes the width and height of the owner's UILabel bounds into optional float variables.
	/// </summary>
	[ActionCategory("Custom")]
    [Tooltip("Get UILabel printed size.")]
	public class GetNGUILabelPrintedSize : FsmStateAction 
    {
        public FsmOwnerDefault label;

        [UIHint(UIHint.Variable)]
        public FsmFloat w;

        [UIHint(UIHint.Variable)]
        public FsmFloat h;

        public override void Reset()
        {
            label = null;
            w = null;
            h = null;
        }

        public override void OnEnter()
        {
            GetSize();
            Finish();
        }

        public override void OnUpdate()
        {
            GetSize();
        }

        private void GetSize()
        {
            var go = Fsm.GetOwnerDefaultTarget(label);
            if (go != null)
            {
                var uilabel = go.GetComponent<UILabel>();
                if (uilabel != null)
                {
                    var bounds = uilabel.CalculateBounds();
                    // The cast drops the bounds' z size; only x and y are used.
                    var size = (Vector2)bounds.size;
                    // Either output may be left unset; a null variable is skipped rather than
                    // written.
                    if (w != null)
                    {
                        w.Value = size.x;
                    }

                    if (h != null)
                    {
                        h.Value = size.y;
                    }
                }
            }
        }
	}
}
