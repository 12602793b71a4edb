using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Stores the child at a fixed index of the owner's transform.
	/// </summary>
	[ActionCategory("Custom")]
    [Tooltip("Get children by index.")]
	public class GetTransformChild : FsmStateAction 
    {
        public FsmOwnerDefault gameObject;
        public int index;

        [RequiredField]
        [UIHint(UIHint.Variable)]
        public FsmGameObject store;

        public override void Reset()
        {
            gameObject = null;
            index = 0;
            store = null;
        }

        public override void OnEnter()
        {
            GetChild();
            Finish();
        }

        public override void OnUpdate()
        {
            GetChild();
        }

        private void GetChild()
        {
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go != null)
            {
                // The index is not range-checked; an index at or beyond the child count fails in
                // Unity's GetChild.
                store.Value = go.transform.GetChild(index).gameObject;
            }
        }
	}
}
