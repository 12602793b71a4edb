using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Scrolls an NGUI panel from its current position to pos over time, after an optional delay.
	/// </summary>
	[ActionCategory("Custom")]
    [Tooltip("Scroll NGUIScrollView position.")]
	public class NGUIScrollViewPosition : FsmStateAction 
    {
        public FsmOwnerDefault gameObject;
        public bool isY;
        public FsmFloat delay;
        public FsmFloat pos;
        public FsmFloat time;
        public FsmEvent finishEvent;

        private bool started;
        private Transform trs;
        private UIPanel panel;
        private float curPos;
        private float startPos;
        private float curTime;
        private bool delayed;

        public override void Reset()
        {
            gameObject = null;
            isY = false;
            delay = null;
            pos = null;
            time = null;
            finishEvent = null;
        }

        public override void OnEnter()
        {
            // Finish is never called; the state stays active until another event leaves it.
            StartScroll();
        }

        public override void OnUpdate()
        {
            if (started)
            {
                // Elapsed time counts the delay first, then restarts at zero for the scroll
                // itself.
                curTime += Time.deltaTime;
                if (!delayed)
                {
                    if (curTime >= delay.Value)
                    {
                        delayed = true;
                        curTime = 0;
                    }
                    else
                    {
                        return;
                    }
                }

                // Clamping curTime to time makes the last step land exactly on pos.
                if (curTime >= time.Value)
                {
                    curTime = time.Value;
                    started = false;
                    if (finishEvent != null)
                    {
                        Fsm.Event(finishEvent);
                    }
                }

                // Linear; e.g. start 0, pos -200, time 1 at 0.25 s gives -50. A time of 0 jumps
                // straight to pos.
                var ratio = time.Value > 0 ? curTime / time.Value : 1f;
                curPos = (float)(startPos + (pos.Value - startPos) * ratio);
                // After finishing, started is false, so this final set happens only once.
                SetScroll(curPos);
            }
        }

        private void StartScroll()
        {
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go != null)
            {
                trs = go.transform;
                // UIPanel is required; SetScroll uses it without a null check.
                panel = go.GetComponent<UIPanel>();
                if (isY)
                {
                    startPos = trs.localPosition.y;
                }
                else
                {
                    startPos = trs.localPosition.x;
                }
                
                delayed = false;
                curTime = 0;
                started = true;

                // The spring panel is disabled so it does not pull the view back while scrolling.
                var sp = go.GetComponent<SpringPanel>();
                if (sp != null)
                {
                    sp.enabled = false;
                }
            }
        }

        private void SetScroll(float posision)
        {
            var localPos = trs.localPosition;
            var offset = panel.clipOffset;
            if (isY)
            {
                localPos.y = posision;
                // Clip offset moves opposite to the panel so content shifts while the clip area
                // stays put.
                offset.y = -posision;
            }
            else
            {
                localPos.x = posision;
                offset.x = -posision;
            }

            panel.transform.localPosition = localPos;
            panel.clipOffset = offset;
        }
	}
}
