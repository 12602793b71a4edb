using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Starts or stops the owner's particle system depending on play.
	/// </summary>
	[ActionCategory("Custom")]
    [Tooltip("Play particle system.")]
	public class ParticlePlay : FsmStateAction
    {
        public FsmOwnerDefault gameObject;
        public bool play;
        public bool everyFrame;

        public override void Reset()
        {
            gameObject = null;
            play = false;
            everyFrame = false;
        }

        public override void OnEnter()
        {
            PlayParticle();
            if(!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            PlayParticle();
        }

        private void PlayParticle()
        {
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            // Objects without a particle system are ignored.
            if (go != null && go.particleSystem != null)
            {
                if (!play)
                {
                    go.particleSystem.Stop();
                }
                else if (play == true)
                {
                    go.particleSystem.Play();
                }
            }
        }
        
	}
}
