// "Round": the round lobby of the server mode (no code names its scene; loaded with `load Round`).
// Blank art, only what the scripts use. The root RoundLobby holds the FSMs that the scripts find
// by name among their parents (FSM_Starter, FSM_Blur, FSM_Dialog); under it:
//   StageList (GetStageList): the stage row (stage marker prefab with its photo material, path
//     prefab), my character's root, the round countdown, league sprite, fuel gauge, the background.
//   CharacterList (comGetCharacterList): a figure (comFigureState) per toy of the table, the toy
//     info / shop / level-up dialogs with their character roots, the shop's parts rows (the main
//     menu's parts box), the level-up and fuel buttons.
//   StageRecord (comGetStageRecord): the stage dialog with the lead record, the record rows, your
//     rank and the play buttons.
//   RoundRecord (comGetRoundRecord): the round dialog with a row per player of the division.
//   MailList (comGetMailList): the mail dialog with a cell per mail.
// Dialogs start hidden, as the dialog FSM shows them. A PrefabsPoolMng comes along, as in "League".
using UnityEngine;

/// <summary>
/// Builds the Round scene out of code. Each field set below is a reference one of the lobby scripts
/// reads, so a renamed child or a skipped assignment shows up only when that script runs.
/// </summary>
public static class RoundScene
{
    public const string NAME = "Round";

    public static void Build()
    {
        GameObject root = Make.Root("RoundLobby");
        // The pool is a root of its own rather than a child of RoundLobby, and it goes to
        // Make.Activate next to the lobby root.
        GameObject pool = Make.Root("PrefabsPoolMng");
        pool.AddComponent<PrefabsPoolMng>();
        // These three names are what the scripts look for among their parents, so renaming one
        // here breaks that lookup.
        Make.Fsm(root, "FSM_Starter");
        Make.Fsm(root, "FSM_Blur");
        Make.Fsm(root, "FSM_Dialog");
        // Both cameras are handed on to the character list: the main one for the figures and the
        // dialog one for the toy dialogs.
        UICamera camMain = Make.Child<UICamera>(root, "UIMainCamera");
        UICamera camDialog = Make.Child<UICamera>(root, "UIDialogCamera");

        // The background has to exist before StageList runs, which stores it in setupUIBG.
        SetupUIBG bg = Make.Child<SetupUIBG>(root, "UIBG");
        bg.sprite = Make.Child<UISprite>(bg.gameObject, "Sprite");
        StageList(root, bg);
        CharacterList(root, camMain, camDialog);
        StageRecord(root);
        RoundRecord(root);

        comGetMailList mail = Make.Child<comGetMailList>(root, "MailList");
        // This dialog has no FSM of its own, so it comes from Dialog and starts hidden.
        mail.goDialogMail = Dialog(root, "DialogMail");
        mail.scrollViewMail = Make.Child<UIScrollView>(mail.goDialogMail, "MailScroll");
        // The scroll view's own GameObject gets the UIPanel, which is where NGUI's scroll view
        // looks for its panel.
        mail.scrollViewMail.gameObject.AddComponent<UIPanel>();
        mail.rootCell = Make.Child<UIGrid>(mail.scrollViewMail.gameObject, "MailGrid");
        // The mail cell prefab is a bare named GameObject with no widgets under it.
        mail.resCellMessage = EngineHost.BuildPrefab(() => new GameObject("CellMessage"));

        // This call comes only after every reference above is wired, with the pool first and the
        // lobby root second.
        Make.Activate(pool, root);
    }

    /// <summary>
    /// Only dialogs without an FSM are made here. The FSM dialogs are hidden where they are created
    /// (SourceDialog, StageRecord).
    /// </summary>
    static GameObject Dialog(GameObject parent, string name)
    {
        GameObject go = Make.Child(parent, name);
        go.SetActive(false);
        return go;
    }

