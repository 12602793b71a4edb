using UnityEngine;
using System.Collections.Generic;

namespace DefineBuddy 
{
	public static class DebugLog
	{
		public static void e(string s)
		{
		}
		
		public static void m(string s)
		{
		}
		
		public static void w(string s)
		{
		}
	}

	public class PartsInfo
	{
		public int id;
		public int partsTypeId;
		public string name;
		public int coin;

		public string description;
		public string iconName;
		public bool earned;
		public bool equiped;
		public int sortId;

		public int conditionType;
		public int conditionValue;
	}

	public class PartsTypeInfo
	{
		public int id;
		public string name;
		public List<PartsInfo> listParts = new List<PartsInfo>();
	}

	public class CharacterState
	{
		public int id;
		public string name;
		public bool unlock;
		public string dimdImageName;
		public string description;
		public string typeScript;
		public string specialScript;
		public int coin;
		public int heart;

		public string path;
		public string typeIconName;
		public string specialIconName;
		public bool earned;
		public List<PartsTypeInfo> listPartsTypes;
	}

	public static class DefineCharacter
	{
		public static List<PartsInfo> m_listParts =	new List<PartsInfo>();
		public static List<CharacterState> m_listCharacter = new List<CharacterState>();
		public static Dictionary<int, int> m_dicSort = new Dictionary<int, int>();

		public static int m_selCharacterIndex = 0;

		public static bool m_bTutorialToyShop = false;

		/// <summary>
		/// Order matters: sort ids must exist before parts read them, and parts and characters must
		/// both be loaded before parts are grouped by type.
		/// </summary>
		public static void ImportDataTable()
		{
			ImportSortDataTable();
			ImportPartsDataTable();
			ImportCharacterDataTable();
			SearchPartsData();
		}

		/// <summary>
		/// Rebuilds each parts type's list from m_listParts, sorted by ascending sortId; the list
		/// is cleared first so repeated calls add no duplicates.
		/// </summary>
		public static void SearchPartsData()
		{
			int nCount = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacterCount() ;
			
			// Assumes m_listCharacter still holds the data table rows; after CharacterParser
			// replaces it, listPartsTypes is null and the count may differ.
			for(int i = 0; i <nCount; ++i)
			{
				int nPartsTypeCount = m_listCharacter[i].listPartsTypes.Count;
				
				for(int j = 0; j < nPartsTypeCount; ++j)
				{
					m_listCharacter[i].listPartsTypes[j].listParts.Clear();

					foreach(PartsInfo info in m_listParts)
					{
						if(info.partsTypeId == m_listCharacter[i].listPartsTypes[j].id)
						{
							m_listCharacter[i].listPartsTypes[j].listParts.Add(info);
						}
					}

					m_listCharacter[i].listPartsTypes[j].listParts.Sort( (PartsInfo x, PartsInfo y) => 
					{
						if(x.sortId == y.sortId)
							return 0;

						return ((x.sortId < y.sortId) ? -1 : 1);
					});
				}
			}
		}

		public static void ImportPartsDataTable()
		{
			m_listParts.Clear();

			int nCount = SingletonMonoBehaviour<DataTableManager>.Instance.GetPartsCount() ;

			for(int i = 0; i <nCount; ++i)
			{
				PartsInfo info = new PartsInfo();

				info.id = SingletonMonoBehaviour<DataTableManager>.Instance.GetPartsID(i);
				info.partsTypeId = SingletonMonoBehaviour<DataTableManager>.Instance.GetPartsTypeID(i);
				info.name = SingletonMonoBehaviour<DataTableManager>.Instance.GetPartsName(i);
				info.coin = SingletonMonoBehaviour<DataTableManager>.Instance.GetPartsCoin(i);
				info.description = SingletonMonoBehaviour<DataTableManager>.Instance.GetPartsDescription(i);
				info.iconName = SingletonMonoBehaviour<DataTableManager>.Instance.GetPartsIconFileName(i);
				//reset
				info.earned = false;
				info.equiped = false;

				info.conditionType = SingletonMonoBehaviour<DataTableManager>.Instance.GetParts(i).m_GetConditionType;
				info.conditionValue = SingletonMonoBehaviour<DataTableManager>.Instance.GetParts(i).m_GetConditionValue;

				// Parts with no sort entry go after every sorted one, in table order, e.g. with 50
				// sort rows part row 7 gets 200057.
				if(false == m_dicSort.TryGetValue(info.id, out info.sortId))
				{
					info.sortId = 200000 + SingletonMonoBehaviour<DataTableManager>.Instance.GetSortCount() + i;
				}

				m_listParts.Add(info);
			}
		}

