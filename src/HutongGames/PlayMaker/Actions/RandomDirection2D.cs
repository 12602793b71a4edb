using UnityEngine;
using System;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Custom")]
    [Tooltip("Calc random direction in 2d space")]
    public class RandomDirection2D : FsmStateAction
    {
        public FsmFloat minAngle;
        public FsmFloat maxAngle;
        [RequiredField]
        [UIHint(UIHint.Variable)]
        public FsmVector3 store;

        public override void Reset()
        {
            minAngle = null;
            maxAngle = null;
            store = null;
        }

        public override void OnEnter()
        {
            Calc();
            Finish();
        }

        public override void OnUpdate()
        {
            Calc();
        }

        /// <summary>
        /// Each call picks a new angle between minAngle and maxAngle, in degrees. Example: 0 gives
        /// (0, 1, 0), 90 gives (1, 0, 0) and -90 gives (-1, 0, 0). Z is always 0.
        /// </summary>
        void Calc()
        {
            float randAngle = UnityEngine.Random.Range(minAngle.Value, maxAngle.Value) * Mathf.Deg2Rad;
            store.Value = new Vector3(Mathf.Sin(randAngle), Mathf.Cos(randAngle), 0);
        }
    }
}
