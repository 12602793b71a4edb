using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Custom")]
    [Tooltip("Set sprites alpha.")]
    public class SetSpriteArrayAlpha : FsmStateAction
    {
        public SpriteRenderer[] spriteRenderers;
        public FsmFloat alpha;
        public bool everyFrame;

        public override void Reset()
        {
            this.spriteRenderers = null;
            this.alpha = null;
            this.everyFrame = false;
        }

        public override void OnEnter()
        {
            SetAlpha();
            if (everyFrame == false)
                Finish();
        }

        public override void OnUpdate()
        {
            SetAlpha();
        }

        void SetAlpha()
        {
            // A null array does nothing. Each array element must be a non-null renderer.
            if (spriteRenderers != null)
            {
                for (int i = 0; i < spriteRenderers.Length; ++i)
                {
                    Color c = spriteRenderers[i].color;
                    c.a = alpha.Value;
                    spriteRenderers[i].color = c;
                }
            }
        }
    }
}
