using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Stores the owning character of an AttributeObject, once or every frame.
	/// </summary>
	[ActionCategory("Custom")]
    [Tooltip("Get the value of a Owner object from Item.")]
	public class GetOwnerFromItem : FsmStateAction 
    {
        public FsmOwnerDefault gameObject;

        [RequiredField]
        [UIHint(UIHint.Variable)]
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
            StoreOwner();
            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            StoreOwner();
        }

        private void StoreOwner()
        {
            var go = Fsm.GetOwnerDefaultTarget(gameObject);

            if (go != null)
            {
                var attObj = go.GetComponent<AttributeObject>();
                // Without an owner, store keeps its previous value instead of being cleared.
                if (attObj != null && attObj.ownerCharacter != null)
                {
                    store.Value = attObj.ownerCharacter.gameObject;
                }
            }
        }
	}
}
