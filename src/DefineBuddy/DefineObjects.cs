using UnityEngine;
using System.Collections.Generic;
using Prime31;
using System.Text;
using System.Data;

namespace DefineBuddy
{
    /// <summary>
    /// One row of a league ranking; LoadRankList fills only the fields SaveRankList writes, so exp,
    /// level, facebookId and parts stay at defaults there.
    /// </summary>
    public class RankState
    {
        public double id;
        public bool bMine;
        public string strDivision;
        public int ranking;
        public int level;
        public string name;
        public int exp;
        public long facebookId;
        public CHARACTERS selCharacter;
        public int charKey;
        public int point;
        public int parts1, parts2, parts3;

        public int SameCategory;
        public EventBinaryRecorderData racerRecord;
    }

    /// <summary>
    /// Static league and ranking state shared across scenes; nothing here resets the current list
    /// between parses.
    /// </summary>
    public static class DefineRank
    {
        public static int m_myRanking = 0;
        public static int m_myPoint = 0;
        public static int m_myLevel = 0;
        public static int m_myExp = 0;

        public static string m_keyLeague;
        public static string m_nameLeague;
        public static int m_levelLeague;

        public static string m_keyDivision;

        public static int m_myRankIndex;
        public static int m_mailCount = 0;

        public static Dictionary<string, LeagueLevelInfo> m_dicLeagueLevel = new Dictionary<string, LeagueLevelInfo>();

        public static List<RankState> m_listPrevRanking = new List<RankState>();
        public static List<RankState> m_listCurrRanking = new List<RankState>();
        public static List<RankState> m_listNearBot = new List<RankState>();

        /// <summary>
        /// PlayerPrefs key holding the serialized previous ranking.
        /// </summary>
        static string m_strKey = "RankStateList";



        public static void ImportDataTable()
        {
            ImportLeagueLevelDataTable();
        }

        /// <summary>
        /// League level is the table row index, so table order decides league order; a duplicate
        /// key throws from Dictionary.Add.
        /// </summary>
        public static void ImportLeagueLevelDataTable()
        {
            m_dicLeagueLevel.Clear();
            int nCount = SingletonMonoBehaviour<DataTableManager>.Instance.GetLeagueLevelCount();
            for (int i = 0; i < nCount; i++)
            {
                LeagueLevelInfo info = new LeagueLevelInfo();

                info.key = SingletonMonoBehaviour<DataTableManager>.Instance.GetLeagueLevelKey(i);
                info.name = SingletonMonoBehaviour<DataTableManager>.Instance.GetLeagueLevelName(i);
                info.level = i;

                m_dicLeagueLevel.Add(info.key.ToString(), info);
            }
        }

        /// <summary>
        /// Writes rows as seven comma fields joined by '|'; an empty list leaves the stored value
        /// untouched.
        /// </summary>
        public static void SaveRankList()
        {
            if (m_listPrevRanking.Count == 0)
            {
                return;
            }

            StringBuilder builder = new StringBuilder();
            // All rows but the last end with '|' so the string has no trailing separator and Split
            // yields no empty entry.
            for (int i = 0; i < m_listPrevRanking.Count - 1; i++)
            {
                // Names or divisions containing ',' or '|' would shift fields and break
                // LoadRankList.
                builder.Append(m_listPrevRanking[i].id).Append(",")
                    .Append(m_listPrevRanking[i].bMine).Append(",")
                    .Append(m_listPrevRanking[i].strDivision).Append(",")
                    .Append(m_listPrevRanking[i].ranking).Append(",")
                    .Append(m_listPrevRanking[i].name).Append(",")
                    .Append((int)m_listPrevRanking[i].selCharacter).Append(",")
                    .Append(m_listPrevRanking[i].point).Append("|");
            }

            // Field order here must match the indexes read in LoadRankList.
            builder.Append(m_listPrevRanking[m_listPrevRanking.Count - 1].id).Append(",")
                .Append(m_listPrevRanking[m_listPrevRanking.Count - 1].bMine).Append(",")
                .Append(m_listPrevRanking[m_listPrevRanking.Count - 1].strDivision).Append(",")
                .Append(m_listPrevRanking[m_listPrevRanking.Count - 1].ranking).Append(",")
                .Append(m_listPrevRanking[m_listPrevRanking.Count - 1].name).Append(",")
                .Append((int)m_listPrevRanking[m_listPrevRanking.Count - 1].selCharacter).Append(",")
                .Append(m_listPrevRanking[m_listPrevRanking.Count - 1].point);

            try
            {
                PlayerPrefs.SetString(m_strKey, builder.ToString());
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex.Message);
            }
        }

