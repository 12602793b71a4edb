using UnityEngine;
using DefineBuddy;

/// <summary>
/// The login scene's patch manager (SetupLogin.m_mngPatch). m_szBundleVersion is the version of
/// the installed bundles, which login sends when no version is stored in PlayerPrefs;
/// m_bPatchMode tells whether patching from the patch server is on (DefineNetwork.m_bPatchMode,
/// which login reads).
/// </summary>
public class PatchManager : SingletonMonoBehaviour<PatchManager>
{
    public string m_szBundleVersion = string.Empty;
    public bool   m_bPatchMode { get { return DefineNetwork.m_bPatchMode; } set { DefineNetwork.m_bPatchMode = value; } }
}
