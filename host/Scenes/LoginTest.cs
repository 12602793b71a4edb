// "LoginTest": the login test scene (no code loads it; `load LoginTest`). TempTestInit logs in with
// its id at its fixed server address (the stand-in server through --server-map), then sends its
// FSM Event_Init.
using UnityEngine;

public static class LoginTestScene
{
    public const string NAME = "LoginTest";

    public static void Build()
    {
        GameObject go = Make.Root("TempTestInit");
        TempTestInit init = go.AddComponent<TempTestInit>();
        init.fsm = Make.Fsm(go, "FSM");
        init.id = "Tester";
        init.bLogin = true;
        Make.Activate(go);
    }
}
