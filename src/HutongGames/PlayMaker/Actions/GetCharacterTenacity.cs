using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Stores the base tenacity from source data and a rate derived from the controller's tenacity.
    /// </summary>
    [ActionCategory("Custom")]
    [Tooltip("Get character's tenacity property value.")]
    public class GetCharacterTenacity : FsmStateAction
    {
        [RequiredField]
        public FsmOwnerDefault gameObject;

        public FsmFloat storeTenacity;

        public FsmFloat storeTenacityRate;

        public override void Reset()
        {
            gameObject = null;
            storeTenacity = null;
            storeTenacityRate = null;
        }

        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go != null) {
                Character c = go.GetComponent<Character>();
                if (c != null) {
                    storeTenacity.Value = c.source.data.tenacity;
                    // Example: controller tenacity 30 gives (100 - 30) / 100 = 0.7. The integer
                    // subtraction is done before the float division.
                    storeTenacityRate.Value = (100 - c.GetController().tenacity) / 100f;
                }
            }

            Finish();
        }
    }
}
