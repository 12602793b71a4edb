using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Custom")]
    [Tooltip("Resize random item.")]
    public class ResizeRandomItem : FsmStateAction
    {
        public int itemIdx;
        public int itemSize;

        public override void Reset()
        {
            itemIdx = 0;
            // 100 is only the default the inspector shows. It is sent on as given.
            itemSize = 100;
        }

        public override void OnEnter()
        {
            Resize();
            Finish();
        }

        void Resize()
        {
            global::SingletonSubjectMonoBehaviour<global::RandomItemMng, global::RandomItemMng.Event>.Instance.BiggerResizeItem(itemIdx, itemSize);
        }
    }
}
