using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Custom")]
    [Tooltip("Sets the value of a Owner object to Obstacle.")]
    public class SetOwnerToObstacle : FsmStateAction
    {
        [RequiredField]
        [UIHint(UIHint.Variable)]
        public FsmOwnerDefault gameObject;
        public FsmGameObject target;
        public bool everyFrame;

        public override void Reset()
        {
            gameObject = null;
            target = null;
            everyFrame = false;
        }

        public override void OnEnter()
        {
            SetOwner();
            if (everyFrame == false)
                Finish();
        }

        public override void OnUpdate()
        {
            SetOwner();
        }

        void SetOwner()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go == null)
                return;

            // Both components must be present. Only a missing FSM target is skipped.
            var itemObject = go.GetComponent<ItemObject>();
            var obstacle = target.Value.GetComponent<ObstacleObject>();
            obstacle.ownerCharacter = itemObject.ownerCharacter;
        }
    }
}
