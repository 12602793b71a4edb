// Helpers for the scene builders. A scene's objects are made under inactive roots, wired, and then
// the roots are activated, so every script's Awake sees its inspector fields set, as in a loaded scene.
using UnityEngine;

public static class Make
{
    /// <summary>A scene root, inactive until Activate.</summary>
    public static GameObject Root(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    public static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    public static T Child<T>(GameObject parent, string name) where T : Component
    {
        return Child(parent, name).AddComponent<T>();
    }

    public static PlayMakerFSM Fsm(GameObject go, string fsmName)
    {
        PlayMakerFSM fsm = go.AddComponent<PlayMakerFSM>();
        fsm.FsmName = fsmName;
        return fsm;
    }

    /// <summary>An object with an FSM of the same name.</summary>
    public static PlayMakerFSM Fsm(GameObject parent, string name, string fsmName)
    {
        return Fsm(Child(parent, name), fsmName);
    }

    public static UILabel Label(GameObject parent, string name)
    {
        return Child<UILabel>(parent, name);
    }

    public static GameObject[] Objects(GameObject parent, string name, int count)
    {
        GameObject[] list = new GameObject[count];
        for (int i = 0; i < count; i++) list[i] = Child(parent, name + i);
        return list;
    }

    public static void Activate(params GameObject[] roots)
    {
        foreach (GameObject go in roots) go.SetActive(true);
    }
}