        public static void LoadRankList()
        {
            if (PlayerPrefs.HasKey(m_strKey) == true)
            {
                m_listPrevRanking.Clear();
                // Assumes the format written by SaveRankList; a malformed entry throws from
                // Convert and aborts the load midway with the list already cleared.
                string[] arrValue = PlayerPrefs.GetString(m_strKey).Split("|"[0]);
                for (int i = 0; i < arrValue.Length; i++)
                {
                    string[] arrValue2 = arrValue[i].Split(","[0]);
                    RankState state = new RankState();
                    state.id = System.Convert.ToDouble(arrValue2[0]);
                    state.bMine = System.Convert.ToBoolean(arrValue2[1]);
                    state.strDivision = arrValue2[2];
                    state.ranking = System.Convert.ToInt32(arrValue2[3]);
                    state.name = arrValue2[4];
                    state.selCharacter = (CHARACTERS)System.Convert.ToInt32(arrValue2[5]);
                    state.point = System.Convert.ToInt32(arrValue2[6]);
                    // Character key and parts are not persisted, so they are reset to zero.
                    state.charKey = 0;
                    state.parts1 = 0;
                    state.parts2 = 0;
                    state.parts3 = 0;

                    m_listPrevRanking.Add(state);
                }
            }
        }

        /// <summary>
        /// Parses the server ranking response; each missing key is logged and skipped, leaving the
        /// previous static value in place.
        /// </summary>
        public static void RankParser(string json)
        {
            Dictionary<string, object> dict = Json.decode(json) as Dictionary<string, object>;

            // The league name and level update only if the key exists in the table loaded by
            // ImportLeagueLevelDataTable.
            if (dict.ContainsKey("LeagueKey") == true)
            {
                string strKey = dict["LeagueKey"] as string;
                m_keyLeague = strKey;
                if (m_dicLeagueLevel.ContainsKey(strKey) == true)
                {
                    m_nameLeague = m_dicLeagueLevel[strKey].name.ToUpper();
                    m_levelLeague = m_dicLeagueLevel[strKey].level;
                }
            }
            else
            {
                DebugLog.e("Error. not accept LeagueKey ");
            }

            if (dict.ContainsKey("DivisionKey") == true)
            {
                string strKey = dict["DivisionKey"] as string;
                m_keyDivision = strKey;
            }
            else
            {
                DebugLog.e("Error. not accept DivisionKey");
            }

            // Must be read before RankUserList, since the loop compares each index against it.
            if (dict.ContainsKey("MyRankIndex") == true)
            {
                int nIndex = System.Convert.ToInt32(dict["MyRankIndex"]);
                m_myRankIndex = nIndex;
            }
            else
            {
                DebugLog.e("Error. not my index value ");
            }

            if (dict.ContainsKey("MailCount") == true)
            {
                int nCount = System.Convert.ToInt32(dict["MailCount"]);
                m_mailCount = nCount;
            }
            else
            {
                DebugLog.e("Error. not find MailCount value");
            }

            // Rows are appended to m_listCurrRanking without clearing it first.
            if (dict.ContainsKey("RankUserList") == true)
            {
                List<object> arrResult = dict["RankUserList"] as List<object>;
                if (arrResult != null)
                {
                    for (int i = 0; i < arrResult.Count; ++i)
                    {
                        Dictionary<string, object> dict2 = arrResult[i] as Dictionary<string, object>;
                        if (dict2 != null)
                        {
                            string strName = dict2["NickName"] as string;
                            string strPoint = dict2["Score"] as string;
                            string strUKey = dict2["UKey"] as string;
                            // These fields arrive as strings and are cast with as; a non-string
                            // value becomes null, which Convert turns into 0.
                            int nCharacterKey = System.Convert.ToInt32(dict2["CharKey"] as string);
                            int part1 = System.Convert.ToInt32(dict2["Part1"] as string);
                            int part2 = System.Convert.ToInt32(dict2["Part2"] as string);
                            int part3 = System.Convert.ToInt32(dict2["Part3"] as string);
                            int nExp = System.Convert.ToInt32(dict2["Exp"]);
                            long fbID = System.Convert.ToInt64(dict2["FacebookID"]);

                            RankState state = new RankState();
                            state.id = System.Convert.ToDouble(strUKey);
                            state.bMine = false;
                            state.strDivision = string.Empty;
                            // Ranking comes from list position, so the server list must already be
                            // sorted.
                            state.ranking = i + 1;
                            state.name = strName;
                            state.selCharacter = CHARACTERS.Colette;
                            state.charKey = nCharacterKey;
                            state.point = System.Convert.ToInt32(strPoint);
                            state.exp = nExp;
                            state.facebookId = fbID;
                            state.parts1 = part1;
                            state.parts2 = part2;
                            state.parts3 = part3;

                            // The row at MyRankIndex (zero based) is the local player; ranking is
                            // that index plus one.
                            if (i == m_myRankIndex)
                            {
                                m_myRanking = i + 1;
                                m_myPoint = state.point;
                                m_myExp = nExp;
                                m_myLevel = DefineRank.GetExpToLevel(nExp);

                                // Character keys start at 10000, so key 10003 gives index 3.
                                DefineCharacter.m_selCharacterIndex = nCharacterKey - 10000;
                            }

                            m_listCurrRanking.Add(state);
                        }
                    }
                }
                else
                {
                    DebugLog.e("Error. Not accept RankUSerList List Data");
                }
            }
            else
            {
                DebugLog.e("Error. Not accept RankUserList");
            }
        }