    static void StageList(GameObject root, SetupUIBG bg)
    {
        GetStageList list = Make.Child<GetStageList>(root, "StageList");
        list.setupUIBG = bg;
        list.trsRootMyCharacter = Make.Child(list.gameObject, "RootMyCharacter").transform;
        list.listScrollView = Make.Child<UIScrollView>(list.gameObject, "StageScroll");
        list.rootList = Make.Child<UIGrid>(list.listScrollView.gameObject, "StageGrid");
        list.labelRoundTimeCount = Make.Label(list.gameObject, "LabelRoundTime");
        list.sprLeague = Make.Child<UISprite>(list.gameObject, "SprLeague");
        list.sprFuelGaugeBackgound = Make.Child<UISprite>(list.gameObject, "FuelBackground");
        // The fuel bar is a child of its background sprite, not of the list.
        list.sprFuelGaugeBar = Make.Child<UISprite>(list.sprFuelGaugeBackgound.gameObject, "FuelBar");
        list.labelFuel = Make.Label(list.gameObject, "LabelFuel");
        list.resPath = EngineHost.BuildPrefab(() => new GameObject("Path"));
        list.resStage = EngineHost.BuildPrefab(Stage);
    }

    // A stage marker (comStageState): its FSM, the markers, the photo (a material the picture goes
    // into) and the empty photo; child 1 is the point the path pieces join.
    static GameObject Stage()
    {
        GameObject go = new GameObject("Stage");
        comStageState state = go.AddComponent<comStageState>();
        state.fsm = Make.Fsm(go, "FSM");
        // Keep the order of these children as it is, since the path joins at child 1 and a new
        // child placed earlier moves that point.
        state.goMarkerActive = Make.Child(go, "MarkerActive");
        state.goMarkerAlarm = Make.Child(go, "MarkerAlarm");
        state.goMarkerLocked = Make.Child(go, "MarkerLocked");
        state.goPhoto = Make.Child(go, "Photo");
        state.goPhoto.AddComponent<MeshRenderer>().material = new Material(null);
        state.goEmptyPhoto = Make.Child(go, "EmptyPhoto");
        return go;
    }

    static void CharacterList(GameObject root, UICamera camMain, UICamera camDialog)
    {
        comGetCharacterList list = Make.Child<comGetCharacterList>(root, "CharacterList");
        list.camUIMain = camMain;
        list.camUIDialog = camDialog;

        DataTableManager tables = DataTableManager.Instance;
        // There is one figure per row of the character table. With 5 rows this makes Figure0 to
        // Figure4, and Figure2 gets the m_ID of row 2.
        list.fsmCharacterList = new comFigureState[tables.GetCharacterCount()];
        for (int i = 0; i < list.fsmCharacterList.Length; i++)
        {
            GameObject go = Make.Child(list.gameObject, "Figure" + i);
            comFigureState fig = go.AddComponent<comFigureState>();
            fig.fsm = Make.Fsm(go, "FSM");
            // The FSM gets the row's m_ID and not the index i, so IDs that skip numbers still
            // match the table.
            fig.fsm.FsmVariables.GetFsmInt("characterID").Value = tables.GetCharacter(i).m_ID;
            fig.labelHaveToyName = Make.Label(go, "LabelHaveName");
            fig.labelDimmedToyName = Make.Label(go, "LabelDimmedName");
            fig.labelLevel = Make.Label(go, "LabelLevel");
            fig.labelFuel = Make.Label(go, "LabelFuel");
            fig.sprFuelBackground = Make.Child<UISprite>(go, "FuelBackground");
            fig.sprFuelGaugeBar = Make.Child<UISprite>(fig.sprFuelBackground.gameObject, "FuelBar");
            list.fsmCharacterList[i] = fig;
        }

        // The toy dialogs hang under the lobby root, not under CharacterList.
        list.fsmDialogToyInfo = SourceDialog(root, "DialogToyInfo");
        list.fsmDialogToyShop = SourceDialog(root, "DialogToyShop");
        list.fsmDialogToyLevelup = SourceDialog(root, "DialogToyLevelup");
        list.fsmChangeDialog = Make.Fsm(root, "ChangeDialog", "FSM");
        GameObject info = list.fsmDialogToyInfo.gameObject;
        list.sprToyInfoExpBackground = Make.Child<UISprite>(info, "ExpBackground");
        list.sprToyInfoExpGuageBar = Make.Child<UISprite>(info, "ExpBar");
        list.sprToyInfoFuelBackground = Make.Child<UISprite>(info, "FuelBackground");
        list.sprToyInfoFuelGuageBar = Make.Child<UISprite>(info, "FuelBar");
        list.goActiveLevelUp = Make.Child(info, "BtLevelUp");
        list.goDeactiveLevelUp = Make.Child(info, "BtLevelUpOff");
        // Each price label sits under its active button only, and the Off buttons carry no price.
        list.labelNeedsLevelUpPrice = Make.Label(list.goActiveLevelUp, "LabelPrice");
        list.goActiveGainFuel = Make.Child(info, "BtGainFuel");
        list.goDeactiveGainFuel = Make.Child(info, "BtGainFuelOff");
        list.labelNeedsGainFuelPrice = Make.Label(list.goActiveGainFuel, "LabelPrice");

        // These come from MainScene, so a change to PartsBox or PartsLists changes this shop and
        // the main menu together.
        list.resPartsBox = EngineHost.BuildPrefab(MainScene.PartsBox);
        MainScene.PartsLists(list.fsmDialogToyShop.gameObject, out list.rootParts, out list.arScollViewParts);
    }

