// "RaceLoading_v2" (SCENESTATE.RACE_LOADING): the race loading screen. The stage dialog's FSM loads it
// and its FSM calls comRaceStarter.RaceStart. Blank art, only what the scripts use:
//   LoadingUI: comRaceStarter with its FSM, the loading gauge (background and fill), the stage mission
//     label, the theme frame (ThemePanelRaceLoading), and a racer layout for 1 to 4 racers, the layout
//     for N racers holding N comCellRacerState cells. comRaceStarter keeps it across the load of "Game"
//     (arDontDestroyObject), where it drives the gauge until the race starts, then destroys it.
//   Background: what the loading screen drops before it loads "Game" (arDestoryObject).
//   PrefabsPoolMng: the pool drops itself in "Game", so each race loading brings one (it skips the
//     atlases on this level, 2; the login scene's one, kept until then, makes it drop itself).
using System.Collections.Generic;
using UnityEngine;

public static class RaceLoadingScene
{
    public const string NAME = "RaceLoading_v2";
    public const int MAX_RACERS = 4;

    public static void Build()
    {
        GameObject ui = Make.Root("LoadingUI");
        GameObject background = Make.Root("Background");
        GameObject pool = Make.Root("PrefabsPoolMng");
        pool.AddComponent<PrefabsPoolMng>();
        Make.Child<Camera>(background, "BackgroundCamera");

        comRaceStarter starter = ui.AddComponent<comRaceStarter>();
        Make.Fsm(ui, "FSM");
        starter.arDontDestroyObject = new GameObject[] { ui };
        starter.arDestoryObject = new GameObject[] { background };
        starter.m_sprLoadingGaugaeBackground = Make.Child<UISprite>(ui, "GaugeBackground");
        starter.m_sprLoadingGaugaeBackground.width = 400;
        starter.m_sprLoadingGauge = Make.Child<UISprite>(starter.m_sprLoadingGaugaeBackground.gameObject, "Gauge");
        starter.labelStageMission = Make.Label(ui, "LabelStageMission");
        Make.Child<ThemePanelRaceLoading>(ui, "ThemePanel").sprite = Make.Child<UISprite>(ui, "ThemeFrame");

        starter.listSetRacer = new List<comRaceStarter.RacerSetInfo>();
        for (int n = 1; n <= MAX_RACERS; n++)
        {
            comRaceStarter.RacerSetInfo set = new comRaceStarter.RacerSetInfo();
            set.go = Make.Child(ui, "Racers" + n);
            set.listRacerState = new List<comCellRacerState>();
            for (int i = 0; i < n; i++)
            {
                comCellRacerState cell = Make.Child<comCellRacerState>(set.go, "Racer" + i);
                cell.emptyPhoto = Make.Child(cell.gameObject, "EmptyPhoto");
                cell.userPhoto = Make.Child(cell.gameObject, "UserPhoto");
                cell.userPhoto.AddComponent<MeshRenderer>().material = new Material(null);
                cell.rootCharacter = Make.Child(cell.gameObject, "RootCharacter");
                cell.labelLoading = Make.Label(cell.gameObject, "LabelLoading");
                cell.labelNick = Make.Label(cell.gameObject, "LabelNick");
                set.listRacerState.Add(cell);
            }
            starter.listSetRacer.Add(set);
        }
        starter.myRaceState = starter.listSetRacer[0].listRacerState[0];

        Make.Activate(ui, background, pool);
    }
}
