using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Custom")]
    public class SetOwnerToAttrObj : FsmStateAction
    {
        [RequiredField]
        [UIHint(UIHint.Variable)]
        public FsmGameObject characterObj;
        public FsmGameObject target;

        public override void Reset()
        {
            characterObj = null;
            target = null;
        }

        public override void OnEnter()
        {
            SetOwner();
            Finish();
        }

        void SetOwner()
        {
            GameObject ownerCharObj = characterObj.Value;
            if (ownerCharObj == null)
                return;

            // If characterObj has no Character component, this is null. Null is still written as
            // the owner.
            Character ownerCharacter = ownerCharObj.GetComponent<Character>();
            AttributeObject modeObj = target.Value.GetComponent<AttributeObject>();
            if (modeObj != null)
            {
                modeObj.ownerCharacter = ownerCharacter;
            }
        }
    }
}
