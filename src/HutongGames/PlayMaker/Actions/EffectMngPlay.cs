using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Plays the indexed effect from EffectMng, attached to the target's transform.
    /// </summary>
    [ActionCategory("Custom")]
    [Tooltip("Play effect in EffectMng.")]
    public class EffectMngPlay : FsmStateAction
    {
        public FsmOwnerDefault gameObject;
        public int index;

        public override void Reset()
        {
            gameObject = null;
            index = 0;
        }

        public override void OnEnter()
        {
            Play();
            Finish();
        }

        public override void OnUpdate()
        {
            Play();
        }

        void Play()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            // A missing target passes a null transform to PlayEffect.
            EffectMng.Instance.PlayEffect(index, (go != null) ? go.transform : null);
        }
    }
}
