using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Walks up from the target to the nearest object that has a Character.
    /// </summary>
    [ActionCategory("Custom")]
    [Tooltip("Get character from parents hierarchy.")]
    public class GetCharacterFromHierarchy : FsmStateAction
    {
        [RequiredField]
        public FsmOwnerDefault gameObject;
        public FsmGameObject store;

        public override void Reset()
        {
            gameObject = null;
            store = null;
        }
        
        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go != null) {
                Character champ = FindCharacter(go.transform);
                if (champ != null) {
                    store.Value = champ.gameObject;
                }
            }
            Finish();
        }

        /// <summary>
        /// The object itself is checked before its parents. Returns null once the root has no
        /// Character.
        /// </summary>
        private Character FindCharacter(Transform trs)
        {
            var c = trs.GetComponent<Character>();
            if (c != null) {
                return c;
            }
            if (trs.parent != null) {
                return FindCharacter(trs.parent);
            }
            return null;
        }
    }
}
