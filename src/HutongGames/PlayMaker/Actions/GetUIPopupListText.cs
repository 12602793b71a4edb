using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Reads the selected text of a UIPopupList and finds its position among the items.
	/// </summary>
	[ActionCategory("Custom")]
    [Tooltip("Get selection of UIPopupList.")]
	public class GetUIPopupListText : FsmStateAction 
    {
        public FsmOwnerDefault gameObject;

        [UIHint(UIHint.Variable)]
        public FsmString text;

        [UIHint(UIHint.Variable)]
        public FsmInt idx;

        public bool everyFrame;

        public override void Reset()
        {
            gameObject = null;
            text = null;
            idx = null;
            everyFrame = false;
        }

        public override void OnEnter()
        {
            GetSelection();
            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            GetSelection();
        }

        private void GetSelection()
        {
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go != null)
            {
                var popupList = go.GetComponent<UIPopupList>();
                if (popupList != null)
                {
                    // -1 stays as the result when the list is empty or the value matches no item.
                    idx.Value = -1;
                    if (popupList.items == null || popupList.items.Count == 0)
                    {
                        // An empty or missing item list yields an empty string, not the popup's
                        // value.
                        text.Value = string.Empty;
                    }
                    else
                    {
                        text.Value = popupList.value;
                        for (var i = 0; i < popupList.items.Count; i++)
                        {
                            // Ordinal-style exact match; the first matching item wins if items
                            // repeat.
                            if (string.Compare(popupList.value, popupList.items[i]) == 0)
                            {
                                idx.Value = i;
                                break;
                            }
                        }
                    }
                }
            }
        }
	}
}
