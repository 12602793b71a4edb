using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Custom")]
    [Tooltip("Set rotation forward.")]
	public class SetRotationForward : FsmStateAction
    {
        [RequiredField]
        [UIHint(UIHint.Variable)]
        public FsmOwnerDefault gameObject;
        public FsmVector3 forwardDir;
        public bool everyFrame;

        private Transform trs = null;

        public override void Reset()
        {
            this.gameObject = null;
            this.forwardDir = null;
            this.everyFrame = false;
        }

        public override void OnEnter()
        {
            SetDir();
            if (everyFrame == false)
                Finish();
        }

        public override void OnUpdate()
        {
            SetDir();
        }

        void SetDir()
        {
            // The transform is cached the first time the target resolves. After that, a change to
            // gameObject is not picked up.
            if (trs == null)
            {
                GameObject app = Fsm.GetOwnerDefaultTarget(gameObject);
                if (app != null)
                {
                    trs = app.transform;
                    trs.right = forwardDir.Value;
                }
            }
            else
                trs.right = forwardDir.Value;
        }
    }
}
