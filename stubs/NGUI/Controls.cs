// Stand-in for NGUI's input controls and helpers (global namespace, as in NGUI 3.x): UICamera,
// UIButtonColor, UIButton, UIToggle, UIInput, UIPopupList, UIProgressBar, UISlider, NGUITools.
// They keep their values; the scripts' OnPress/OnClick handlers are called directly by the host.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    /// <summary>The layers whose widgets receive touches; the game narrows it while a request runs.</summary>
    public LayerMask eventReceiverMask = -1;
}

public class UIButtonColor : MonoBehaviour
{
    public virtual bool isEnabled { get { return enabled; } set { enabled = value; } }
}

public class UIButton : UIButtonColor
{
}

public class UIToggle : MonoBehaviour
{
    public bool value { get; set; }
}

public class UIInput : MonoBehaviour
{
    private string mValue = "";

    public string value { get { return mValue; } set { mValue = value ?? ""; } }
}

public class UIPopupList : MonoBehaviour
{
    public List<string> items = new List<string>();

    public string value { get; set; }
}

public class UIProgressBar : MonoBehaviour
{
    private float mValue = 1f;

    public float value { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
}

public class UISlider : UIProgressBar
{
}

public static class NGUITools
{
    /// <summary>The volume of NGUI's UI sounds (none are played here).</summary>
    public static float soundVolume = 1f;
}
