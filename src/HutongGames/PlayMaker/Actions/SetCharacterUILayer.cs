using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Custom")]
    [Tooltip("Set layer of UI root in CharacterSource.")]
    public class SetCharacterUILayer : FsmStateAction
    {
        public FsmOwnerDefault gameObject;
        public FsmString layer;

        public override void Reset()
        {
            gameObject = null;
            layer = null;
        }

        public override void OnEnter()
        {
            SetUILayer();
            Finish();
        }

        public override void OnUpdate()
        {
            SetUILayer();
        }

        void SetUILayer()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go == null)
                return;

            var cs = go.GetComponent<CharacterSource>();
            if (cs != null)
            {
                // NameToLayer returns -1 when the name is not a defined layer.
                cs.SetUILayer(LayerMask.NameToLayer(layer.Value));

			    // Turning the dummy root off and on again re-runs its OnDisable and OnEnable.
			    // Components under it rebuild with the new layer.
			    cs.uiRootDummy.gameObject.SetActive(false);
			    cs.uiRootDummy.gameObject.SetActive(true);
            }
        }
    }
}
