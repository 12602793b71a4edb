using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Stores the target character of an ObstacleObject, once or every frame.
	/// </summary>
	[ActionCategory("Custom")]
    [Tooltip("Get the value of a Target object from Obstacle.")]
	public class GetTargetFromObstacle : FsmStateAction 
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
            StoreTarget();
            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            StoreTarget();
        }

        private void StoreTarget()
        {
            var go = Fsm.GetOwnerDefaultTarget(gameObject);

            if (go != null)
            {
                var obsObj = go.GetComponent<ObstacleObject>();
                // Without a target, store keeps its previous value instead of being cleared.
                if (obsObj != null && obsObj.targetCharacter != null)
                {
                    store.Value = obsObj.targetCharacter.gameObject;
                }
            }
        }
	}
}
