using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Copies the character's starNum.
    /// </summary>
    [ActionCategory("Custom")]
    [Tooltip("Get character's star number.")]
    public class GetCharacterStar : FsmStateAction
    {
        [RequiredField]
        public FsmOwnerDefault gameObject;

        public FsmInt store;

        public override void Reset()
        {
            gameObject = null;
            store = null;
        }

        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            // If the target or its Character is missing, store keeps its old value.
            if (go != null) {
                Character c = go.GetComponent<Character>();
                if (c != null) {
                    store.Value = c.starNum;
                }
            }

            Finish();
        }
    }
}
