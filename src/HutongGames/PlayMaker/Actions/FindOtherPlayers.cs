using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Copies the characters found by PlayMng.FindOtherPlayers for the given racer into up to three
    /// variables.
    /// </summary>
    [ActionCategory("Custom")]
    [Tooltip("Find all other players.")]
    public class FindOtherPlayers : FsmStateAction
    {
        public FsmGameObject character;
        [RequiredField]
        [UIHint(UIHint.Variable)]
        public FsmGameObject store0;
        [UIHint(UIHint.Variable)]
        [RequiredField]
        public FsmGameObject store1;
        [UIHint(UIHint.Variable)]
        [RequiredField]
        public FsmGameObject store2;
        public bool everyFrame;

        public override void Reset()
        {
            character = null;
            store0 = null;
            store1 = null;
            store2 = null;
            everyFrame = false;
        }
        
        public override void OnEnter()
        {
            FindOthers();

            if (!everyFrame) {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            FindOthers();
        }
        
        private void FindOthers()
        {
            if (character.Value != null) {
                GameObject go = character.Value;
                Character champ1 = go.GetComponent<Character>();
                if (champ1 != null) {
                    int num = PlayMng.Instance.FindOtherPlayers(champ1);
                    // The shared found array is read right after the search that filled it.
                    Character[] foundChars = PlayMng.Instance.GetFoundCharacterArray();
                    if (foundChars != null) {
                        FsmGameObject[] f = { store0, store1, store2 };
                        // Only the first num slots are written, and null entries are skipped. The
                        // remaining slots keep earlier values.
                        for (int i = 0; i < num; i++) {
                            if (foundChars[i] != null) {
                                f[i].Value = foundChars[i].trs.gameObject;
                            }
                        }
                    }
                }
            }
        }
    }
}
