using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Jumps an NGUI panel straight to pos on one axis.
	/// </summary>
	[ActionCategory("Custom")]
    [Tooltip("Set NGUIScrollView position.")]
	public class NGUISetScrollViewPosition : FsmStateAction 
    {
        public FsmOwnerDefault gameObject;
        public bool isY;
        public FsmFloat pos;
        public override void Reset()
        {
            gameObject = null;
            isY = false;
            pos = null;
        }

        public override void OnEnter()
        {
            SetPos();
            Finish();
        }

        public override void OnUpdate()
        {
            SetPos();
        }

        private void SetPos()
        {
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go != null)
            {
                // UIPanel is used without a null check.
                var pl = go.GetComponent<UIPanel>();
                var sp = go.GetComponent<SpringPanel>();
                var localPos = pl.transform.localPosition;
                var offset = pl.clipOffset;
                if (isY)
                {
                    localPos.y = pos.Value;
                    // Offset is the negated position so the clipped region stays fixed on screen.
                    offset.y = -pos.Value;
                }
                else
                {
                    localPos.x = pos.Value;
                    offset.x = -pos.Value;
                }

                pl.transform.localPosition = localPos;
                pl.clipOffset = offset;
                if (sp != null)
                {
                    // Retargeting the spring panel keeps it from springing back to its old target.
                    sp.target = localPos;
                }
            }
        }
	}
}