    // A dialog FSM whose "sourceRoot" takes the toy shown in it.
    static PlayMakerFSM SourceDialog(GameObject root, string name)
    {
        PlayMakerFSM fsm = Make.Fsm(root, name, "FSM");
        fsm.FsmVariables.GetFsmGameObject("sourceRoot").Value = Make.Child(fsm.gameObject, "SourceRoot");
        fsm.gameObject.SetActive(false);
        return fsm;
    }

    static void StageRecord(GameObject root)
    {
        comGetStageRecord rec = Make.Child<comGetStageRecord>(root, "StageRecord");
        // The stage dialog sits under the lobby root and is hidden as soon as it is made.
        rec.fsmDialogStage = Make.Fsm(root, "DialogStage", "FSM");
        GameObject dlg = rec.fsmDialogStage.gameObject;
        dlg.SetActive(false);
        rec.labelStageNum = Make.Label(dlg, "LabelStageNum");
        rec.labelStageName = Make.Label(dlg, "LabelStageName");
        rec.goRootLead = Make.Child(dlg, "Lead");
        rec.labelLeadLevel = Make.Label(rec.goRootLead, "LabelLevel");
        rec.labelLeadName = Make.Label(rec.goRootLead, "LabelName");
        rec.labelLeadRecord = Make.Label(rec.goRootLead, "LabelRecord");
        // Only the "on" Everyplay object carries an FSM; the "off" one is a plain child.
        rec.activeLeadEveryplay = Make.Fsm(rec.goRootLead, "EveryplayOn", "FSM").gameObject;
        rec.deactiveLeadEverplay = Make.Child(rec.goRootLead, "EveryplayOff");
        rec.emptyLeadPhoto = Make.Child(rec.goRootLead, "EmptyPhoto");
        rec.userLeadPhoto = Make.Child<UITexture>(rec.goRootLead, "Photo");
        rec.activeYourRank = Make.Child(dlg, "YourRank");
        rec.labelYourRank = Make.Label(rec.activeYourRank, "LabelRank");
        rec.labelYourRankTh = Make.Label(rec.activeYourRank, "LabelRankTh");
        rec.deactiveYourRank = Make.Child(dlg, "YourRankOff");
        rec.activePlayButton = Make.Child(dlg, "BtPlay");
        rec.lockedPlayButton = Make.Child(dlg, "BtPlayLocked");
        rec.deactivePlayButton = Make.Child(dlg, "BtPlayOff");
        // Slot 0 is the fuel label of the active play button and slot 1 that of the Off button.
        // The locked button has no fuel label.
        rec.arLabelStageFuel = new UILabel[] { Make.Label(rec.activePlayButton, "LabelFuel"), Make.Label(rec.deactivePlayButton, "LabelFuel") };
        rec.scrollViewStageRank = Make.Child<UIScrollView>(dlg, "RankScroll");
        rec.scrollViewStageRank.gameObject.AddComponent<UIPanel>();
        rec.rootStageRank = Make.Child<UIGrid>(rec.scrollViewStageRank.gameObject, "RankGrid");
        rec.resStageRank = EngineHost.BuildPrefab(StageRank);
    }

