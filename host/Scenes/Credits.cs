// "Credits": the v1 lobby's credits (SetupCredits; no code loads it, so it has a plain name:
// `load Credits`). SetupCredits scrolls its own panel and fills it with rows of its row prefab
// (CreditMemberState with its name and job labels).
using UnityEngine;

public static class CreditsScene
{
    public const string NAME = "Credits";

    public static void Build()
    {
        GameObject root = Make.Root("Credits");
        GameObject panel = Make.Child(root, "CreditsPanel");
        panel.AddComponent<UIPanel>().baseClipRegion = new Vector4(0, 0, 1280, 600);
        panel.AddComponent<SetupCredits>().m_resCredit = EngineHost.BuildPrefab(Member);
        Make.Activate(root);
    }

    static GameObject Member()
    {
        GameObject go = new GameObject("CreditMember");
        CreditMemberState member = go.AddComponent<CreditMemberState>();
        member.m_labelName = Make.Label(go, "LabelName");
        member.m_labelJob = Make.Label(go, "LabelJob");
        return go;
    }
}
