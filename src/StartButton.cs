using UnityEngine;

public class StartButton : MonoBehaviour
{
    public GameObject character;

    /// <summary>
    /// Test start: map 0 and a fixed player, plus up to three recorded runs loaded from
    /// "&lt;scene&gt;_0..2.bytes".
    /// </summary>
    private void OnClick()
    {
        var info = new StartGameInfo();
        int mapId = 0;
        info.mapId = mapId;
        info.heroineData = new PlayerData(0, "TestPlayer01");
        
        ParserRecordData load = new ParserRecordData();
        var listImportRecordData = new System.Collections.Generic.List<RecordPlayerData>();

        for (int i = 0; i < 3; i++)
        {
            // A missing or failed import just skips that slot, so the list may hold fewer than
            // three entries.
            if (load.Import(Application.loadedLevelName + "_" + i) == true)
            {
                listImportRecordData.Add(load.data);
            }
        }
        load = null;

        // The runners under character: the heroine records this run, the recorded ones replay the
        // imported runs.
        character.GetComponentInChildren<HeroinePlayer>().Initiate(info.heroineData, null);
        RecordedPlayer[] recorded = character.GetComponentsInChildren<RecordedPlayer>();
        for (int i = 0; i < recorded.Length && i < listImportRecordData.Count; i++)
        {
            recorded[i].Initiate(listImportRecordData[i].player, null);
            recorded[i].ImportRecordedData(listImportRecordData[i]);
        }

        PlayMng.Instance.InitiateGame(info);
        PlayMng.Instance.ArrangeLane();        
        PlayMng.Instance.StartGame();

        gameObject.SetActive(false);
    }
}
