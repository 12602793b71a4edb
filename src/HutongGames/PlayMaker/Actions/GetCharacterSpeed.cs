using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Stores the length of the controller's movedVector, so direction is dropped.
    /// </summary>
    [ActionCategory("Custom")]
    [Tooltip("Get character's speed value.")]
    public class GetCharacterSpeed : FsmStateAction
    {
        [RequiredField]
        public FsmOwnerDefault gameObject;

        public FsmFloat storeSpeed;

        public override void Reset()
        {
            gameObject = null;
            storeSpeed = null;
        }

        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go != null) {
                Character c = go.GetComponent<Character>();
                // If the target or its Character is missing, storeSpeed is left unchanged.
                if (c != null) {
                    storeSpeed.Value = c.GetController().movedVector.magnitude;
                }
            }

            Finish();
        }
    }
}