        /// <summary>
        /// Reads a bundled TextAsset shaped Rank &gt; Division &gt; D-Ranks; any missing level
        /// returns quietly.
        /// </summary>
        public static void RankParser(Object jsonfile)
        {
            if (jsonfile == null)
            {
                return;
            }

            TextAsset asset = jsonfile as TextAsset;
            if (asset == null)
            {
                return;
            }

            var text = Json.decode(asset.text);
            Dictionary<string, object> dict = text as Dictionary<string, object>;
            if (dict == null)
            {
                return;
            }

            // The indexer throws if "Rank" is absent; the null check covers only an explicit null
            // value.
            object valueRank = dict["Rank"];
            if (valueRank == null)
            {
                return;
            }
            Dictionary<string, object> dictRank = valueRank as Dictionary<string, object>;
            if (dictRank == null)
            {
                return;
            }

            object valueDivision = dictRank["Division"];
            if (valueDivision == null)
            {
                return;
            }
            Dictionary<string, object> dictDivision = valueDivision as Dictionary<string, object>;
            if (dictDivision == null)
            {
                return;
            }

            string divisionName = dictDivision["D-Name"] as string;

            object valueRanks = dictDivision["D-Ranks"];
            if (valueRanks == null)
            {
                return;
            }

            List<object> rankInfo = valueRanks as List<object>;
            if (rankInfo == null)
            {
                return;
            }

            foreach (object element in rankInfo)
            {
                Dictionary<string, object> dictRankInfo = element as Dictionary<string, object>;
                double id = System.Convert.ToDouble(dictRankInfo["id"]);
                int ranking = System.Convert.ToInt32(dictRankInfo["ranking"]);
                string name = dictRankInfo["name"] as string;
                CHARACTERS selCharacter = (CHARACTERS)System.Convert.ToInt32(dictRankInfo["character"]);
                int point = System.Convert.ToInt32(dictRankInfo["point"]);

                RankState state = new RankState();
                state.id = id;
                state.bMine = false;
                state.strDivision = divisionName;
                state.ranking = ranking;
                state.name = name;
                state.selCharacter = selCharacter;
                state.point = point;

                state.charKey = 0;
                state.parts1 = 0;
                state.parts2 = 0;
                state.parts3 = 0;

                m_listCurrRanking.Add(state);
            }
        }


