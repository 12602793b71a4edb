using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Turns a level and a total experience into progress within that level, for a level bar.
    /// </summary>
    [ActionCategory("Custom")]
    [Tooltip("Convert exp to level.")]
    public class ConvertToyRaceLevel : FsmStateAction
    {
        public FsmInt level;
        public FsmInt curExp;
        [UIHint(UIHint.Variable)]
        public FsmInt maxExp;
        [UIHint(UIHint.Variable)]
        public FsmInt storeCurExp;

        public override void Reset()
        {
            level = null;
            curExp = null;
            maxExp = null;
            storeCurExp = null;
        }

        public override void OnEnter()
        {
            Convert();
            Finish();
        }

        public override void OnUpdate()
        {
            Convert();
        }

        /// <summary>
        /// At the last level the bar is shown full. Below it, current progress is measured from
        /// this level's minimum experience.
        /// </summary>
        void Convert()
        {
            if (level == null) return;

            int l = level.Value;

            DT_PlayerLevel_Info info = GetPlayerLevelInfo(l);
            DT_PlayerLevel_Info nextInfo = GetPlayerLevelInfo(l+1);

            // No row for the next level means this is the top level. Both outputs get the width of
            // the last step, so the bar reads full. Example: minimum 100 here and 60 before gives
            // 40 of 40.
            if (nextInfo == null) {
                DT_PlayerLevel_Info infoPrev = GetPlayerLevelInfo(l-1);
                if (storeCurExp != null) {
                    storeCurExp.Value = info.m_MinExp - infoPrev.m_MinExp;
                }
                if (maxExp != null) {
                    maxExp.Value = info.m_MinExp - infoPrev.m_MinExp;
                }
                return;
            }

            // Example: minimum 100 here, 160 next, curExp 130 gives 30 of 60. A zero or unset
            // curExp gives 0 instead of a negative value.
            if (storeCurExp != null) {
                storeCurExp.Value = (curExp == null || curExp.Value == 0) ? 0 : curExp.Value - info.m_MinExp;
            }
            if (maxExp != null) {
                maxExp.Value = nextInfo.m_MinExp - info.m_MinExp;
            }
        }

        /// <summary>
        /// The table is zero-based and levels start at 1, so level 3 reads row 2.
        /// </summary>
        DT_PlayerLevel_Info GetPlayerLevelInfo(int level)
        {
            return DataTableManager.Instance.GetPlayerLevelInfo(level-1);
        }
    }
}
