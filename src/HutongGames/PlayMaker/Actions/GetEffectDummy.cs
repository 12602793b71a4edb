using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Stores the effect dummy object from the target's CharacterSource, refreshed every frame.
    /// </summary>
    [ActionCategory("Custom")]
    [Tooltip("Get Effect dummy from CharacterSource.")]
    public class GetEffectDummy : FsmStateAction
    {
        public FsmOwnerDefault gameObject;
        [UIHint(UIHint.Variable)]
        [RequiredField]
        public FsmGameObject store;

        public override void Reset()
        {
            gameObject = null;
            store = null;
        }

        public override void OnEnter()
        {
            GetEffectDummyFromCharSrc();
            Finish();
        }

        public override void OnUpdate()
        {
            GetEffectDummyFromCharSrc();
        }

        void GetEffectDummyFromCharSrc()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            // Without a CharacterSource on the target, store keeps its previous value.
            if (go != null) {
                var src = go.GetComponent<CharacterSource>();
                if (src != null) {
                    store.Value = src.effectDummy.gameObject;
                }
            }
        }
    }
}
