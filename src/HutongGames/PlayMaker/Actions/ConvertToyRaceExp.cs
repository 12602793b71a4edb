using System;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Custom")]
	[Tooltip("Convert exp to level.")]
	public class ConvertToyRaceExp : FsmStateAction
	{
		public FsmInt totalExp;

		[UIHint(UIHint.Variable)]
        public FsmInt level;

        [UIHint(UIHint.Variable)]
        public FsmInt exp;

        [UIHint(UIHint.Variable)]
        public FsmInt maxExp;
    
		public override void Reset()
		{
            totalExp = null;
            exp      = null;
		    level    = null;
		    maxExp   = null;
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

        private void Convert()
		{
            if (totalExp != null)
            {
                // level is the current rank, exp the progress within it, maxExp the span to the
                // next level.
                int _level      = GetExpToLevel(totalExp.Value);
                int _minExp     = GetPlayerMinExp(_level);
                DT_PlayerLevel_Info nextLevelInfo = GetPlayerLevelInfo(_level + 1);

                // At the last level, exp and maxExp both become the previous level's span, so
                // progress reads full. E.g. min exp 700 at level 9 and 900 at level 10 give 200
                // and 200.
                if (nextLevelInfo == null)
                {
                    int _curMinExp = GetPlayerMinExp(_level - 1);
                    // Each output is optional and written only if assigned.
                    if (level != null)
                        level.Value = _level;
                    if (exp != null)
                        exp.Value = _minExp - _curMinExp;
                    if (maxExp != null)
                        maxExp.Value = _minExp - _curMinExp;
                }
                else
                {
                    if (level != null)
                        level.Value = _level;
                    if (exp != null)
                        exp.Value = totalExp.Value - _minExp;
                    // E.g. min exp 100 at level 3 and 250 at level 4 with totalExp 180 give level
                    // 3, exp 80, maxExp 150.
                    if (maxExp != null)
                        maxExp.Value = nextLevelInfo.m_MinExp - _minExp;
                }
            }
            
		}

        /// <summary>
        /// Levels are 1-based; the table is indexed from 0, hence level - 1.
        /// </summary>
        private DT_PlayerLevel_Info GetPlayerLevelInfo(int level)
        {
            return DataTableManager.Instance.GetPlayerLevelInfo(level - 1);
        }

        private int GetPlayerMinExp(int level)
        {
            return DataTableManager.Instance.GetPlayerLevelInfo(level - 1).m_MinExp;
        }

        private int GetExpToLevel(int exp)
        {
            return DefineBuddy.DefineRank.GetExpToLevel(exp);
        }
	}
}
