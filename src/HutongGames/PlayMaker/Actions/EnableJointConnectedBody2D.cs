using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Turns the first Joint2D on the target on or off.
    /// </summary>
    [ActionCategory("Custom")]
    [Tooltip("Set enabled a joint 2D to a game object.")]
    public class EnableJointConnectedBody2D : FsmStateAction
    {
        [RequiredField]
        public FsmOwnerDefault joint;
        public bool bEnabled;

        public override void Reset()
        {
            joint = null;
            bEnabled = false;
        }

        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(joint);
            // Does nothing if the target or its joint is missing, and finishes either way.
            if (go != null) {
                Joint2D joint2d = go.GetComponent<Joint2D>();
                if (joint2d != null) {
                    joint2d.enabled = bEnabled;
                }
            }
            
            Finish();
        }
    }
}
