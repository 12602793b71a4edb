using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Writes the sum to a separate variable and leaves the source variable unchanged.
    /// </summary>
    [ActionCategory("Custom")]
    [Tooltip("Adds a value to a Float Variable and set to new Float Variable.")]
    public class FloatAddSet : FsmStateAction
    {
        [RequiredField]
        [UIHint(UIHint.Variable)]
        [Tooltip("The Float variable to add to.")]
        public FsmFloat floatVariable;

        [RequiredField]
        [Tooltip("Amount to add.")]
        public FsmFloat add;

        [RequiredField]
        [UIHint(UIHint.Variable)]
        [Tooltip("The Float variable to set to.")]
        public FsmFloat floatSetVariable;

        public override void Reset()
        {
            floatVariable = null;
            add = null;
            floatSetVariable = null;
        }

        public override void OnEnter()
        {
            DoFloatAddSet();
            Finish();
        }

        public override void OnUpdate()
        {
            DoFloatAddSet();
        }

        void DoFloatAddSet()
        {

            // Example: floatVariable 2.5 plus add 1 sets floatSetVariable to 3.5. Repeating this
            // does not accumulate.
            floatSetVariable.Value = floatVariable.Value + add.Value;
        }
    }
}
