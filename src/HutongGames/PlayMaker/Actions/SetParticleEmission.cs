using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Custom")]
    [Tooltip("Set particle emission.")]
	public class SetParticleEmission : FsmStateAction
    {
		[RequiredField]
		[UIHint(UIHint.Variable)]
		public FsmOwnerDefault gameObject;
        public bool emission;
        public bool everyFrame;

        public override void Reset()
        {
            this.gameObject = null;
            emission = false;
            everyFrame = false;
        }

        public override void OnEnter()
        {
            SetEmission();
            if (everyFrame == false)
                Finish();
        }

        public override void OnUpdate()
        {
            SetEmission();
        }

        void SetEmission()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            // Targets without a ParticleSystem are skipped quietly.
            if (go == null || go.particleSystem == null)
                return;
            
            go.particleSystem.enableEmission = emission;
        }
    }
}
