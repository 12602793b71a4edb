using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Copies the characters found by PlayMng.FindFrontCharacters into up to three variables.
    /// </summary>
    [ActionCategory("Custom")]
    [Tooltip("Find front players.")]
    public class FindFrontPlayers : FsmStateAction
    {
        public FsmGameObject gameObject;
        [UIHint(UIHint.Variable)]
        [RequiredField]
        public FsmGameObject store0;
        [RequiredField]
        [UIHint(UIHint.Variable)]
        public FsmGameObject store1;
        [UIHint(UIHint.Variable)]
        [RequiredField]
        public FsmGameObject store2;
        public bool everyFrame;

        public override void Reset()
        {
            gameObject = null;
            store0 = null;
            store1 = null;
            store2 = null;
            everyFrame = false;
        }
        
        public override void OnEnter()
        {
            FindFrontPlayersGO();

            if (!everyFrame) {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            FindFrontPlayersGO();
        }
        
        private void FindFrontPlayersGO()
        {
            var go = gameObject.Value;
            if (go != null) {
                Character character = go.GetComponent<Character>();
                if (character != null) {
                    int num = PlayMng.Instance.FindFrontCharacters(character);
                    // Results come from PlayMng's shared found array, which holds the latest
                    // search, so they are read right after the call.
                    Character[] result = PlayMng.Instance.GetFoundCharacterArray();
                    if (result != null) {
                        FsmGameObject[] f = { store0, store1, store2 };
                        // num is used as an index into three slots. Slots past num, or with null
                        // entries, keep their old values.
                        for (int i = 0; i < num; i++) {
                            if (result[i] != null) {
                                f[i].Value = result[i].trs.gameObject;
                            }
                        }
                    }
                }
            }
        }
    }
}
