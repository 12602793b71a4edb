using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Copies racer objects into up to four variables, in PlayMng order.
    /// </summary>
    [ActionCategory("Custom")]
    [Tooltip("Find all players.")]
    public class FindAllPlayers : FsmStateAction
    {
        [UIHint(UIHint.Variable)]
        public FsmGameObject store0;
        [UIHint(UIHint.Variable)]
        public FsmGameObject store1;
        [UIHint(UIHint.Variable)]
        public FsmGameObject store2;
        [UIHint(UIHint.Variable)]
        public FsmGameObject store3;

        public bool everyFrame;

        public override void Reset()
        {
            store0 = null;
            store1 = null;
            store2 = null;
            store3 = null;
            everyFrame = false;
        }

        public override void OnEnter()
        {
            FindAll();

            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            FindAll();
        }

        void FindAll()
        {
            // Slots are filled by index up to playerNum. With more than four players the index
            // runs past this array. Slots at or above playerNum keep their old values.
            FsmGameObject[] array = { store0, store1, store2, store3 };
            var num = PlayMng.Instance.playerNum;
            for (int i = 0; i < num; i++) {
                array[i].Value = PlayMng.Instance.players[i].gameObject;
            }
        }
        
        
    }
}
