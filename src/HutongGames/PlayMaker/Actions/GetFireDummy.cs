using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Resolves the owner's ItemObject to its owning character and stores that character's fire
	/// dummy object.
	/// </summary>
	[ActionCategory("Custom")]
	[Tooltip("Get Fire dummy from CharacterSource.")]
	public class GetFireDummy : FsmStateAction 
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
            GetFireDummyFromCharSrc();
            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            GetFireDummyFromCharSrc();
        }

        private void GetFireDummyFromCharSrc()
        {
            // If any link in the chain is null, store keeps whatever value it held before; it is
            // not cleared.
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go != null)
            {
                var item_object = go.GetComponent<ItemObject>();
                if (item_object != null)
                {
                    // The character's source and its fireDummy are not checked, only the character
                    // itself.
                    var ch = item_object.ownerCharacter;
                    if (ch != null)
                    {
                        store.Value = ch.source.fireDummy.gameObject;
                    }
                }
            }
        }
	}
}
