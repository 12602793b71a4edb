namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Sets intSetVariable to intVariable plus add, leaving intVariable unchanged.
	/// </summary>
	[ActionCategory("Custom")]
    [Tooltip("Adds a value to a Int Variable and set to new Int Variable.")]
	public class IntAddSet : FsmStateAction 
    {
        [UIHint(UIHint.Variable)]
        [RequiredField]
        [Tooltip("The Float variable to add to.")]
        public FsmInt intVariable;

        [RequiredField]
        [Tooltip("Amount to add.")]
        public FsmInt add;

        [UIHint(UIHint.Variable)]
        [RequiredField]
        [Tooltip("The Int variable to set to.")]
        public FsmInt intSetVariable;

        public override void Reset()
        {
            intVariable = null;
            add = null;
            intSetVariable = null;
        }

        public override void OnEnter()
        {
            DoIntAddSet();
            Finish();
        }

        public override void OnUpdate()
        {
            DoIntAddSet();
        }

        private void DoIntAddSet()
        {
            // Plain int addition; results past int range wrap around without error.
            intSetVariable.Value = intVariable.Value + add.Value;
        }
	}
}
