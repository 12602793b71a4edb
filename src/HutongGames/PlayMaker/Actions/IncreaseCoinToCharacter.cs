using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Gives the coin amount to the Character on the given object through the play manager.
	/// </summary>
	[ActionCategory("Custom")]
    [Tooltip("Increase coin value to player.")]
	public class IncreaseCoinToCharacter : FsmStateAction 
    {
        [RequiredField]
        [UIHint(UIHint.Variable)]
        public FsmGameObject character;

        [UIHint(UIHint.Variable)]
        public FsmInt coin;

        public override void Reset()
        {
            character = null;
            coin = null;
        }

        public override void OnEnter()
        {
            StoreOwner();
            Finish();
        }

        public override void OnUpdate()
        {
            StoreOwner();
        }

        private void StoreOwner()
        {
            var go = character.Value;

            if (go != null)
            {
                var cha = go.GetComponent<Character>();
                if (cha != null)
                {
                    // Every run adds coins again, so repeated updates would grant them repeatedly.
                    PlayMng.Instance.PlayerGotCoin(cha, coin.Value);
                }
            }
        }
	}
}
