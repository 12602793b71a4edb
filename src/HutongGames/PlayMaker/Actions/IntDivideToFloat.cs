namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Divides two ints as floats, e.g. 7 and 2 give 3.5 rather than 3.
	/// </summary>
	[ActionCategory("Custom")]
    [Tooltip("Divide int and store to float.")]
	public class IntDivideToFloat : FsmStateAction 
    {
        public FsmInt val1;
        public FsmInt val2;

        [RequiredField]
        [UIHint(UIHint.Variable)]
        public FsmFloat store;

        public bool everyFrame;

        public override void Reset()
        {
            val1 = null;
            val2 = null;
            store = null;
            everyFrame = false;
        }

        public override void OnEnter()
        {
            Divide();
            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            Divide();
        }

        private void Divide()
        {
            // A missing operand counts as 0.
            var v1 = val1 != null ? val1.Value : 0;
            var v2 = val2 != null ? val2.Value : 0;
            // A zero divisor stores 0 instead of infinity or NaN.
            store.Value = (v2 != 0) ? (float)v1 / (float)v2 : 0.0f;
        }
	}
}
