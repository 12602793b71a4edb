using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Stores the fixed delta time in a float variable, updating it every frame.
    /// </summary>
    [ActionCategory("Custom")]
    [Tooltip("Fixed delta time.")]
    public class FixedDeltaTime : FsmStateAction
    {
        [RequiredField]
        [UIHint(UIHint.Variable)]
        public FsmFloat store;
        
        public override void Reset()
        {
            store = null;
        }
        
        public override void OnEnter()
        {
            Store();
        }

        public override void OnUpdate()
        {
            Store();
        }

        void Store()
        {
            store.Value = Time.fixedDeltaTime;
        }
    }
}