    // A record row (comStageRecordState): normal / last looks and two copies of its widgets.
    static GameObject StageRank()
    {
        GameObject go = new GameObject("StageRank");
        comStageRecordState row = go.AddComponent<comStageRecordState>();
        row.noraml = Make.Child(go, "Normal");
        row.warn = Make.Child(go, "Warn");
        // There is a single rank label for both looks, placed outside Normal and Warn.
        row.labelRank = Make.Label(go, "LabelRank");
        // Every array has two slots: index 0 holds the widgets under Normal and index 1 those
        // under Warn.
        row.labelLevel = new UILabel[2];
        row.labelName = new UILabel[2];
        row.labelRecord = new UILabel[2];
        row.activeEverplay = new GameObject[2];
        row.deactiveEveryplay = new GameObject[2];
        row.emptyPhoto = new GameObject[2];
        row.userPhoto = new UITexture[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject look = i == 0 ? row.noraml : row.warn;
            row.labelLevel[i] = Make.Label(look, "LabelLevel");
            row.labelName[i] = Make.Label(look, "LabelName");
            row.labelRecord[i] = Make.Label(look, "LabelRecord");
            row.activeEverplay[i] = Make.Fsm(look, "EveryplayOn", "FSM").gameObject;
            row.deactiveEveryplay[i] = Make.Child(look, "EveryplayOff");
            row.emptyPhoto[i] = Make.Child(look, "EmptyPhoto");
            row.userPhoto[i] = Make.Child<UITexture>(look, "Photo");
        }
        return go;
    }

    static void RoundRecord(GameObject root)
    {
        comGetRoundRecord rec = Make.Child<comGetRoundRecord>(root, "RoundRecord");
        rec.goRoundDialog = Dialog(root, "DialogRound");
        GameObject dlg = rec.goRoundDialog;
        rec.labelThemeNum = Make.Label(dlg, "LabelThemeNum");
        rec.labelThemeName = Make.Label(dlg, "LabelThemeName");
        rec.labelRoundCounter = Make.Label(dlg, "LabelRoundCounter");
        rec.sprRoundLeague = Make.Child<UISprite>(dlg, "SprLeague");
        rec.labelRoundLeague = Make.Label(dlg, "LabelLeague");
        rec.labelYourRank = Make.Label(dlg, "LabelYourRank");
        rec.labelYourRankTh = Make.Label(dlg, "LabelYourRankTh");
        rec.scrollViewRoundRank = Make.Child<UIScrollView>(dlg, "RankScroll");
        rec.scrollViewRoundRank.gameObject.AddComponent<UIPanel>();
        rec.rootRoundRankList = Make.Child<UIGrid>(rec.scrollViewRoundRank.gameObject, "RankGrid");
        rec.resCellRoundRank = EngineHost.BuildPrefab(CellRoundRank);
    }

    // A division row (comCellRoundRecordState).
    static GameObject CellRoundRank()
    {
        GameObject go = new GameObject("CellRoundRank");
        comCellRoundRecordState cell = go.AddComponent<comCellRoundRecordState>();
        cell.goEmptyPhoto = Make.Child(go, "EmptyPhoto");
        cell.UserPhoto = Make.Child<UITexture>(go, "Photo");
        cell.labelLevel = Make.Label(go, "LabelLevel");
        cell.labelName = Make.Label(go, "LabelName");
        cell.goStatusPromotion = Make.Child(go, "Promotion");
        cell.goStatusDemotion = Make.Child(go, "Demotion");
        cell.goBestActive = Make.Child(go, "BestOn");
        cell.goBestDeactive = Make.Child(go, "BestOff");
        // These are one-element arrays, and the count label exists only under the active ("On")
        // object. The same holds for Last below.
        cell.arLabelBestCount = new UILabel[] { Make.Label(cell.goBestActive, "LabelCount") };
        cell.goLastActive = Make.Child(go, "LastOn");
        cell.goLastDeactive = Make.Child(go, "LastOff");
        cell.arLabelLastCount = new UILabel[] { Make.Label(cell.goLastActive, "LabelCount") };
        return go;
    }
}
