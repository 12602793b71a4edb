using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Custom")]
    [Tooltip("Send collided character list to PlayMng.")]
    public class SendItemCollidedCharList : FsmStateAction
    {
        public FsmOwnerDefault obstacle;
        public SuccessItemMissionObject.SUCCESS_ITEM_TYPE itemType;

        public override void Reset()
        {
            obstacle = null;
            itemType = global::SuccessItemMissionObject.SUCCESS_ITEM_TYPE.MISSILE;
        }

        public override void OnEnter()
        {
            Send();
            Finish();
        }

        void Send()
        {
            // A missing target or a missing ObstacleObject makes this a silent no-op. Nothing is
            // reported to PlayMng.
            GameObject o = Fsm.GetOwnerDefaultTarget(this.obstacle);
            if (o != null)
            {
                var sc = o.GetComponent<ObstacleObject>();
                if (sc != null)
                {
                    global::SingletonSubjectMonoBehaviour<global::PlayMng, global::PlayMng.Event>.Instance.OnItemCollidedCharacters(itemType, sc.itemId, sc.lstItemColChar, sc.ownerCharacter);
                }
            }
        }
    }
}
