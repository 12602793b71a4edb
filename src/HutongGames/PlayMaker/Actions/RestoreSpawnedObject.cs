using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Custom")]
    [Tooltip("Restore spawned object")]
    public class RestoreSpawnedObject : FsmStateAction
    {
        [RequiredField]
        [UIHint(UIHint.Variable)]
        public FsmOwnerDefault gameObject;

        public override void Reset()
        {
            gameObject = null;
        }

        public override void OnEnter()
        {
            SetOwner();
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

            // The target must have an ObstacleObject. Only a missing target game object is
            // skipped.
            var obstacle = go.GetComponent<ObstacleObject>();
            obstacle.collisionCallback(obstacle, obstacle.callbackParam);
        }
    }
}
