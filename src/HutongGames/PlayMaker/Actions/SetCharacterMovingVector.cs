using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Custom")]
    [Tooltip("Set Character moving vector.")]
    public class SetCharacterMovingVector : FsmStateAction
    {
        public FsmOwnerDefault obstacleObj;
        public FsmGameObject characterObj;
        public FsmVector3 dir;
        public FsmFloat power;
        public FsmFloat minCollisionDist;
        public bool applyTenacity;

        public override void Reset()
        {
            this.obstacleObj = null;
            this.characterObj = null;
            this.dir = null;
            this.power = null;
            // Tenacity is applied by default. Clear this flag so the push ignores it.
            this.applyTenacity = true;
        }

        public override void OnEnter()
        {
            SetMoving();
            Finish();
        }

        void SetMoving()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(obstacleObj);
            if (go == null || characterObj.Value == null)
                return;

            var obs = go.GetComponent<ObstacleObject>();
            if( obs == null )
                return;

            // A negative obstacle id is treated as invalid. The id is logged and the character is
            // not moved.
            if( obs.obstacleId < 0 )
            {
                Debug.Log( "Invalid obstacle Id: " + obs.obstacleId );
                return;
            }

            var character = characterObj.Value.GetComponent<Character>();
			if(character != null)
			{
                // This must come before OnCollisionEvent. The recorded event reads
                // character.movedVector, so it captures the vector this call has just set.
                character.SetMovingVector(dir.Value, minCollisionDist.Value, power.Value, applyTenacity);

                if (obs.includeRecording == true)
                    character.OnCollisionEvent(obs.obstacleId, ObstacleObject.ForcedCollisionType.Collision_ForceMoveVector, character.movedVector);
			}
        }
    }
}