        /// <summary>
        /// Maps experience to player level from the level table, which must be sorted by ascending
        /// m_MinExp with at least one row.
        /// </summary>
        public static int GetExpToLevel(int exp)
        {
            int nOffset;
            int nLastIndex = SingletonMonoBehaviour<DataTableManager>.Instance.GetPlayerLevelCount();
            int nInterval = 10;

            // Experience at or above the last row's minimum gives the top level directly.
            if (exp >= SingletonMonoBehaviour<DataTableManager>.Instance.GetPlayerLevelInfo(nLastIndex - 1).m_MinExp)
            {
                return SingletonMonoBehaviour<DataTableManager>.Instance.GetPlayerLevelInfo(nLastIndex - 1).m_PlayerLevel;
            }
            else
            {
                // First guess assumes evenly spread thresholds: last min 5000 over 50 rows gives
                // 100 per row, so exp 1234 guesses row 12.
                nOffset = exp / (SingletonMonoBehaviour<DataTableManager>.Instance.GetPlayerLevelInfo(nLastIndex - 1).m_MinExp / nLastIndex);
                nOffset = (nOffset > nLastIndex - 1) ? nLastIndex - 1 : nOffset;
            }

            // Search within a window of 10 rows around the guess; with guess 12 the window is rows
            // 10 to 19, clamped to the last row.
            int nLower = nOffset / nInterval * nInterval;
            int nUpper = (nOffset / nInterval + 1) * nInterval;
            nUpper = (nUpper < nLastIndex) ? nUpper - 1 : nLastIndex - 1;
            int rs = nLower, re = nUpper;
            // Stops when row nOffset holds exp, meaning its min is at most exp and the next row's
            // min is above it.
            for (; rs < re &&
                (SingletonMonoBehaviour<DataTableManager>.Instance.GetPlayerLevelInfo(nOffset).m_MinExp > exp ||
                 SingletonMonoBehaviour<DataTableManager>.Instance.GetPlayerLevelInfo(nOffset + 1).m_MinExp <= exp);
                nOffset = (rs + re) / 2)
            {
                // If exp lies outside the window, shift it a full interval up or down and search
                // again.
                if (SingletonMonoBehaviour<DataTableManager>.Instance.GetPlayerLevelInfo(nLower).m_MinExp > exp ||
                    SingletonMonoBehaviour<DataTableManager>.Instance.GetPlayerLevelInfo(nUpper).m_MinExp <= exp)
                {
                    if (exp > SingletonMonoBehaviour<DataTableManager>.Instance.GetPlayerLevelInfo(nUpper).m_MinExp)
                    {
                        nLower = nUpper;
                        nUpper = (nUpper + nInterval > nLastIndex) ? nLastIndex - 1 : nUpper + nInterval;
                    }
                    else
                    {
                        nUpper = nLower;
                        nLower = ((nLower - nInterval) < 0) ? 0 : nLower - nInterval;
                    }

                    rs = nLower;
                    re = nUpper;
                }
                else
                {
                    // Inside the window, plain binary search on the midpoint.
                    if (SingletonMonoBehaviour<DataTableManager>.Instance.GetPlayerLevelInfo(nOffset).m_MinExp > exp)
                    {
                        re = nOffset;
                    }
                    else
                    {
                        rs = nOffset;
                    }
                }
            }

            return SingletonMonoBehaviour<DataTableManager>.Instance.GetPlayerLevelInfo(nOffset).m_PlayerLevel;
        }
    }

}
