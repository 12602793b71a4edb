using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Custom")]
    [Tooltip("Sets the value of a Target object to Obstacle.")]
    public class SetTargetToObstacle : FsmStateAction
    {
        public FsmGameObject target;
        public FsmGameObject obstacle;
        public bool everyFrame;

        public override void Reset()
        {
            target = null;
            obstacle = null;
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
            // Both game objects must be set, and obstacle must carry an ObstacleObject.
            var sc = obstacle.Value.GetComponent<ObstacleObject>();
            sc.targetCharacter = target.Value.GetComponent<Character>();
        }
    }
}
