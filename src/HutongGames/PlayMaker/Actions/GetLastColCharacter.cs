using UnityEngine;
using Xft;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Reads the character that last collided with the owner's ObstacleObject and finishes at once.
	/// </summary>
	[ActionCategory("Custom")]
    [Tooltip("Get last collided character from obstacle.")]
	public class GetLastColCharacter : FsmStateAction 
    {
        public FsmOwnerDefault gameObject;

        [RequiredField]
        [UIHint(UIHint.Variable)]
        public FsmGameObject character;

        public override void Reset()
        {
            gameObject = null;
            character = null;
        }

        public override void OnEnter()
        {
            GetCharacter();
            Finish();
        }

        private void GetCharacter()
        {
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go != null)
            {
                // The ObstacleObject result is not null-checked before use.
                var obsObj = go.GetComponent<ObstacleObject>();
                // No recorded collision writes null, so stale values never survive here.
                character.Value = obsObj.lastCollidedCharacter != null ? obsObj.lastCollidedCharacter.gameObject : null;
            }
        }
	}
}
