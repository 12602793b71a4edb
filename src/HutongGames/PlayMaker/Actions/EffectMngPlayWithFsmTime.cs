using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Like EffectMngPlay, but also passes an FSM float, 1 by default, as the third PlayEffect
    /// argument.
    /// </summary>
    [ActionCategory("Custom")]
    [Tooltip("Play effect in EffectMng.")]
    public class EffectMngPlayWithFsmTime : FsmStateAction
    {
        public FsmOwnerDefault gameObject;
        public int index;
        public FsmFloat time;

        public override void Reset()
        {
            gameObject = null;
            index = 0;
            time = 1.0f;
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
            // A missing target passes a null transform.
            EffectMng.Instance.PlayEffect(index, (go != null) ? go.transform : null, time.Value);
        }
    }
}
