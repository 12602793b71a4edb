using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Custom")]
    [Tooltip("Select map grid.")]
    public class SelectMapGrid : FsmStateAction
    {
        [UIHint(UIHint.Variable)]
        public FsmInt selectionAreaLeft;

        [UIHint(UIHint.Variable)]
        public FsmInt selectionAreaWidth;

        [UIHint(UIHint.Variable)]
        public FsmFloat minimumRate;

        [UIHint(UIHint.Variable)]
        public FsmBool abledProtectCaster;

        [UIHint(UIHint.Variable)]
        public FsmInt casterLeft;

        [UIHint(UIHint.Variable)]
        public FsmInt casterRight;

        public override void Reset()
        {
            
        }

        public override void OnEnter()
        {
            Select();
            Finish();
        }

        public override void OnUpdate()
        {
            Select();
        }

        /// <summary>
        /// Every value is read again on each call, so changes made to the variables between frames
        /// take effect at once.
        /// </summary>
        void Select()
        {
            global::SingletonSubjectMonoBehaviour<global::MapMng, global::MapMng.Event>.Instance.SelectGrid(
                    selectionAreaLeft.Value, selectionAreaWidth.Value, minimumRate.Value, abledProtectCaster.Value, casterLeft.Value, casterRight.Value);
        }
    }
}
