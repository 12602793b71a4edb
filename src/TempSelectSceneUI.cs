using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DefineBuddy;
using BuddyRunPacket.Request;

public class TempSelectSceneUI : MonoBehaviour
{
    public UIPopupList themeList;
    public UIInput inputMapID;
    public UIToggle toggleColette;
    public UIToggle toggleWalter;
    public UIToggle togglePierre;
    public UIInput inputMyName;
    public UIButton buttonGo;

    public UIToggle[] charToggle = null;
    public UIToggle[] costumeToggle = null;
    public UIToggle[] hairToggle = null;
    public UIInput inputCulling;
    public GameObject groupParts;

    public CharacterSource heroineCharacter;

    private bool completeDownloadReplay;
    private int curCharacter;
    private EventBinaryRecorderData[] arRecordData = new EventBinaryRecorderData[3];

    private void Start()
    {
        if (heroineCharacter != null)
        {
            heroineCharacter.PlayAnimation("MoveDown");
        }
        inputMyName.value = DefineNetwork.m_userID;
    }

    /// <summary>
    /// Coroutine: it disables the Go button, requests race start, then hands the players' replay
    /// data to the loader.
    /// </summary>
    public IEnumerator StartGame()
    {
        buttonGo.enabled = false;
        buttonGo.collider.enabled = false;

        int mapId;
        int.TryParse(inputMapID.value, out mapId);

        // Waits for the request to finish before reading m_listPlayerInfo.
        yield return StartCoroutine(DefineNetwork.RequestRaceStartMessage(mapId.ToString(), null, null));

        List<byte[]> lstReplayData = new List<byte[]>();
        for (int i = 0; i < DefineNetwork.m_listPlayerInfo.Count; i++)
        {
            lstReplayData.Add(DefineNetwork.m_listPlayerInfo[i].ReplayData);
        }

        OnRandDownloadedReplay(lstReplayData, null);

        // Text that does not parse sets the culling type to 0.
        int.TryParse(inputCulling.value, out PlayMng.Instance.cullingType);
    }

    /// <summary>
    /// Starting the game is deferred to here through the completeDownloadReplay flag, and it runs
    /// once per set flag.
    /// </summary>
    private void FixedUpdate()
    {
        if (completeDownloadReplay)
        {
            completeDownloadReplay = false;

            string theme = themeList.value;

            // Colette is 0, Walter 1, and anything else, including no toggle set, is 2 (Pierre).
            int charIdx = toggleColette.value ? 0 : toggleWalter.value ? 1 : 2;
            string userName = inputMyName.value;
            int mapId;
            int.TryParse(inputMapID.value, out mapId);

            PlayerPrefs.SetString("BUDDYRUN_TEST_MY_NAME", userName);
            PlayerPrefs.SetInt("BUDDYRUN_TEST_MAPID", mapId);

            var info = new StartGameInfo();
            info.theme = theme;
            info.mapfile = DefineNetwork.m_strMapFile;
            info.mapId = mapId;
            info.heroineData = new PlayerData(charIdx, userName);

            var listRecordData = new List<EventBinaryRecorderData>();

            // Slots still empty after the download fall back to the local "<scene>_i.bytes" files.
            for (var i = 0; i < 3; ++i)
            {
                if (arRecordData[i] == null)
                {
                    var load = new EventBinaryRecorder();
                    if (load.Import(Application.loadedLevelName + "_" + i + ".bytes") == true)
                    {
                        arRecordData[i] = load.recordData;
                    }
                }
            }

            if (arRecordData != null)
            {
                for (int i = 0; i < arRecordData.Length; i++)
                {
                    if (arRecordData[i] != null)
                    {
                        listRecordData.Add(arRecordData[i]);
                    }
                }
            }

            // Stays null when no recordings were loaded at all.
            info.recordEventBinaryData = null;
            if (listRecordData.Count > 0)
            {
                info.recordEventBinaryData = new EventBinaryRecorderData[listRecordData.Count];
                listRecordData.CopyTo(info.recordEventBinaryData);
            }
            // The preview character is hidden and passed to PlayMng to act as the race heroine.
            heroineCharacter.StopAnimation();
            heroineCharacter.rootObj.SetActive(false);
            PlayMng.Instance.heroineCharacter = heroineCharacter;

            PlayMng.Instance.InitiateGame(info);
            PlayMng.Instance.ArrangeLane();

            GameSceneMng.Instance.ChangeScene(SCENESTATE.GAME, false);
        }
    }

    /// <summary>
    /// The first result.Count slots are filled from the downloaded bytes and the rest, up to 3,
    /// from local files.
    /// </summary>
    private void OnRandDownloadedReplay(List<byte[]> result, object param)
    {
        lock (this)
        {
            int recordCount = 0;
            if(result != null && result.Count > 0)
            {
                recordCount = result.Count;
                // More than three results would overrun arRecordData, which has three slots.
                for (int i = 0; i < recordCount; i++)
                {
                    var data = result[i];
                    var load = new EventBinaryRecorder();
                    if (load.Import(data))
                    {
                        arRecordData[i] = load.recordData;
                    }
                }
            }

            for (int i = recordCount; i < 3; i++)
            {
                var load = new EventBinaryRecorder();
                if (load.Import(Application.loadedLevelName + "_" + i + ".bytes"))
                {
                    arRecordData[i] = load.recordData;
                }
            }

            // Picked up by FixedUpdate, which then starts the game.
            completeDownloadReplay = true;
        }
    }

    public void OnSelectCharacter()
    {
        
    }

    public void OnSelectCostume(int idx)
    {
        
    }

    public void OnSelectHair(int idx)
    {
    }

    public void OnSelectRocket(int idx)
    {
        
    }
}