		public static void ImportSortDataTable()
		{
			m_dicSort.Clear();

			int nCount = SingletonMonoBehaviour<DataTableManager>.Instance.GetSortCount() ;
			
			for(int i = 0; i <nCount; ++i)
			{
				int partsId = SingletonMonoBehaviour<DataTableManager>.Instance.GetSortInfo(i).m_PartsID;
				int sortId = SingletonMonoBehaviour<DataTableManager>.Instance.GetSortInfo(i).m_ID;

				// When a part id is listed twice, its first sort row wins.
				if(false == m_dicSort.ContainsKey(partsId))
				{
					m_dicSort.Add(partsId, sortId);
				}
			}
		}

		public static void ImportCharacterDataTable()
		{
			m_listCharacter.Clear();

			int nCount = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacterCount() ;
			
			for(int i = 0; i < nCount; ++i)
			{
				CharacterState info = new CharacterState();
				info.id = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacterID(i);
				info.name = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacterName(i);
				info.description = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacterDescription(i);
				info.typeScript = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacterDescriptionType(i);
				info.specialScript = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacterDescriptionSpecial(i);
				info.coin = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacterCoin(i);
				info.heart = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacter(i).m_Heart;
				info.listPartsTypes = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacterPartsTypes(i);
				info.earned = false;
				info.typeIconName = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacter(i).m_TypeIconName;
				info.specialIconName = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacter(i).m_SpecialIconName;
				// The table's m_Locked value is stored as unlock unchanged.
				info.unlock = System.Convert.ToBoolean(SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacter(i).m_Locked);

				info.dimdImageName = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacter(i).m_DimmedImageFileName;
				info.path = string.Empty;

				m_listCharacter.Add(info);
			}
		}

		/// <summary>
		/// Replaces the data table characters with the server list; empty or malformed JSON leaves
		/// the list empty. A missing "Characters" key throws, since the indexer is used rather than
		/// TryGetValue.
		/// </summary>
		public static void CharacterParser(string strJson)
		{
			m_listCharacter.Clear();
			
			if(string.IsNullOrEmpty(strJson))
				return;
			
			object obj = Prime31.Json.decode(strJson);
			
			var dicObj = obj as Dictionary<string, object>;
			
			if(null == dicObj)
				return;
			
			var useItems = dicObj["Characters"];
			
			if(null == useItems)
				return;
			
			var useItemC = useItems as List<object>;
			
			if(null == useItemC)
				return;
			
			foreach(var t in useItemC)
			{
				// Each entry must be an object holding id, name, unlock, type_script,
				// special_script and path; a missing key throws.
				var dic = t as Dictionary<string, object>;
				
				int id = System.Convert.ToInt32(dic["id"]);
				string title = dic["name"] as string;
				bool unlock = System.Convert.ToBoolean(dic["unlock"]);

				string typeScript = dic["type_script"] as string;
				string specialScript = dic["special_script"] as string;
				string path = dic["path"] as string;

				CharacterState info = new CharacterState();
				info.id = id;
				info.name = title;
				info.unlock = unlock;
				info.typeScript = typeScript;
				info.specialScript = specialScript;
				info.path = path;
				info.coin = 0;
				info.description = string.Empty;
				info.typeIconName = string.Empty;
				info.specialIconName = string.Empty;

				m_listCharacter.Add(info);
			}
		}

		/// <summary>
		/// Adds one fuel per m_FuelChargeDelay seconds elapsed since updateFuelTime, capped at
		/// m_MaxFuel. With delay 300, 1000 seconds gives 3 more fuel, so 2 becomes 5.
		/// </summary>
		public static int GetCurrentFuel( int chKey, int nowFuel, string updateFuelTime)
		{
			DT_Shop_Character_Info dtChaInfo = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacter(chKey.ToString());
			
			System.DateTime resultTime = System.DateTime.Parse(updateFuelTime);
			
			System.DateTime currentCost;
			// On these two server addresses the time is compared with local time, on any other
			// with UTC; updateFuelTime has to match that clock.
			if(DefineNetwork.m_urlServer.Equals("http://192.168.0.250:19000/") ||
				DefineNetwork.m_urlServer.Equals("http://localhost:19000/"))
			{
				currentCost = System.DateTime.Now;
			}
			else
			{
				currentCost = System.DateTime.UtcNow;
			}
			
			System.TimeSpan regenTime = currentCost.Subtract(resultTime);
			
			// Partial intervals are dropped. A time ahead of the clock gives a negative count, so
			// the result can fall below nowFuel.
			long hGenCharge = (long)(regenTime.TotalSeconds/dtChaInfo.m_FuelChargeDelay);
			
			long nowCharge = (long)nowFuel+hGenCharge;
			
			if(nowCharge > dtChaInfo.m_MaxFuel)
			{
				nowCharge = dtChaInfo.m_MaxFuel;
			}
			
			return (int)nowCharge;
		}
	}
	
	public class CStageData
	{
		public int id;
		public int starCount;
		public int state;
		public List<int> liststar = new List<int>();
		public int getReward;	// 보상을 획득했는지 안했는지
	}
}
