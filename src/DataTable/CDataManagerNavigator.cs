using System;
using System.Collections.Generic;

/// <summary>
/// Holds the manager of every data table. Load reads all tables again; GetManager returns the
/// loaded manager of that type, or null before the first Load.
/// </summary>
public class CDataManagerNavigator : Singleton<CDataManagerNavigator>
{
    Dictionary<Type, object> dicManager = new Dictionary<Type, object>();

    public void Load()
    {
        // The clear comes first, so a second Load replaces every manager instead of failing on
        // keys that are already present.
        dicManager.Clear();
        AddManager(new CDT_Shop_CharacterManager());
        AddManager(new CDT_Shop_CharacterPartsManager());
        AddManager(new CDT_Ranking_LevelManager());
        AddManager(new CDT_MapDataManager());
        AddManager(new CDT_GameTipManager());
        AddManager(new CDT_IAP_AppstoreManager());
        AddManager(new CDT_BotNameManager());
        AddManager(new CDT_Racing_ResultManager());
        AddManager(new CDT_UITextManager());
        AddManager(new CDT_ServerPatchURLManager());
        AddManager(new CDT_CreditsManager());
        AddManager(new CDT_NewsManager());
        AddManager(new CDT_Shop_SortingManager());
        AddManager(new CDT_HeartToCoinManager());
        AddManager(new CDT_PlayerLevelManager());
        AddManager(new CDT_RecordManager());
        AddManager(new CDT_FacebookFeedManager());
        AddManager(new CDT_Shop_SlotItemManager());
        AddManager(new CDT_CharacterLevelManager());
        AddManager(new CDT_StoryDialogManager());
        AddManager(new CDT_Reward_EtcManager());
        AddManager(new CDT_MissionListManager());
        AddManager(new CDT_Reward_ThreeStarManager());
        AddManager(new CDT_SeasonUTCManager());
    }

    /// <summary>
    /// The key is the runtime type of the manager, so GetManager needs the concrete manager type
    /// such as CDT_CreditsManager. Asking for its base type gives null.
    /// </summary>
    void AddManager<TInfo>(CDT_Manager<TInfo> manager) where TInfo : class, new()
    {
        // Load runs before Add, so a manager whose Load throws is never stored, and the managers
        // added before it stay in place.
        manager.Load();
        // Dictionary.Add throws if the same manager type is added twice within one Load.
        dicManager.Add(manager.GetType(), manager);
    }

    public T GetManager<T>() where T : class
    {
        object manager;
        dicManager.TryGetValue(typeof(T), out manager);
        return manager as T;
    }
}
