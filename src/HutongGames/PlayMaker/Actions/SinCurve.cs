using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Custom")]
    [Tooltip("Sin curve animation.")]
    public class SinCurve : FsmStateAction
    {
        public FsmFloat angle;
        public bool everyFrame;

        [RequiredField]
        [UIHint(UIHint.Variable)]
        public FsmFloat store;

        public override void Reset()
        {
            this.angle = null;
            this.everyFrame = false;
            this.store = null;
        }

        public override void OnEnter()
        {
            Sin();
            if (everyFrame == false)
                Finish();
        }

        public override void OnUpdate()
        {
            Sin();
        }

        void Sin()
        {
            // Example: 30 becomes about 0.5236 rad, and the sine is 0.5.
            float real_radian = angle.Value * Mathf.Deg2Rad;
            float sine = Mathf.Sin(real_radian);

            store.Value = sine;
        }
    }
}
