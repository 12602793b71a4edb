using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Stores the character that PlayMng.FindFirstCharacter returns for the owner of an obstacle or
    /// item.
    /// </summary>
    [ActionCategory("Custom")]
    [Tooltip("Find first player's gameObject.")]
    public class FindFirstPlayer : FsmStateAction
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
            FindFirstPlayerGO();

            if (!everyFrame) {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            FindFirstPlayerGO();
        }
        
        private void FindFirstPlayerGO()
        {
            if (gameObject != null) {
                GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
                // Assumes the target resolves. ObstacleObject is checked before ItemObject, so an
                // obstacle's owner takes precedence.
                ObstacleObject obs = go.GetComponent<ObstacleObject>();
                if (obs != null) {
                    var character = obs.ownerCharacter;
                    var firstChar = PlayMng.Instance.FindFirstCharacter(character);
                    // When nothing is found, store keeps its previous value.
                    if (firstChar != null) {
                        store.Value = firstChar.gameObject;
                    }
                }else{
                    ItemObject item = go.GetComponent<ItemObject>();
                    if (item != null) {
                        var character = item.ownerCharacter;
                        var firstChar = PlayMng.Instance.FindFirstCharacter(character);
                        if (firstChar != null) {
                            store.Value = firstChar.gameObject;
                        }
                    }
                }
            }
        }
    }
}
