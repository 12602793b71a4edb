using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Stores the item gauge dummy of the Character on the given object, once or every frame.
	/// </summary>
	[ActionCategory("Custom")]
	[Tooltip("Get Item gauge dummy from CharacterSource.")]
	public class GetItemGaugeDummy : FsmStateAction 
    {
        [RequiredField]
        [UIHint(UIHint.Variable)]
        public FsmGameObject character;

        [UIHint(UIHint.Variable)]
        [RequiredField]
        public FsmGameObject store;

        public bool everyFrame;

        public override void Reset()
        {
            character = null;
            store = null;
            everyFrame = false;
        }

        public override void OnEnter()
        {
            GetItemDummyFromCharSrc();
            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            GetItemDummyFromCharSrc();
        }

        private void GetItemDummyFromCharSrc()
        {
            // A null character, or one without a Character component, leaves store unchanged.
            var go = character.Value;
            if (go != null)
            {
                var cha = go.GetComponent<Character>();
                if (cha != null)
                {
                    store.Value = cha.source.itemGaugeDummy.gameObject;
                }
            }
        }
	}
}
