using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Stores the character PlayMng.FindFrontCharacter returns for the owner of an item.
    /// </summary>
    [ActionCategory("Custom")]
    [Tooltip("Find front player's gameObject.")]
    public class FindFrontPlayer : FsmStateAction
    {
        public FsmOwnerDefault gameObject;
        [UIHint(UIHint.Variable)]
        [RequiredField]
        public FsmGameObject store;
        public bool everyFrame;

        public override void Reset()
        {
            gameObject = null;
            store = null;
            everyFrame = false;
        }
        
        public override void OnEnter()
        {
            FindFrontPlayerGO();

            if (!everyFrame) {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            FindFrontPlayerGO();
        }
        
        private void FindFrontPlayerGO()
        {
            if (gameObject != null) {
                GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
                ItemObject item = go.GetComponent<ItemObject>();
                // Items with no owner leave store unchanged.
                if (item != null && item.ownerCharacter != null) {
                    var character = item.ownerCharacter;
                    var frontChar = PlayMng.Instance.FindFrontCharacter(character);
                    if (frontChar != null) {
                        store.Value = frontChar.gameObject;
                    } else {
                        store.Value = null;
                    }
                }
            }
        }
    }
}
