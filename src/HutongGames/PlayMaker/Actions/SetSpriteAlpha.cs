using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Custom")]
    [Tooltip("Set sprite alpha.")]
    public class SetSpriteAlpha : FsmStateAction
    {
        public FsmOwnerDefault gameObject;
        public FsmFloat alpha;
        public bool everyFrame;

        private SpriteRenderer spriteRenderer = null;

        public override void Reset()
        {
            this.gameObject = null;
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

        /// <summary>
        /// Clearing the cache makes the next entry look up the target again. Without it, a target
        /// changed between entries would be ignored.
        /// </summary>
        public override void OnExit()
        {
            spriteRenderer = null;
            base.OnExit();
        }

        void SetAlpha()
        {
            if (spriteRenderer == null)
            {
                GameObject app = Fsm.GetOwnerDefaultTarget(gameObject);
                if (app != null)
                {
                    spriteRenderer = app.renderer as SpriteRenderer;
                    // The target's renderer is not a SpriteRenderer. A warning is logged and the
                    // cache stays null, so every later call looks up and warns again.
                    if (spriteRenderer == null)
                    {
                        Debug.LogWarning("Failed to SpriteRenderer: " + app.name);
                        return;
                    }
                }
            }

            if (spriteRenderer != null)
            {
                // Color is a struct, so it is changed on a copy and written back.
                Color c = spriteRenderer.color;
                c.a = alpha.Value;
                spriteRenderer.color = c;
            }
        }
    }
}
