using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Reads what last entered a PlayMakerTrigger2D on the owner, either the object itself or its
	/// character.
	/// </summary>
	[ActionCategory("Custom")]
	public class GetTrigger2DCollidedGameObject : FsmStateAction 
    {
        public FsmOwnerDefault gameObject;

        public FsmGameObject store;

        public bool isCharacter;

        public override void Reset()
        {
            gameObject = null;
            store = null;
            // Defaults to resolving the collider's character rather than the raw object.
            isCharacter = true;
        }

        public override void OnEnter()
        {
            GetGO();
            Finish();
        }

        public override void OnUpdate()
        {
            GetGO();
        }

        private void GetGO()
        {
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go != null)
            {
                var t = go.GetComponent<PlayMakerTrigger2D>();
                if (t != null)
                {
                    // collidedGameObject is null until a trigger has occurred, and it is checked
                    // before the component lookup.
                    go = t.collidedGameObject;
                    if (isCharacter)
                    {
                        var cc = go != null ? go.GetComponent<CharacterCollider>() : null;
                        // Objects without a CharacterCollider or character leave store unchanged.
                        if (cc != null && cc.character != null)
                        {
                            store.Value = cc.character.gameObject;
                        }
                    }
                    else
                    {
                        store.Value = go;
                    }
                }
            }
        }
	}
}
